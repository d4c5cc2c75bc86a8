/*
 * Serializable pairing of a counter with an animator parameter name and type.
 */
using System;
using UnityEngine;

namespace AdventureCore
{
	[Serializable]
	public class CounterAnimParam
	{
		public CounterData Counter;
		public string ParamName;
		public AnimatorControllerParameterType ParamType = AnimatorControllerParameterType.Bool;
	}
}
