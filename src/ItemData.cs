/*
 * Defines an item as an asset: display name, icon, an animator controller with counter-driven
 * animation parameters, a verb list that AddVerb can extend, and a string ItemID field.
 */
using UnityEngine;

namespace AdventureCore {
	public class ItemData : StaticDataObj {
		[SerializeField]
		private string _displayName;

		[SerializeField]
		private Sprite _icon;

		[SerializeField]
		private RuntimeAnimatorController _animatorController;

		[SerializeField]
		private CounterAnimParam[] _counterAnimDrivers;

		[SerializeField]
		private Verb[] _verbs;

		// Accessors.
		public string DisplayName { get { return _displayName; } }
		public Sprite Icon { get { return _icon; } }
		public RuntimeAnimatorController AnimatorController { get { return _animatorController; } }
		public CounterAnimParam[] CounterAnimDrivers { get { return _counterAnimDrivers; } }
		public Verb[] Verbs { get { return _verbs; } }

		/// <summary>
		/// This overload builds a Verb from the name and passes it to AddVerb(Verb). That overload
		/// grows the array by one, stores the verb in the new last slot and returns it.
		/// </summary>
		public Verb AddVerb(string verbName) {
			return AddVerb(new Verb(verbName));
		}

		public Verb AddVerb(Verb verb) {
			int count = _verbs.Length;
			System.Array.Resize<Verb>(ref _verbs, count+1);
			_verbs[count] = verb;

			return _verbs[count];
		}
		public string ItemID = "";
    }
}
