/*
 * Zooms the scene toward a ZoomTarget or back out, playing an optional sound through GameManager.
 * When a Blur component is on this object, the switch runs as a blur coroutine. Without one,
 * zoom-in sets the SceneManager's current zoom target directly and zoom-out changes nothing.
 */
using UnityEngine;

namespace AdventureCore
{
	/// <summary>
	/// A script that allows us to 'zoom' the scene camera into a zoom target and blur the background.
	/// </summary>
	[RequireComponent(typeof (Camera))]
	public class ZoomCamera : MonoBehaviour
	{
		public Camera TargetCamera;

		[SerializeField] private AudioClip zoomSound;

		private ZoomTarget current;

		static RenderTexture rt;


		[HideInInspector] public bool isZooming;
		[System.NonSerialized] public Blur blur;

		private void Awake()
		{
			blur = GetComponent<Blur>();
			// Overwrites any Inspector value with this object's own Camera, which RequireComponent
			// guarantees.
			TargetCamera = GetComponent<Camera>();
		}

		private void Start()
		{
			StopBlur();
		}

		public void ZoomIn(ZoomTarget target)
		{
			SwitchTo(target, true);

			if (zoomSound != null)
			{
				GameManager.instance.PlayWorldSound(zoomSound);
			}
		}

		public void ZoomOut()
		{
			SwitchTo(null, false);

			if (zoomSound != null)
			{
				GameManager.instance.PlayWorldSound(zoomSound);
			}
		}

		public void StopBlur()
		{
			if (blur)
			{
				blur.StopBlur();
			}
		}

		private void SwitchTo(ZoomTarget target, bool isZoomIn)
		{
			if (blur && isZoomIn)
			{
				// The condition passed to DoBlur checks for BlurAmount reaching exactly 1 on
				// zoom-in and exactly 0 on zoom-out.
				StartCoroutine(blur.DoBlur(target, isZoomIn, ()=>blur.BlurAmount==1f));
			}
			else if (blur && !isZoomIn)
			{
				StartCoroutine(blur.DoBlur(target, isZoomIn, ()=> blur.BlurAmount==0f));
			}
			else if (isZoomIn)
			{
				SceneManager.instance.SetCurrentZoomTarget(target);
			}
		}
	}
}
