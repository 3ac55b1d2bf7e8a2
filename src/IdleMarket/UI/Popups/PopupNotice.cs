/*
 * Shows a one-line message: it sets the label, activates the object, then fires the OnAutoHide
 * animator trigger.
 */
using Zaltanix.IdleMarket.UI.Buttons;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Zaltanix.IdleMarket.UI.Popups
{
    public class PopupNotice : MarketPopup
    {
        public TextMeshProUGUI mNoticeLabel;
        public void OnShow(string message)
        {
            mNoticeLabel.text = message;
            // Activation comes before SetTrigger so the Animator is running when the trigger is
            // set.
            this.gameObject.SetActive(true);
            this.GetComponent<Animator>().SetTrigger("OnAutoHide");
        }
    }
}
