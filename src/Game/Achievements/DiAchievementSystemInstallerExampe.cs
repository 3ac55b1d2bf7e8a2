/*
 * Supplies the platform-specific achievement container to the base installer. The Android override
 * binds AndroidAchievementsContainer and the iOS override binds iOSAchievementsContainer, each as
 * one shared instance behind IAchievementsContainer.
 */
using UnityEngine;
using Zenject;
using Zaltanix.Frameworks.Achievements.Model;
using Zaltanix.Frameworks.Achievements.Installer;

namespace zaltanix.game.Achievements
{
    public class DiAchievementSystemInstallerExampe : DiAchievementSystemInstaller
    {
        protected override void InstallAndroidContainer()
        {
            Container.Bind<IAchievementsContainer>().To<AndroidAchievementsContainer>().AsSingle();
        }

        protected override void InstalliOSContainer()
        {
            Container.Bind<IAchievementsContainer>().To<iOSAchievementsContainer>().AsSingle();
        }
    }
}
