// Stand-in for UnityEngine (Unity engine): inspector/serialization attributes and the small enums src uses.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, these attribute constructors keep none of their arguments, so nothing can read
    /// them back.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class PropertyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class HideInInspector : Attribute
    {
    }

    public class HeaderAttribute : PropertyAttribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : PropertyAttribute
    {
        public SpaceAttribute() { }
        public SpaceAttribute(float height) { }
    }

    public class TooltipAttribute : PropertyAttribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    public sealed class RangeAttribute : PropertyAttribute
    {
        public RangeAttribute(float min, float max) { }
    }

    public sealed class TextAreaAttribute : PropertyAttribute
    {
        public TextAreaAttribute() { }
        public TextAreaAttribute(int minLines, int maxLines) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    [Flags]
    public enum DepthTextureMode
    {
        Depth = 1
    }

    public enum TouchPhase
    {
        Began,
        /// <summary>
        /// Ended is 1 here but 3 in Unity, which has Moved and Stationary in between.
        /// </summary>
        Ended
    }

    public enum Space
    {
        World,
        Self
    }

    public enum QueryTriggerInteraction
    {
        Ignore
    }

    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        LowerCenter
    }
}
