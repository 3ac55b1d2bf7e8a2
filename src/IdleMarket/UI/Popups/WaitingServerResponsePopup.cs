/*
 * Declares a MarketPopup subclass with no members of its own, so it behaves exactly like the base
 * class under its own type.
 */
using Zaltanix.IdleMarket.UI.Buttons;
using zaltanix.video;
using DG.Tweening;
using UnityEngine;
using Zenject;
using Zaltanix.IdleMarket.Saves;
using Zaltanix.IdleMarket.VIP;
using zaltanix.coreserver.controllers;
using Zaltanix.Frameworks.Assertion.Systems;
using Zaltanix.Frameworks.Assertion;
using zaltanix.ui;
using UnityEngine.SceneManagement;
using TMPro;

namespace Zaltanix.IdleMarket.UI.Popups
{
    public class WaitingServerResponsePopup : MarketPopup
    {
    }
}
