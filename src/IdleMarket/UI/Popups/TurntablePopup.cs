/*
 * Runs a six-slot prize wheel that a player may spin up to six times a day, each spin after a
 * rewarded video. OnEnable refreshes the money prizes from current income, restores today's spin
 * count from PlayerPrefs and fills the labels. A finished video picks a weighted slot and rotates
 * the wheel; when the tween completes, the spin is recorded and the prize paid. Each
 * TurnTableRewards entry pairs a type (1 money, 2 gems) with an amount, and the table is static,
 * so its money amounts are shared by every instance.
 */
using System;
using Zaltanix.Core.Game.Systems.Localization;
using Zaltanix.IdleMarket.UI.Buttons;
using zaltanix.video;
using DG.Tweening;
using UnityEngine;
using Zenject;
using Zaltanix.IdleMarket.Market;
using TMPro;
using zaltanix.ui;
using Zaltanix.IdleMarket.Utils;
using zaltanix.coreserver.controllers;
using UnityEngine.SceneManagement;

namespace Zaltanix.IdleMarket.UI.Popups
{
    public class TurntablePopup : MarketPopup
    {
        public const string SignDataPrefs = "lastDay";
        public static string SignNumPrefs = "SignNum";
        
        public delegate void TurnRewardHandler();

        public event TurnRewardHandler TurnReward;
        
        /// <summary>
        /// Slots 1, 3 and 5 keep their fixed gem amounts; the money placeholders in slots 0, 2 and
        /// 4 are replaced on every enable.
        /// </summary>
        public static double[][] TurnTableRewards = new[]
        {
            new[] { 1d, 100 },
            new[] { 2d, 100 },
            new[] { 1d, 200 },
            new[] { 2d, 200 },
            new[] { 1d, 500 },
            new[] { 2d, 500 }
        };

        [Inject]
        private VideoAdSystem _videoSystem;
        
        [Inject]
        protected MarketSystem _marketSystem;
        
        [Inject]
        ICallUserController _callUserController;
        
        [Inject]
        private UISystem _uiSystem;


        [SerializeField]
        private MarketButton WatchVideoButton;

        [SerializeField]
        private TextMeshProUGUI _leftTimesLabel;

        [SerializeField]
        private Transform _turnTable;

        [SerializeField]
        private GameObject[] bounds;

        [SerializeField]
        private TextMeshProUGUI[] _rewardAmountLabel;

        private void OnEnable()
        {
            var money = _marketSystem.GetTotalMoneyPerMinute();
            var doubleMoney = _marketSystem.GetTotalMoneyPerMinute() * 2;
            var quadrupleMoney = _marketSystem.GetTotalMoneyPerMinute() * 4;

            // With 300 money per minute, slots 0, 2 and 4 become 300, 600 and 1200.
            TurnTableRewards[0] = new[] {1d, money};
            TurnTableRewards[2] = new[] {1d, doubleMoney};
            TurnTableRewards[4] = new[] {1d, quadrupleMoney};
            
            today = DateTime.Now;
            signNum = PlayerPrefs.GetInt(SignNumPrefs, 0);
            // The date is written with DateTime.ToString and read back with DateTime.Parse, both
            // in the current culture. A missing key falls back to DateTime.MinValue, which is
            // earlier than any day, so the count resets; that reset stays in memory until the next
            // completed spin saves it.
            lastDay = DateTime.Parse(PlayerPrefs.GetString(SignDataPrefs,
                DateTime.MinValue.ToString()));

            if (IsAfterDay())
                signNum = 0;

            WatchVideoButton.gameObject.SetActive(signNum < 6);
            
            _leftTimesLabel.text = "今日剩余领取次数：" + (6 - signNum);

            for (int i = 0; i < bounds.Length; i++)
            {
                bounds[i].SetActive(false);
            }

            for (int i = 0; i < 6; i++)
            {
                _rewardAmountLabel[i].text = TurnTableRewards[i][1].NumToUnitStr();
            }

            SubscribeToEvents();
        }

