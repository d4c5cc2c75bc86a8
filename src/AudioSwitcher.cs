/*
 * Plays clips[newValue] once whenever the listened counter changes to a new value. The first
 * notification only records a baseline, and a value outside the array plays nothing but is still
 * remembered.
 */
using UnityEngine;

namespace AdventureCore
{
	[RequireComponent(typeof(AudioSource))]
	public class AudioSwitcher : AbstractCounterListener
	{
		public AudioClip[] clips;
		private AudioSource _audioSource;
		/// <summary>
		/// -1 marks that no value has been seen yet.
		/// </summary>
		int oldCounterValue = -1;

		private AudioSource audioSource
		{
			get
			{
				if (!_audioSource)
				{
					_audioSource = GetComponent<AudioSource>();
				}
				return _audioSource;
			}
		}

		public override void CounterChanged(CounterData counter, int newValue)
		{
			if (oldCounterValue != newValue)
			{
				if (oldCounterValue != -1 && newValue >= 0 && newValue < clips.Length)
				{
					audioSource.PlayOneShot(clips[newValue]);
				}
				oldCounterValue = newValue;
			}
		}
	}


}
