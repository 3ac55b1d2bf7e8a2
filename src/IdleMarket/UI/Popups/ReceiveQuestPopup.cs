/*
 * Shows a finished quest's reward and lets the player claim it directly, or after a video for
 * double. SetQuestAndMenu must run first: it stores the quest and menu that the claim callbacks
 * later read, and it fills in the icon, description and amount. Both buttons hide this popup, show
 * the waiting popup and end in QuestController.Claim. isVideo tells OnClaimedOk whether to double
 * the template's first reward. Gems are added locally and then synced to the server; gold only
 * triggers the money effects.
 */
using Zaltanix.IdleMarket.UI.Buttons;
using zaltanix.video;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using zaltanix;
using zaltanix.game.ui;
using UnityEngine.Networking;
using TMPro;
using UnityEngine.SceneManagement;
using Zaltanix.IdleMarket.Saves;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Quests;
using zaltanix.coreserver.controllers;
using zaltanix.coreserver.calls.quests;
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Systems.Localization;
using Zaltanix.Core.Game.Base.Model.Quests;

namespace Zaltanix.IdleMarket.UI.Popups
{
    public class ReceiveQuestPopup : MarketPopup
    {
        [Inject]
        protected VideoAdSystem _videoSystem;

        [Inject]
        private UISystem _uiSystem;

        [Inject]
        private MarketSystem _marketSystem;

        [Inject]
        private QuestController _questController;

        [Inject]
        ICallUserController _callUserController;

        [Inject]
        Zaltanix.Core.Game.AssetsProviders.IAssetProvider _assetProvider;

        [SerializeField]
        private MarketButton ReceiveButton;

        [SerializeField]
        private MarketButton WatchVideoButton;

        [SerializeField]
        private TextMeshProUGUI DescriptionLabel;

        [SerializeField]
        private TextMeshProUGUI RewardMoney;

        private Quest _questModel;

        private QuestsMenu _questsMenu;

        private bool isVideo;

        [SerializeField]
        Image _questRewardIcon;

        /// <summary>
        /// The icon depends only on the first reward id: "gems" gets the gem sprite, and any other
        /// id gets the money sprite.
        /// </summary>
        public void SetQuestAndMenu(Quest quest, QuestsMenu menu)
        {
            _questModel = quest;
            _questsMenu = menu;

            if (_questModel.GetResourceRewardId(0) == "gems")
            {
                _questRewardIcon.sprite = _assetProvider.ProvideResourceByName<Sprite>("icon_gem", false);
            }
            else
            {
                _questRewardIcon.sprite = _assetProvider.ProvideResourceByName<Sprite>("icon_money", false);
            }

            var valueCount = _questModel.GetTargetValueCount();
            // The localized description takes one or two integer placeholders. Target values are
            // truncated to int, so 2.9 shows as 2. Any other count leaves the label unchanged.
            if (valueCount == 1)
            {
                DescriptionLabel.text = string.Format(Language.Get(_questModel.Template.description, "QUEST"), (int)_questModel.GetTargetValueDouble(0));
            }
            else if (valueCount == 2)
            {
                DescriptionLabel.text = string.Format(Language.Get(_questModel.Template.description, "QUEST"), (int)_questModel.GetTargetValueDouble(0), (int)_questModel.GetTargetValueDouble(1));
            }

            var reward = _questModel.GetResourceRewardAmount(0);
            // Amounts under 10000 print in full; from 10000 upward NumToUnitStr shortens them.
            if (reward < 10000)
            {
                RewardMoney.text = _questModel.GetResourceRewardAmount(0).ToString();
            }
            else
            {
                RewardMoney.text = _questModel.GetResourceRewardAmount(0).NumToUnitStr();
            }
        }

        protected override void SubscribeToEventsInternal()
        {
            ReceiveButton.onClick.AddListener(OnReceiveButtonClicked);
            WatchVideoButton.onClick.AddListener(OnWatchVideoButtonClicked);
        }

        protected override void UnSubscribeToEventsInternal()
        {
            ReceiveButton.onClick.RemoveListener(OnReceiveButtonClicked);
            WatchVideoButton.onClick.RemoveListener(OnWatchVideoButtonClicked);
        }

        /// <summary>
        /// isVideo is reset here because the video path leaves it true after a doubled claim.
        /// </summary>
        private void OnReceiveButtonClicked()
        {
            isVideo = false;
            _uiSystem.Popups.HideCurrentPopup();
            _uiSystem.Popups.ShowWaitingServerResponsePopup();

            _questController.Claim(OnClaimedOk, OnClaimedFail);
        }

        private void OnWatchVideoButtonClicked()
        {
            _uiSystem.Popups.HideCurrentPopup();
            _uiSystem.Popups.ShowWaitingServerResponsePopup();

            // The claim waits for the video callback, so nothing is sent to the server until the
            // video reports its result.
            _videoSystem.ShowVideo(VideoAdSystem.QUEST_DOUBLE, OnVideoFinished);
        }

        /// <summary>
        /// A failed video hides the current popup and grants nothing; Claim is never called, so the
        /// quest stays unclaimed.
        /// </summary>
        private void OnVideoFinished(bool success)
        {
            if (!success)
            {
                _uiSystem.Popups.HideCurrentPopup();
                return;
            }

            isVideo = true;
            _questController.Claim(OnClaimedOk, OnClaimedFail);
        }

        /// <summary>
        /// The reward comes from the template's first entries in reward_resource and reward_amount,
        /// not from the GetResourceReward values shown in the label. An empty reward list skips
        /// straight to refreshing the quests menu.
        /// </summary>
        private void OnClaimedOk(CallQuestsClaim call)
        {
            _uiSystem.Popups.HideCurrentPopup();

            _uiSystem.GetMainMenu().RefreshNewQuestButton();
            
            var template = _questModel.Template;
            if (template.reward_resource.Length != 0)
            {
                var rewardResource = template.reward_resource[0];
                if (rewardResource == "gems")
                {
                    var amount = template.reward_amount[0];
                    // Example: a template amount of 50 gems becomes 100 when claimed through the
                    // video.
                    if (isVideo)
                    {
                        amount *= 2;
                    }

                    // Gems are added locally before the server update. The explosion and animated
                    // counter play only in the update's success callback; a failure only logs.
                    _marketSystem.AddGems((int)amount);

                    var newAmount = _marketSystem.GetGems();
                    _callUserController.UpdateGems(newAmount, () =>
                    {
                        _uiSystem.Effects.ShowGemsExplosion();
                        _uiSystem.Effects.AddGemsAnimated((int)amount, Vector2.zero);
                        Debug.Log("添加钻石成功");
                    }, (int a) =>
                    {
                        Debug.Log("添加钻石失败");
                    });
                }
                else if (rewardResource == "gold")
                {
                    var amount = template.reward_amount[0];
                    if (isVideo)
                    {
                        amount *= 2;
                    }
                    // The gold branch plays only the money effects, immediately, with no server
                    // update.
                    _uiSystem.Effects.ShowMoneyExplosion();
                    _uiSystem.Effects.AddMoneyAnimated(amount, Vector2.zero);
                }
            }

            _questsMenu.RefreshVisuals();
            _uiSystem.Popups.HideCurrentPopup();
        }

        /// <summary>
        /// A failed claim hides the current popup and logs; isVideo keeps its value until the next
        /// button press.
        /// </summary>
        private void OnClaimedFail(CallQuestsClaim call)
        {
            _uiSystem.Popups.HideCurrentPopup();
            Debug.LogError("Error claiming quest reward");
        }
    }
}
