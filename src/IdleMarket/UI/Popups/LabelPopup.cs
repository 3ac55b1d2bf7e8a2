/*
 * A popup whose title and description come from localization keys set before showing, and which
 * reports its closing through the OnClose callback.
 */
using System;
using Zaltanix.Core.Game.Systems.Localization;
using Zaltanix.IdleMarket.UI.Buttons;
using Zaltanix.IdleMarket.UI.Utilities;
using zaltanix.ui;
using DG.Tweening;
using zaltanix.video;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace Zaltanix.IdleMarket.UI.Popups
{
    public class LabelPopup : MarketPopup
    {
        [SerializeField]
        private TextLocalize _titleLabel;
        public String TitleKey { set => _titleLabel.key = value; }

        [SerializeField]
        private TextLocalize _descriptionLabel;
        public String DescriptionKey { set => _descriptionLabel.key = value; }

        public Action OnClose;

        protected override void SubscribeToEventsInternal(){}

        protected override void UnSubscribeToEventsInternal(){}

        /// <summary>
        /// OnClose fires after the base close handling; if it is null, nothing extra happens.
        /// </summary>
        protected override void OnCloseButtonClickedInternal()
        {
            base.OnCloseButtonClickedInternal();

            OnClose?.Invoke();
        }

        /// <summary>
        /// Localize runs before the base show animation, so keys assigned since the last showing
        /// are turned into text before the popup becomes visible.
        /// </summary>
        protected override Sequence ShowInternal(float duration = 0.2f)
        {
            _titleLabel.Localize();
            _descriptionLabel.Localize();
            return base.ShowInternal(duration);
        }
    }
}
