/*
 * Activates the parent object before running the base ButtonMenu preparation.
 */
using UnityEngine;


namespace AdventureCore
{
	public class PauseMenu : ButtonMenu
	{
		public override void Prep ()
		{
			transform.parent.gameObject.SetActive (true);
			base.Prep ();
		}
	}
}
