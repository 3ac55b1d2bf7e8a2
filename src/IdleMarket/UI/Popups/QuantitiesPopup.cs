/*
 * Adds a one-time flag, stored in PlayerPrefs, that records whether this popup has been shown.
 */
using Zaltanix.Core.Game.Systems.Localization;
using Zaltanix.IdleMarket.UI.Buttons;
using zaltanix.video;
using DG.Tweening;
using UnityEngine;
using Zenject;
using Zaltanix.IdleMarket.Market;
using TMPro;
using zaltanix.ui;
using UnityEngine.SceneManagement;

namespace Zaltanix.IdleMarket.UI.Popups
{
    public class QuantitiesPopup : MarketPopup
    {
        public bool HasBeenShownBefore
        {
            get => PlayerPrefs.GetInt("QUANTITIES_POPUP_SHOWN") == 1;
            // Any assignment, including false, writes 1. An unset key reads as 0, which means not
            // shown.
            set => PlayerPrefs.SetInt("QUANTITIES_POPUP_SHOWN", 1);
        }
    }
}
