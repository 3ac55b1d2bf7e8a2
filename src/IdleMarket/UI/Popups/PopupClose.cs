/*
 * A popup whose close button, wired once in Awake, simply deactivates the popup's own GameObject.
 */
using Zaltanix.IdleMarket.UI.Buttons;
using UnityEngine;
using UnityEngine.UI;

namespace Zaltanix.IdleMarket.UI.Popups
{
    public class PopupClose : MarketPopup
    {
        public MarketButton mCloseButton;

        public void Awake()
        {
            mCloseButton.onClick.AddListener(OnCloseSelf);
        }
        public void OnCloseSelf()
        {
            this.gameObject.SetActive(false);
        }
    }
}
