// Library replacement (plain): inspector attributes; they change nothing at run time.
using System;
using UnityEngine;

namespace MornEditor
{
    public sealed class ShowIfAttribute : PropertyAttribute
    {
        public ShowIfAttribute(string memberName)
        {
        }
    }

    public sealed class LabelAttribute : PropertyAttribute
    {
        public LabelAttribute(string label)
        {
        }
    }

    public sealed class ReadOnlyAttribute : PropertyAttribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ButtonAttribute : Attribute
    {
    }
}
