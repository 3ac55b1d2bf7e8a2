/*
 * Unity component holding market references: a gameplay system assigned in the inspector, plus a
 * static model and market system that Zenject injects.
 */
using Zaltanix.IdleMarket.Model;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.IdleMarket.Market
{
    public class MarketSimulation : MonoBehaviour
    {
        [SerializeField] private GameplaySystem _gameplaySystem;
        [Inject] private MarketGameStaticModel _gameStaticModel;

        private MarketModel _marketModel;
        [Inject] private MarketSystem _marketSystem;
    }
}
