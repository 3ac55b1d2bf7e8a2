// Stand-in for the platform achievements service behind Unity's Social API: it accepts every
// report and keeps the achievement ids reported complete.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Social
    {
        public static readonly List<string> Completed = new List<string>();

        static Social() => Engine.Resetting += Completed.Clear;

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (progress >= 100 && !Completed.Contains(achievementID)) Completed.Add(achievementID);
            callback?.Invoke(true);
        }
    }
}
