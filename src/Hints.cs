/*
 * Data asset with an inspector-assigned verb array, exposed read-only as HintVerbs.
 */
using AdvancedInspector;
using UnityEngine;

namespace AdventureCore {
	public class Hints : StaticDataObj {

		[SerializeField]
		private Verb[] _hintVerbs;

		public Verb[] HintVerbs {
			get {
				return _hintVerbs;
			}
		}
	}
}
