using System;
using UnityEngine;

namespace AdventureCore
{
    // One animator parameter to set on the animators of a named object (GameManager.SetAnimParams)
    [Serializable]
    public class AnimParamSet
    {
        public string ObjectName;
        public string ParamName;
        public AnimatorControllerParameterType Type;
        /// <summary>
        /// Value holds the parameter as text, for example "true", "3" or "1.5". Trigger entries
        /// leave it unset.
        /// </summary>
        public string Value;
    }
}
