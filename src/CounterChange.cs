/*
 * A serializable description of one change to a counter asset. DoChange applies it as an
 * increment, a decrement, a set to Value, or a reset.
 */
using AdventureCore;
using UnityEngine;
using AdvancedInspector;

[System.Serializable]
public class CounterChange
{
	[DontAllowSceneObject]
	public CounterData counter;
	public CounterChangeType	ChangeType = CounterChangeType.Increment;
	/// <summary>
	/// Read only for the Equals change type.
	/// </summary>
	public int Value;

	public void DoChange()
	{
		// With no counter assigned, the change is logged as an error and skipped.
		if(counter == null)
		{
			Debug.LogError("Null counter in CounterChange!");
			return;
		}

		switch(ChangeType)
		{
		case CounterChangeType.Increment:
			counter.Increment();
			break;
		case CounterChangeType.Decrement:
			counter.Decrement();
			break;
		case CounterChangeType.Equals:
			counter.Set(Value);
			break;
		case CounterChangeType.Reset:
			counter.Reset();
			break;
		}
	}
}
