using UnityEngine;
using Zenject;
using Zaltanix.Frameworks.Achievements.Model;
using Zaltanix.Frameworks.Achievements.Systems;

namespace Zaltanix.Frameworks.Achievements.Model
{
    /// <summary>Maps a game achievement name to the platform's id; "" when unknown.</summary>
    public interface IAchievementsContainer
    {
        string GetAchievementNativeId(string name);
    }
}

namespace Zaltanix.Frameworks.Achievements.Systems
{
    public interface IAchievementSystem
    {
        bool IsUnlocked(string id);

        void Unlock(string id);
    }

    /// <summary>
    /// Keeps the unlocked achievements in the player's settings and reports each one once to the
    /// platform under its native id; names the platform does not know are kept only locally.
    /// </summary>
    public class AchievementSystem : IAchievementSystem
    {
        [Inject]
        private IAchievementsContainer _container;

        public bool IsUnlocked(string id)
        {
            return PlayerPrefs.GetInt("ACHIEVEMENT_" + id, 0) == 1;
        }

        public void Unlock(string id)
        {
            if (IsUnlocked(id))
            {
                return;
            }
            PlayerPrefs.SetInt("ACHIEVEMENT_" + id, 1);
            string nativeId = _container.GetAchievementNativeId(id);
            if (string.IsNullOrEmpty(nativeId))
            {
                Debug.Log($"#Achievements# {id} has no platform id");
                return;
            }
            Social.ReportProgress(nativeId, 100, success => Debug.Log($"#Achievements# {id} reported: {success}"));
        }
    }
}

namespace Zaltanix.Frameworks.Achievements.Installer
{
    /// <summary>Binds the achievement system, then the id map of this build's platform (Android).</summary>
    public abstract class DiAchievementSystemInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<IAchievementSystem>().To<AchievementSystem>().AsSingle();
            InstallAndroidContainer();
        }

        protected abstract void InstallAndroidContainer();

        protected abstract void InstalliOSContainer();
    }
}
