/*
 * Holds one ability's settings as an asset: display name, icon, icon prefab, a verb list and a
 * string AbilityID field. AddVerb appends to the verb list.
 */
using UnityEngine;

namespace AdventureCore {
	public class AbilityData : StaticDataObj {
		[SerializeField]
		private string _displayName;

		[SerializeField]
		private Sprite _icon;

		[SerializeField]
		private GameObject _iconPrefab;

		[SerializeField]
		private Verb[] _verbs;

		// Accessors.
		public string DisplayName { get { return _displayName; } }
		public Sprite Icon { get { return _icon; } }
		public GameObject IconPrefab { get { return _iconPrefab; } }
		public Verb[] Verbs { get { return _verbs; } }

		/// <summary>
		/// Array.Resize allocates a new array one slot longer, so an array obtained earlier from
		/// Verbs keeps the old length; the method returns the appended verb.
		/// </summary>
		public Verb AddVerb(Verb verb) {
			int count = _verbs.Length;
			System.Array.Resize<Verb>(ref _verbs, count+1);
			_verbs[count] = verb;

			return _verbs[count];
		}

		public string AbilityID = "";
    }
}
