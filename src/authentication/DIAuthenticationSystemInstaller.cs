/*
 * Binds IAuthenticationSystem to one shared AndroidAuthenticationSystem with no platform check, so
 * every build using this installer gets that implementation.
 */
using Zaltanix.Core.Game.Authentication;
using Zenject;

namespace zaltanix.authentication
{
    public class DIAuthenticationSystemInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<IAuthenticationSystem>().To<AndroidAuthenticationSystem>().AsSingle();
        }
    }
}
