using UnityEngine;

namespace AdventureCore {
	//Uses as a trigger to disable the cursor (and restore it)
	public class DisableCursor : MonoBehaviour {

		/// <summary>
		/// The cursor stays hidden for this object's lifetime.
		/// </summary>
		void Start () {
			Cursor.instance.visible = false;
		}

		void OnDestroy() {
			Cursor.instance.visible = true;
		}

	}

}
