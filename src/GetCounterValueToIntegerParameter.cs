/*
 * On state entry, writes a counter's current value into an integer Animator parameter. It can
 * optionally target a different animator, found by tag and name prefix.
 */
using UnityEngine;

public class GetCounterValueToIntegerParameter : StateMachineBehaviour {

	public string objTag;
	public string objName;
	public string parameter;
	public AdventureCore.CounterData dataToGet;

	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (dataToGet == null)
		{
			return;
		}

		// When a tag is given, the animator comes from the last tagged object whose name starts
		// with objName; an empty objName matches every object, and if none match, the entering
		// animator is used.
		if (objTag.Length > 0)
		{
			GameObject[] objects = GameObject.FindGameObjectsWithTag(objTag);

			foreach(GameObject o in objects)
			{
				if(o.name.StartsWith(objName))
				{
					animator = o.GetComponent<Animator>();
				}
			}
		}

		animator.SetInteger(parameter, AdventureCore.GameManager.instance._dynamicDataManager.CounterManager.GetCounterValue(dataToGet));
	}
}