        DateTime today;
        DateTime lastDay;
        int signNum = 0;
        /// <summary>
        /// The weights sum to 100, matching the 0–99 roll in PickRewardAngle.
        /// </summary>
        int[] probability = { 10, 20, 20, 20, 20, 10 };
        int offset = 40;
        /// <summary>
        /// Returns true only when lastDay is an earlier calendar day. The same day, or a stored
        /// date later than now, keeps the current count.
        /// </summary>
        private bool IsAfterDay()
        {
            if (lastDay.Year == today.Year &&
                lastDay.Month == today.Month &&
                lastDay.Day == today.Day)
            {
                return false;
            }

            if(DateTime.Compare(lastDay,today) < 0)
            {
                return true;
            }
            return false;
        }

        protected override void SubscribeToEventsInternal()
        {
            WatchVideoButton.onClick.AddListener(OnWatchVideoButtonClicked);
        }

        protected override void UnSubscribeToEventsInternal()
        {
            WatchVideoButton.onClick.RemoveListener(OnWatchVideoButtonClicked);
        }

        private void OnWatchVideoButtonClicked()
        {
            _videoSystem.ShowVideo(VideoAdSystem.TURNTABLE, OnVideoFinished);
        }

        private void OnVideoFinished(bool success)
        {
            if (!success)
                return;

            _turnTable.transform.rotation = new Quaternion(0, 0, 0, 0);
            // SetUpdate(true) runs the 3-second tween on unscaled time, so it still finishes when
            // Time.timeScale is 0. PickRewardAngle runs before the tween starts, so _rewardIndex
            // is already set when OnComplete reads it.
            _turnTable.DOLocalRotate(new Vector3(0, 0, PickRewardAngle()), 3, RotateMode.Fast).SetUpdate(true).OnComplete(() =>
            {
                // The date and count are written only when the tween completes; the label and
                // button then reflect the new count.
                PlayerPrefs.SetString(SignDataPrefs, today.ToString());
                signNum++;
                PlayerPrefs.SetInt(SignNumPrefs, signNum);
                _leftTimesLabel.text = "今日剩余领取次数：" + (6 - signNum);

                if(signNum >= 6)
                    WatchVideoButton.gameObject.SetActive(false);

                double[] reward = TurnTableRewards[_rewardIndex];
                if (reward[0] == 1)
                {
                    // The flying money credits the reward when it lands.
                    ShowFlyingMoneys(reward[1]);
                }
                else if (reward[0] == 2)
                {
                    // Gems are credited locally and then synced; the flying gems play right away
                    // rather than waiting for the server reply.
                    var gemsAmount = (int)reward[1];
                    _marketSystem.AddGems(gemsAmount);

                    _callUserController.UpdateGems(_marketSystem.GetGems(), () =>
                    {
                        Debug.Log("添加钻石成功");
                    }, (int a) =>
                    {
                        Debug.Log("添加钻石失败");
                    });

                    ShowFlyingGems(gemsAmount);
                }
                _uiSystem.GetMainMenu().RefreshTurnTable();

            });
        }

        private void ShowFlyingGems(int gemsAmount)
        {
            _uiSystem.Effects.ShowGemsExplosion();
            _uiSystem.Effects.AddGemsAnimated(gemsAmount, Vector2.zero);
        }

        private void ShowFlyingMoneys(double money)
        {
            _uiSystem.Effects.ShowMoneyExplosion();
            _uiSystem.Effects.AddMoneyAnimated(money, Vector2.zero);
        }

        int _rewardIndex = 0;

        /// <summary>
        /// Subtracts each weight from the roll until the roll falls below one. For example, roll 35
        /// → 25 → 5, which is below slot 2's weight, so slot 2 wins. The angle lands between
        /// i×60−20 and i×60+19 degrees, within 20 degrees of the slot's centre at i×60. The extra
        /// −1440 is a multiple of 360 and does not change the final orientation. The fallback after
        /// the loop is reached only if the weights sum to less than 100.
        /// </summary>
        private int PickRewardAngle()
        {
            int roll = UnityEngine.Random.Range(0, 100);
            for (int i = 0; i < 6; i++)
            {
                if (roll < probability[i])
                {
                    _rewardIndex = i;
                    return UnityEngine.Random.Range(i * 60 + 10, i * 60 + 50) - 30 - (60 * 24);
                }
                roll -= probability[i];
            }

            _rewardIndex = 0;
            return UnityEngine.Random.Range(10, 50) - 30 - (60 * 24);
        }
    }
}
