/*
 * Exposes a UI Text label's string as a read/write Text property.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AdventureCore
{
	public class NameBox : MonoBehaviour
	{
		[SerializeField]
		Text _label;

		public string Text
		{
			get { return _label.text; }
			set { _label.text = value; }
		}
	}
}
