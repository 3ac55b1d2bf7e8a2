// Stand-in for the ads SDK's wrapper: a rewarded video plays at once and reports itself watched,
// an interstitial is only counted; the distribution channel comes from Channel (the host sets it
// from its command line). It records what was shown and the consent calls.
using System;
using System.Collections.Generic;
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
        private static readonly List<string> _shownVideos = new List<string>();

        static VideoAdSystem()
        {
            Engine.Resetting += () =>
            {
                Channel = DefaultChannel;
                _shownVideos.Clear();
                InsertVideos = 0;
                PermissionRequested = false;
                UserAgreed = false;
            };
        }

        public static string Channel { get; set; } = DefaultChannel;

        /// <summary>The placement of every rewarded video shown, in order.</summary>
        public static IReadOnlyList<string> ShownVideos => _shownVideos;

        public static int InsertVideos { get; private set; }

        public static bool PermissionRequested { get; private set; }

        public static bool UserAgreed { get; private set; }

        public void ShowVideo(string placement, Action<bool> onFinished)
        {
            _shownVideos.Add(placement);
            onFinished?.Invoke(true);
        }

        public void ShowInsertVideo()
        {
            InsertVideos++;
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
