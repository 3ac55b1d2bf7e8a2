// Stand-in for Sirenix Odin Inspector: editor-only attributes, markers here.
using System;

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class PreviewFieldAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class MinMaxSliderAttribute : Attribute
    {
        /// <summary>
        /// The arguments are ignored here, while Odin's attribute keeps the min, max and showFields
        /// values.
        /// </summary>
        public MinMaxSliderAttribute(float minValue, float maxValue, bool showFields)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class TabGroupAttribute : Attribute
    {
        public TabGroupAttribute(string tab)
        {
        }
    }
}
