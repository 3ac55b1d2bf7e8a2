/*
 * Adds no members to MarketPopup; all of its behaviour comes from the base class.
 */
using Zaltanix.IdleMarket.UI.Buttons;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using zaltanix;
using zaltanix.game.ui;
using UnityEngine.Networking;
using TMPro;
using UnityEngine.SceneManagement;

namespace Zaltanix.IdleMarket.UI.Popups
{
    public class UserPopup : MarketPopup
    {


    }
}
