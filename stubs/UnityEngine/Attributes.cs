// Stand-in for Unity's inspector and editor attributes: markers without behaviour (RequireComponent is
// honoured by AddComponent).
using System;

namespace UnityEngine
{
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }

    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) { }
    }

    /// <summary>
    /// Unity keeps the header, and RangeAttribute its min and max, in readonly fields; these stubs
    /// drop them.
    /// </summary>
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public sealed class HideInInspector : Attribute
    {
    }

    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type requiredComponent;

        public RequireComponent(Type requiredComponent) { this.requiredComponent = requiredComponent; }
    }
}
