/*
 * Data asset holding an inspector-set verb array, exposed read-only as Verbs.
 */
using AdvancedInspector;
using UnityEngine;

namespace AdventureCore {
	public class VerbData : StaticDataObj {
		[SerializeField]
		private Verb[] _verbs;

		public Verb[] Verbs {
			get {
				return _verbs;
			}
		}
	}
}
