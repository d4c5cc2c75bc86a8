// Stand-in for the AdvancedInspector asset's attributes (the asset is not available here; they only steer the editor inspector).
using System;

namespace AdvancedInspector
{
    public enum TextFieldType
    {
        Area,
        MULTILINE
    }

    [AttributeUsage(AttributeTargets.All)]
    public class InspectAttribute : Attribute
    {
        public string MethodName;

        public InspectAttribute()
        {
        }

        public InspectAttribute(string methodName)
        {
            MethodName = methodName;
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class DescriptorAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All)]
    public class TextFieldAttribute : Attribute
    {
        public TextFieldType Type;

        public TextFieldAttribute(TextFieldType type)
        {
            Type = type;
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class DontAllowSceneObjectAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All)]
    public class DisplayAsParentAttribute : Attribute
    {
    }
}
