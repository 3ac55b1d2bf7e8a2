/*
 * Starts the game from scene 0 as a player would and checks the splash screen: its consent popups,
 * identity entry on the twottcommon channel, its other popups, and the switch to the market scene.
 * Start picks the ad channel, loads scene 0 and returns its SplashScreen. The tests then act on
 * that live scene through Tap and Engine calls, and Engine.Wait moves time forward.
 */
using System.Linq;
using IdleMarket.Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.UI.Popups;
using zaltanix.game.ui;
using zaltanix.kernel;
using zaltanix.video;
using Zenject;

namespace IdleMarket.Tests
{
    /// <summary>The game from its first scene, as the player starts it.</summary>
    public class StartTests : GameTest
    {
        /// <summary>
        /// A null channel keeps whatever VideoAdSystem.Channel already holds. Scenes are registered
        /// before scene 0 loads, and one frame runs so the SplashScreen exists before it is
        /// searched for.
        /// </summary>
        private static SplashScreen Start(string channel = null)
        {
            VideoAdSystem.Channel = channel ?? VideoAdSystem.Channel;
            Scenes.Register();
            SceneManager.LoadScene(0);
            Engine.RunFrame(0);
            return Object.FindObjectOfType<SplashScreen>();
        }

        /// <summary>
        /// Fails the test and names the target when Engine.Tap finds nothing to tap, so a missing
        /// button cannot pass silently.
        /// </summary>
        private static void Tap(string name) => Assert.True(Engine.Tap(name), "nothing to tap named " + name);

        /// <summary>
        /// Reads the notice text shown inside the identity popup.
        /// </summary>
        private static string Notice(SplashScreen splash) => splash.fcmPopup.GetComponent<FCMPopup>().mPopupNotice.GetComponent<PopupNotice>().mNoticeLabel.text;

        [Fact]
        public void DefaultChannelGoesFromTheSplashToTheMarket()
        {
            SplashScreen splash = Start();
            Assert.True(splash.popupPolicy.activeSelf && VideoAdSystem.PermissionRequested);
            Assert.Equal("v1.0.0", ((TMPro.TMP_Text)splash.Get("_versionLabel")).text);
            // Three seconds pass without tapping agree and the market must still not be loaded, so
            // moving on waits for consent.
            Engine.Wait(3);
            Assert.False(SceneManager.GetSceneByName(Scenes.MARKET).isLoaded);
            Tap("agreeButton");
            Assert.False(splash.popupPolicy.activeSelf || splash.fcmPopup.activeSelf);
            Assert.True(VideoAdSystem.UserAgreed);

            Engine.Wait(1.2f);
            Assert.Equal(1, splash.progressBar.value);
            var kernel = ProjectContext.Instance.Container.Resolve<Kernel>();
            Assert.Equal("GameplaySystem", kernel.currentScene.sceneControllerName);

            // One more second finishes the switch: the first scene is gone along with its splash,
            // and the market has a model.
            Engine.Wait(1);
            Assert.False(SceneManager.GetSceneByName(Scenes.INITIAL).isLoaded);
            Assert.Null(Object.FindObjectOfType<SplashScreen>());
            Assert.NotNull(Object.FindObjectOfType<MarketSystem>().GetModel());

            // The TestUI panel then lists the current scene controller in the text returned by
            // Engine.Look.
            Engine.Tap("TestUI");
            Engine.RunFrame(0);
            Assert.Contains("|Current SceneController|\n  GameplaySystem", Engine.Look());
        }

        [Fact]
        public void ConsentChannelAsksForTheIdOnceAndChecksIt()
        {
            SplashScreen splash = Start("twottcommon");
            Tap("agreeButton");
            // Unlike on the default channel, agreeing leaves both popups open here, and three
            // seconds later the market is still not loaded.
            Assert.True(splash.fcmPopup.activeSelf && splash.popupPolicy.activeSelf);
            Engine.Wait(3);
            Assert.False(SceneManager.GetSceneByName(Scenes.MARKET).isLoaded);

            // Each commit shows a different notice: for an empty name, for a ten-digit id, and for
            // an eighteen-character id ending in 1. The same digits ending in X are the only ones
            // accepted.
            Tap("mCommitBtn");
            Assert.Equal("姓名不能为空", Notice(splash));
            Engine.TypeText("mNameLabel", "Li Lei");
            Engine.TypeText("mIdNumLabel", "1101051949");
            Tap("mCommitBtn");
            Assert.Equal("身份证验证不通过，原因：身份证位数不够！", Notice(splash));
            Engine.TypeText("mIdNumLabel", "110105194912310021");
            Tap("mCommitBtn");
            Assert.Equal("您的身份证号不码合法", Notice(splash));
            Engine.TypeText("mIdNumLabel", "11010519491231002X");
            Tap("mCommitBtn");
            Assert.Equal("身份验证成功", Notice(splash));
            Assert.False(splash.fcmPopup.activeSelf);
            // Success is stored under IDENTIFICATION, and the market loads 2.5 s later.
            Assert.Equal(1, PlayerPrefs.GetInt("IDENTIFICATION"));
            Engine.Wait(2.5f);
            Assert.True(SceneManager.GetSceneByName(Scenes.MARKET).isLoaded);

            // Nothing is tapped or typed on the second start, yet the market loads within 2.5 s,
            // so what the first run saved survives Engine.Reset.
            Engine.Reset();
            Start("twottcommon");
            Engine.Wait(2.5f);
            Assert.True(SceneManager.GetSceneByName(Scenes.MARKET).isLoaded);
        }

        [Fact]
        public void SplashPopupsOpenAndCloseAndNotificationsShowForTheirEvent()
        {
            SplashScreen splash = Start();
            splash.ShowError("No connection");
            Assert.Equal("No connection", splash.popupErrorText.text);
            Tap("errorCloseButton");
            Assert.False(splash.popupError.activeSelf);

            Tap("ageButton");
            Assert.True(splash.age.activeSelf);
            Tap("ageOkButton");
            Assert.False(splash.age.activeSelf);

            var policy = splash.popupPolicy.GetComponent<PopupPolicy>();
            Tap("userAgreementButton");
            Assert.True(policy.userPopup.activeSelf);
            Tap("mCloseButton");
            Assert.False(policy.userPopup.activeSelf);
            Tap("cancelButton");
            Assert.True(policy.mPopupIsOK.activeSelf);

            // Only the event named Notification creates the object. It is gone after 5.2 s, past
            // the 5-second lifetime its text states.
            var notifications = Object.FindObjectOfType<UINotificationController>();
            notifications.OnGameEvent("Other");
            Assert.Null(GameObject.Find("Notification"));
            notifications.OnGameEvent("Notification");
            Assert.Equal("Quick notification \n 5 seconds lifetime", GameObject.Find("Notification").GetComponent<UnityEngine.UI.Text>().text);
            Engine.Wait(5.2f);
            Assert.Null(GameObject.Find("Notification"));
        }
    }
}
