/*
 * Puts the text of the assigned label on the system clipboard when Copy runs. If both labels are
 * set, the legacy Text label wins; if neither is set, the clipboard is overwritten with an empty
 * string.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Zaltanix.Game.Utils
{
    public class CopyToClipboard : MonoBehaviour
    {
        [SerializeField]
        private Text _textLabel;

        [SerializeField]
        private TextMeshProUGUI _textMeshProLabel;


        public void Copy()
        {
            string label = string.Empty;

            if (_textLabel != null)
            {
                label = _textLabel.text;
            }
            else if (_textMeshProLabel != null)
            {
                label = _textMeshProLabel.text;
            }

            GUIUtility.systemCopyBuffer = label;
        }
    }
}
