/*
 * Shows the sprite whose index equals a counter's value. On enable it sets sprite colours and the
 * fader's current sprite at once, and later counter changes fade through the SpriteFader.
 */
using UnityEngine;

namespace AdventureCore
{
	[RequireComponent(typeof(SpriteFader))]
	public class SpriteRendererSwitcher : AbstractCounterListener 
	{
		public SpriteRenderer[]	sprites;

		private SpriteFader _spriteFader;

		private SpriteFader spriteFader
		{
			get
			{
				if (!_spriteFader)
				{
					_spriteFader = GetComponent<SpriteFader>();
				}

				return _spriteFader;
			}
		}

		/// <summary>
		/// White at zero alpha, used to hide the sprites that are not selected.
		/// </summary>
		Color clear = new Color(1, 1, 1, 0);

		//Set up current state
		protected override void OnEnable ()
		{
			//Make sure we've entered start, otherwise counter will be null
			base.Start();

			int currentValue = GameManager.instance._dynamicDataManager.CounterManager.GetCounterValue(Counter);

			for (int i = 0; i < sprites.Length; ++i)
			{
				if(sprites[i])
				{
					// Only the sprite at the counter's index is opaque, null entries are skipped,
					// and an out-of-range value hides every sprite.
					sprites[i].color = i == currentValue ? Color.white : clear;
				}
			}

			//So there is no fade in
			if (currentValue >= 0 && currentValue < sprites.Length)
			{
				// Registers the visible sprite with the fader so that the next switch fades from
				// it.
				spriteFader.SetCurrentSprite(sprites[currentValue]);
			}
		}

		public override void CounterChanged(CounterData counter, int newValue)
		{
			if(newValue >= 0 && newValue < sprites.Length)
			{
				spriteFader.SwitchTo(sprites[newValue]);
			}
		}
	}
}
