/*
 * Binds one eagerly created RankingController, which is the base controller closed over
 * RankingModel, and routes IRankingController requests to that same instance.
 */
using zaltanix.ranking;
using Zenject;

namespace Zaltanix.Game
{
    public class DIRankingInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<IRankingController>().To<RankingController>().FromResolve();
            Container.Bind<RankingController>().AsSingle().NonLazy();
        }
    }

    public class RankingController : RankingController<RankingModel>
    {

    }
}
