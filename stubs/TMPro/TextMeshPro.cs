// Stand-in for TextMesh Pro: text components that keep their text and colour.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        public string text { get; set; } = string.Empty;

        public float alpha
        {
            get => color.a;
            set => color = new Color(color.r, color.g, color.b, value);
        }

        internal override string Describe() => $"\"{text}\"";

        /// <summary>
        /// Typed text lands here; TextMesh Pro labels take no input.
        /// </summary>
        internal override bool TakeText(string typed)
        {
            text = typed;
            return true;
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }
}
