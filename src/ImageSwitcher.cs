/*
 * Reacts to counter changes by fading, through the ImageFader on this object, to the image whose
 * array index equals the new value.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AdventureCore
{
	[RequireComponent(typeof(ImageFader))]
	public class ImageSwitcher : AbstractCounterListener 
	{
		public Image[]	images;

		private ImageFader _imageFader;

		private ImageFader imageFader
		{
			get
			{
				if (!_imageFader)
				{
					_imageFader = GetComponent<ImageFader>();
				}

				return _imageFader;
			}
		}

		public override void CounterChanged(CounterData counter, int newValue)
		{
			// Values outside the array, such as -1 or images.Length, are ignored, so the current
			// image stays.
			if(newValue >= 0 && newValue < images.Length)
			{
				imageFader.SwitchTo(images[newValue]);
			}
		}
	}
}
