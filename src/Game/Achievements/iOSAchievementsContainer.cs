/*
 * Maps achievement names to iOS identifiers; only "ACHIEVEMENT_01" is known, and every other name,
 * including null, yields an empty string.
 */
using UnityEngine;
using Zaltanix.Frameworks.Achievements.Model;

namespace zaltanix.game.Achievements
{
    public class iOSAchievementsContainer : IAchievementsContainer
    {
        public string GetAchievementNativeId(string name)
        {
            if (name == "ACHIEVEMENT_01")
            {
                return "<AppStore Achievement Code here>";
            }
            return string.Empty;
        }
    }
}
