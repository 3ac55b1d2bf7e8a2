/*
 * Translates the game's internal achievement names into the identifiers used on Android.
 * DiAchievementSystemInstallerExampe binds this class as IAchievementsContainer for Android. The
 * names are EVOLUTION_1 through EVOLUTION_9 and a set of category names such as BAKERY and FISH,
 * and each maps to its own fixed string. Any name that is not listed gets an empty string.
 */
using UnityEngine;
using Zaltanix.Frameworks.Achievements.Model;

namespace zaltanix.game.Achievements
{
    public class AndroidAchievementsContainer : IAchievementsContainer
    {
        /// <summary>
        /// Matching is exact and case-sensitive. "Fish" or "EVOLUTION_10" fall through to default,
        /// and so does a null name, because a string switch matches null to no case.
        /// </summary>
        public string GetAchievementNativeId(string name)
        {
            switch (name)
            {
                case "EVOLUTION_1":
                    return "<GooglePlay Achievement Id EVOLUTION_1>";
                case "EVOLUTION_2":
                    return "<GooglePlay Achievement Id EVOLUTION_2>";
                case "EVOLUTION_3":
                    return "<GooglePlay Achievement Id EVOLUTION_3>";
                case "EVOLUTION_4":
                    return "<GooglePlay Achievement Id EVOLUTION_4>";
                case "EVOLUTION_5":
                    return "<GooglePlay Achievement Id EVOLUTION_5>";
                case "EVOLUTION_6":
                    return "<GooglePlay Achievement Id EVOLUTION_6>";
                case "EVOLUTION_7":
                    return "<GooglePlay Achievement Id EVOLUTION_7>";
                case "EVOLUTION_8":
                    return "<GooglePlay Achievement Id EVOLUTION_8>";
                case "EVOLUTION_9":
                    return "<GooglePlay Achievement Id EVOLUTION_9>";
                case "BAKERY":
                    return "<GooglePlay Achievement Id BAKERY>";
                case "MEAT":
                    return "<GooglePlay Achievement Id MEAT>";
                case "CARS":
                    return "<GooglePlay Achievement Id CARS>";
                case "CLOTHING":
                    return "<GooglePlay Achievement Id CLOTHING>";
                case "ELECTRONICS":
                    return "<GooglePlay Achievement Id ELECTRONICS>";
                case "JEWEL":
                    return "<GooglePlay Achievement Id JEWEL>";
                case "FRAGANCE":
                    return "<GooglePlay Achievement Id FRAGANCE>";
                case "FISH":
                    return "<GooglePlay Achievement Id FISH>";
                case "SMARTPHONE":
                    return "<GooglePlay Achievement Id SMARTPHONE>";

                // An unknown name yields string.Empty rather than null, so use
                // string.IsNullOrEmpty to detect a miss.
                default:
                    return string.Empty;
            }
        }
    }
}
