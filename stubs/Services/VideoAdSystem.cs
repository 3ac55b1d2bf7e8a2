// Stand-in for the ads SDK's wrapper: a rewarded video plays at once and reports itself watched
// (or skipped, when the host sets Watched false), an interstitial is accepted; the distribution
// channel comes from Channel (the host sets it from its command line). It records the consent calls.
using System;
using UnityEngine;

namespace zaltanix.video
{
    public class VideoAdSystem
    {
        public const string SHOP = "SHOP";
        public const string TURNTABLE = "TURNTABLE";
        public const string VIP = "VIP";
        public const string QUEST_DOUBLE = "QUEST_DOUBLE";

        private const string DefaultChannel = "default";

        static VideoAdSystem()
        {
            Engine.Resetting += () =>
            {
                Channel = DefaultChannel;
                Watched = true;
                PermissionRequested = false;
                UserAgreed = false;
            };
        }

        public static string Channel { get; set; } = DefaultChannel;

        /// <summary>Whether each rewarded video is reported watched to the end.</summary>
        public static bool Watched { get; set; } = true;

        public static bool PermissionRequested { get; private set; }

        public static bool UserAgreed { get; private set; }

        public void ShowVideo(string placement, Action<bool> onFinished)
        {
            onFinished?.Invoke(Watched);
        }

        public void ShowInsertVideo()
        {
        }

        public string GetChannel()
        {
            return Channel;
        }

        public void requestPermission()
        {
            PermissionRequested = true;
        }

        public void SendUserAgree()
        {
            UserAgreed = true;
        }
    }
}
