/*
 * Collects a name and an 18-character identity number and checks the number's final check
 * character with a weighted mod-11 sum. On success the popup hides itself and tells the splash
 * screen to continue. Awake wires the three buttons once: two open side popups and the commit
 * button starts validation. OnCommit rejects an empty name or a wrong length, ValidateIdNumber
 * turns the first 17 digits into a weighted sum, and Judge compares that sum's remainder with the
 * last character. Every outcome is reported through the PopupNotice component on mPopupNotice.
 */
using System;
using Zaltanix.IdleMarket.UI.Buttons;
using Zaltanix.IdleMarket.UI.Utilities;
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

namespace Zaltanix.IdleMarket.UI.Popups
{
    public class FCMPopup : MarketPopup
    {
        public GameObject mPopupNotice;
        public Toggle mToggle;
        public Button mCommitBtn;
        public Button mUserBtn;
        public Button mPrivacyBtn;
        public Text mNameLabel;
        public Text mIdNumLabel;

        public GameObject mUserPopup;
        public GameObject mPrivacyPopup;

        public SplashScreen mSplashScreen;
        /// <summary>
        /// Listeners are added here and never removed, and Awake runs once per object, so each
        /// button gets one handler.
        /// </summary>
        public void Awake()
        {
            mCommitBtn.onClick.AddListener(OnCommit);
            mUserBtn.onClick.AddListener(OnUserPopup);
            mPrivacyBtn.onClick.AddListener(OnPrivacy);
        }
        public void OnUserPopup()
        {
            mUserPopup.SetActive(true);
        }
        public void OnPrivacy()
        {
            mPrivacyPopup.SetActive(true);
        }
        /// <summary>
        /// Both labels are read at click time and nothing is cached between attempts, so every
        /// click validates from scratch.
        /// </summary>
        public void OnCommit()
        {
            string name = mNameLabel.text.ToString();
            // An empty name stops here, before the identity number is looked at.
            if (name == "" || name == null)
            {
                mPopupNotice.GetComponent<PopupNotice>().OnShow("姓名不能为空");
                return;
            }
            string idNum = mIdNumLabel.text.ToString();
            // Length counts UTF-16 characters, so only exactly 18 characters reach the checksum;
            // anything shorter or longer gets the length notice instead.
            if (idNum.Length == 18)
            {
                // A character that int.Parse rejects throws FormatException and lands in the catch
                // below, which shows the invalid-number notice. This covers any of the first 17
                // positions, and a last character other than X when Judge parses it, so Judge
                // never shows its own result in that case.
                try
                {
                    ValidateIdNumber(idNum);
                }
                catch (FormatException)
                {
                    mPopupNotice.GetComponent<PopupNotice>().OnShow("您的身份证号不码合法");
                }
            }
            else
            {
                mPopupNotice.GetComponent<PopupNotice>().OnShow("身份证验证不通过，原因：身份证位数不够！");
            }
        }
        /// <summary>
        /// Each of the first 17 digits is multiplied by its position weight (7, 9, 10, 5, 8, 4, 2,
        /// 1, 6, 3, repeating from the 11th digit), and the sum goes to Judge with the 18th
        /// character. Example: seventeen 1s give 7+9+10+5+8+4+2+1+6+3+7+9+10+5+8+4+2 = 100. The
        /// largest possible sum is 9 × 100 = 900, so int cannot overflow.
        /// </summary>
        private void ValidateIdNumber(string ID)
        {
            int n1 = int.Parse(ID.Substring(0, 1)) * 7;
            int n2 = int.Parse(ID.Substring(1, 1)) * 9;
            int n3 = int.Parse(ID.Substring(2, 1)) * 10;
            int n4 = int.Parse(ID.Substring(3, 1)) * 5;
            int n5 = int.Parse(ID.Substring(4, 1)) * 8;
            int n6 = int.Parse(ID.Substring(5, 1)) * 4;
            int n7 = int.Parse(ID.Substring(6, 1)) * 2;
            int n8 = int.Parse(ID.Substring(7, 1)) * 1;
            int n9 = int.Parse(ID.Substring(8, 1)) * 6;
            int n10 = int.Parse(ID.Substring(9, 1)) * 3;
            int n11 = int.Parse(ID.Substring(10, 1)) * 7;
            int n12 = int.Parse(ID.Substring(11, 1)) * 9;
            int n13 = int.Parse(ID.Substring(12, 1)) * 10;
            int n14 = int.Parse(ID.Substring(13, 1)) * 5;
            int n15 = int.Parse(ID.Substring(14, 1)) * 8;
            int n16 = int.Parse(ID.Substring(15, 1)) * 4;
            int n17 = int.Parse(ID.Substring(16, 1)) * 2;
            int weightedSum = n1 + n2 + n3 + n4 + n5 + n6 + n7 + n8 + n9 + n10 + n11 + n12 + n13 + n14 + n15 + n16 + n17;
            Judge(weightedSum, ID.Substring(17, 1));
        }
        /// <summary>
        /// The remainder modulo 11 picks the one allowed check character: for remainder r it is (12
        /// − r) mod 11, with 10 written as X, giving 0→1, 1→0, 2→X, 3→9 … 10→2. Continuing the
        /// example, 100 % 11 = 1, so the number must end in 0. Exactly one branch below runs,
        /// because the sum is non-negative and the remainder is always 0 to 10.
        /// </summary>
        private void Judge(int allNum, string LastNum)
        {
            bool isValid = false;
            int remainder = allNum % 11;//对11求余数
            if (remainder == 0)
            {
                if (int.Parse(LastNum) == 1)
                {
                    isValid = true;
                }
                else
                {
                    isValid = false;
                }
            }
            if (remainder == 1)
            {
                if (int.Parse(LastNum) == 0)
                {
                    isValid = true;
                }
                else
                {
                    isValid = false;
                }
            }
            // This is the only branch that compares text instead of parsing, so a trailing x or X
            // is accepted here. The log line runs whether or not the character matches.
            if (remainder == 2)
            {
                Debug.Log("最后一位数是X");
                if (LastNum.ToLower() != "x")
                {
                    isValid = false;
                }
                else
                {
                    isValid = true;
                }
            }
            if (remainder == 3)
            {
                if (int.Parse(LastNum) == 9)
                {
                    isValid = true;
                }
                else
                {
                    isValid = false;
                }
            }
            if (remainder == 4)
            {
                if (int.Parse(LastNum) == 8)
                {
                    isValid = true;
                }
                else
                {
                    isValid = false;
                }
            }
            if (remainder == 5)
            {
                if (int.Parse(LastNum) == 7)
                {
                    isValid = true;
                }
                else
                {
                    isValid = false;
                }
            }
            if (remainder == 6)
            {
                if (int.Parse(LastNum) == 6)
                {
                    isValid = true;
                }
                else
                {
                    isValid = false;
                }
            }
            if (remainder == 7)
            {
                if (int.Parse(LastNum) == 5)
                {
                    isValid = true;
                }
                else
                {
                    isValid = false;
                }
            }
            if (remainder == 8)
            {
                if (int.Parse(LastNum) == 4)
                {
                    isValid = true;
                }
                else
                {
                    isValid = false;
                }
            }
            if (remainder == 9)
            {
                if (int.Parse(LastNum) == 3)
                {
                    isValid = true;
                }
                else
                {
                    isValid = false;
                }
            }
            if (remainder == 10)
            {
                if (int.Parse(LastNum) == 2)
                {
                    isValid = true;
                }
                else
                {
                    isValid = false;
                }
            }
            // On success the popup deactivates itself before calling OnPrivacySuc. On failure it
            // stays open for another try.
            if (isValid == true)
            {
                mPopupNotice.GetComponent<PopupNotice>().OnShow("身份验证成功");
                this.gameObject.SetActive(false);
                mSplashScreen.OnPrivacySuc();
            }
            else
            {
                mPopupNotice.GetComponent<PopupNotice>().OnShow("您的身份证号不码合法");
            }
        }
    }
}
