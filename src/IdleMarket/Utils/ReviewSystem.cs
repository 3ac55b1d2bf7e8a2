/*
 * Decides when to show the store review prompt and keeps its counters in PlayerPrefs so they
 * survive restarts. It subscribes to shop-build events on construction. It asks for a review when
 * the persisted flag is set, no tutorial is running and the built generator's model is at level 1.
 * Each request is refused once it has been made three times or the player is marked as reviewed.
 */
using System;
using Zaltanix.IdleMarket.Events;
using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Tutorial;
using Zaltanix.IdleMarket.UI;
using Zaltanix.Messaging;
using UnityEngine;

namespace Zaltanix.IdleMarket.Utils
{
    public class ReviewSystem
    {
        private const string AskForReviewOnShopBuildKey = "REVIEW_ASK_ON_SHOP_BUILD";
        private const string ReviewTitleKey = "REVIEW_TITLE";
        private const string ReviewMessageKey = "REVIEW_DESCRIPTION";
        private const string AskCountKey = "REVIEW_ASK_COUNT";
        private const string HasReviewedKey = "REVIEW_HAS_REVIEWED";
        private const string GooglePlayAppURL = "market://details?id=com.example.market.idle.tycoon";
        private const int AskCountMax = 3;
        
        protected MarketSystem MarketSystem { get; private set; }
        protected UISystem UISystem { get; private set; }
        protected IMessageBus MessageBus { get; private set; }
        protected TutorialSystem TutorialSystem { get; private set; }
        
        /// <summary>
        /// PlayerPrefs.GetInt returns 0 for a missing key, so this flag and HasReviewed start false
        /// and AskCount starts at 0.
        /// </summary>
        public bool HasToAskForReviewOnShopBuild
        {
            get => PlayerPrefs.GetInt(AskForReviewOnShopBuildKey) == 1;
            set => PlayerPrefs.SetInt(AskForReviewOnShopBuildKey, value ? 1 : 0);
        }
        
        public int AskCount
        {
            get => PlayerPrefs.GetInt(AskCountKey);
            private set => PlayerPrefs.SetInt(AskCountKey, value);
        }
        
        public bool HasReviewed
        {
            get => PlayerPrefs.GetInt(HasReviewedKey) == 1;
            private set => PlayerPrefs.SetInt(HasReviewedKey, value ? 1 : 0);
        }

        public ReviewSystem(MarketSystem marketSystem,UISystem uiSystem, IMessageBus messageBus, TutorialSystem tutorialSystem)
        {
            MarketSystem = marketSystem;
            UISystem = uiSystem;
            MessageBus = messageBus;
            TutorialSystem = tutorialSystem;
            MessageBus.Subscribe<ShopBuildEvent>(OnShopBuildEvent);
        }
        
        /// <summary>
        /// Refused calls still invoke onFinished. The count rises before the prompt, so asks at
        /// counts 0, 1 and 2 go through and the fourth call is refused.
        /// </summary>
        public void AskForReview(Action onFinished = null)
        {
            if (AskCount >= AskCountMax)
            {
                Debug.Log("#Review# Review has been asked too many times. Ignoring review request.");
                onFinished?.Invoke();
                return;
            }

            if (HasReviewed)
            {
                Debug.Log("#Review# User has already reviewed the game. Ignoring review request.");
                onFinished?.Invoke();
                return;
            }
            AskCount++;
            AskForAndroidReview(onFinished);
        }

        private void OnShopBuildEvent(IMessageBusEvent eventData)
        {
            if (!HasToAskForReviewOnShopBuild || TutorialSystem.IsAnyTutorialRunning)
            {
                return;
            }
            
            if (eventData is ShopBuildEvent data)
            {
                GeneratorModel generatorModel = MarketSystem.FindModel(data.Generator.GetId());

                // The model is found by the generator's id, and a missing model is ignored.
                if (generatorModel != null && generatorModel.level == 1)
                {
                    OnShopBuilt(generatorModel);
                }
            }
        }
        
        private void OnShopBuilt(GeneratorModel model)
        {
            AskForReview();
        }
        
        /// <summary>
        /// Calls to this method are removed when UNITY_ANDROID is not defined, so on other builds
        /// AskForReview increments the count and returns without invoking onFinished.
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_ANDROID")]
        private void AskForAndroidReview(Action onFinished = null)
        {
            Services.StoreReview.RequestReview(onFinished);
        }
    }
}
