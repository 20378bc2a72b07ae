// Stand-in for the Unity engine's script attributes: markers that the stand-in's serialization and
// AddComponent read.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Makes a private field serialized: shown in the inspector and copied by Instantiate.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    /// <summary>
    /// Inspector tooltip text; no effect here.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    /// <summary>
    /// Inspector header text; no effect here.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    /// <summary>
    /// Inspector multi-line text box; no effect here.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TextAreaAttribute : Attribute
    {
    }

    /// <summary>
    /// Components that AddComponent adds first when the object lacks them.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] _types;

        public RequireComponent(Type type)
        {
            _types = new[] { type };
        }

        public RequireComponent(Type type, Type type2)
        {
            _types = new[] { type, type2 };
        }
    }

    /// <summary>
    /// Inspector slider bounds of a number field; no effect here.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }
}

namespace UnityEngine.Serialization
{
    /// <summary>
    /// The name a serialized field had before; no effect here.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName)
        {
        }
    }
}
