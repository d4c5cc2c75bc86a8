using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace AdventureCore
{
	/// <summary>
	/// Resizes a RectTransform to fit the size of its content.
	/// </summary>

	[AddComponentMenu("Layout/Multi-Axis Content Size Fitter")]
	[ExecuteInEditMode]
	[RequireComponent(typeof(RectTransform))]
	public class MultiAxisContentSizeFitter : UIBehaviour, ILayoutSelfController
	{
		/// <summary>
		/// The size fit mode to use.
		/// </summary>
		public enum FitMode
		{
			/// <summary>
			/// Don't perform any resizing.
			/// </summary>
			Unconstrained,
			/// <summary>
			/// Resize to the minimum size of the content.
			/// </summary>
			MinSize,
			/// <summary>
			/// Resize to the preferred size of the content.
			/// </summary>
			PreferredSize
		}

		[SerializeField] protected FitMode m_HorizontalFit = FitMode.Unconstrained;
		[SerializeField] protected FitMode m_VerticalFit = FitMode.Unconstrained;

		[SerializeField] protected float m_maxWidth = 0;

		[SerializeField] protected float m_maxHeight = 0;

		[System.NonSerialized] private RectTransform m_Rect;

		private DrivenRectTransformTracker m_Tracker;

		public FitMode horizontalFit { get { return m_HorizontalFit; } set { if (SetStruct(ref m_HorizontalFit, value)) SetDirty(); } }

		public FitMode verticalFit { get { return m_VerticalFit; } set { if (SetStruct(ref m_VerticalFit, value)) SetDirty(); } }

		public float maxWidth { get { return m_maxWidth; } set { if (SetStruct(ref m_maxWidth, value)) SetDirty(); } }

		public float maxHeight { get { return m_maxHeight; } set { if (SetStruct(ref m_maxHeight, value)) SetDirty(); } }

		private RectTransform rectTransform
		{
			get
			{
				if (m_Rect == null)
					m_Rect = GetComponent<RectTransform>();
				return m_Rect;
			}
		}

		protected MultiAxisContentSizeFitter() {}

		#region Unity Lifetime calls
		
		protected override void OnEnable()
		{
			base.OnEnable();
			SetDirty();
		}

		protected override void OnDisable()
		{
			// Releases the driven sizes and asks for a rebuild, so the layout recomputes without
			// this fitter.
			m_Tracker.Clear();
			LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
			base.OnDisable();
		}

		protected override void OnRectTransformDimensionsChange()
		{
			SetDirty();
		}

		#endregion
		

		private void HandleSelfFittingAlongAxis(int axis)
		{
			FitMode fitting = (axis == 0 ? horizontalFit : verticalFit);

			//Added for flexibility
			float maxSize = (axis == 0 ? m_maxWidth : m_maxHeight);
			
			//If a maxSize of 0 is input we don't use it
			maxSize = maxSize == 0 ? float.MaxValue : maxSize;

			if (fitting == FitMode.Unconstrained)
			{
				return;
			}

			// Marks this axis as driven so the inspector locks its size. It comes after the
			// Unconstrained return, so unconstrained axes stay editable.
			m_Tracker.Add(this, rectTransform, (axis == 0 ? DrivenTransformProperties.SizeDeltaX : DrivenTransformProperties.SizeDeltaY)); 

			if (fitting == FitMode.MinSize)
			{
				//Added for maxSize
				rectTransform.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, Mathf.Min(LayoutUtility.GetMinSize(m_Rect, axis), maxSize));
			}
			else
			{
				//Added for maxSize
				rectTransform.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, Mathf.Min(LayoutUtility.GetPreferredSize(m_Rect, axis), maxSize));
			}
		}

		/// <summary>
		/// Calculate and apply the horizontal component of the size to the RectTransform
		/// </summary>
		public virtual void SetLayoutHorizontal()
		{
			// The tracker is cleared only here because the layout system sets the horizontal axis
			// before the vertical one. Clearing in SetLayoutVertical would drop the horizontal
			// driven entry.
			m_Tracker.Clear();
			HandleSelfFittingAlongAxis(0);
		}

		/// <summary>
		/// Calculate and apply the vertical component of the size to the RectTransform
		/// </summary>
		public virtual void SetLayoutVertical()
		{
			HandleSelfFittingAlongAxis(1);
		}

		protected void SetDirty()
		{
			// Inactive fitters skip the rebuild. OnEnable marks the layout again when they come
			// back.
			if (!IsActive())
				return;

			LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
		}

		/// <summary>
		/// Sets a struct value if it differs from the current one.
		/// </summary>
		/// <returns><c>true</c>, if struct was set, <c>false</c> otherwise.</returns>
		/// <param name="currentValue">Current value.</param>
		/// <param name="newValue">New value.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public static bool SetStruct<T>(ref T currentValue, T newValue) where T : struct
		{
			// An unchanged value returns false, so no rebuild is queued. Floats compare exactly.
			if (currentValue.Equals(newValue))
				return false;

			currentValue = newValue;
			return true;
		}
	}
}
