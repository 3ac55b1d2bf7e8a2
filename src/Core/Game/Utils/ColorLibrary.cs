using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zaltanix.Core.Game.Utils
{
    public interface IColorLibrary
    {
        Color GetAssociatedColor(string key);
    }

    /// <summary>A table of named colours, set in the scene; an unknown name gives white.</summary>
    public class ColorLibrary : MonoBehaviour, IColorLibrary
    {
        [Serializable]
        public class NamedColor
        {
            public string name;
            public Color color;
        }

        public List<NamedColor> colors = new List<NamedColor>();

        public Color GetAssociatedColor(string key)
        {
            NamedColor found = colors.Find(c => c.name == key);
            if (found == null)
            {
                Debug.LogWarning($"#Colors# No color named {key}");
                return Color.white;
            }
            return found.color;
        }
    }
}
