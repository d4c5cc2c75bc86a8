/*
 * Init stores the interactable and verb for one menu slot and shows the verb name uppercased.
 * OnClick asks SceneManager to perform that verb on that interactable.
 */
using UnityEngine;

namespace AdventureCore
{
	public class RadialMenuButton : MonoBehaviour 
	{
		public TMPro.TextMeshProUGUI _labelText;

		private AbstractInteractable _interactable;
		private Verb _verb;

		public void Init(AbstractInteractable interactable, Verb verb)
		{
			_interactable = interactable;
			_verb = verb;

			//Set the text
			_labelText.text = _verb.Name.ToUpper();
		}

		public void OnClick()
		{
			SceneManager.instance.DoVerb(_interactable, _verb);
		}
	}
}
