/*
 * Startup is split in two. Start only queues the boot tasks, and StartGame runs when the task
 * manager calls it back. StartGame fills the shared player model, builds and links the market,
 * then sets up research and VIP, and only then pays offline earnings. This order lets the market
 * system be initialised before it simulates. Update then ticks the systems each frame. On
 * evolution the old market's runtime pieces are cleared before a new model is linked in its place.
 */
using Newtonsoft.Json;
using UnityEngine;
using Zenject;
using System;
using Zaltanix.IdleMarket.Boosters;
using Zaltanix.IdleMarket.Cars;
using Zaltanix.IdleMarket.Events;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.People;
using Zaltanix.IdleMarket.PremiumResearch;
using Zaltanix.IdleMarket.Quests;
using Zaltanix.IdleMarket.Saves;
using Zaltanix.IdleMarket.Tutorial;
using Zaltanix.IdleMarket.UI;
using Zaltanix.IdleMarket.Utils;
using Zaltanix.IdleMarket.VIP;
using Zaltanix.Messaging;
using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.controllers;

namespace Zaltanix.IdleMarket.Market
{
    /// <summary>
    /// Runs the market: at start it runs the boot tasks, then loads the saved game or makes a new
    /// market from the data, starts the systems and pays what was earned offline; every frame it
    /// ticks them; when the market evolves it starts it again at the new evolution; it saves when
    /// the game stops.
    /// </summary>
    public class GameplaySystem : MonoBehaviour
    {
        [Inject] private MarketSystem _marketSystem;
        [Inject] private MarketGameStaticModel _data;
        [Inject(Id = "localplayer")] private MarketGameDynamicModel _player;
        [Inject(Id = "localplayer")] private UserModel _user;
        [Inject] private PremiumResearchController _researchController;
        [Inject] private PremiumResearchRuntimeModel _research;
        [Inject] private VIPSystem _vipSystem;
        [Inject] private PeopleSystem _peopleSystem;
        [Inject] private CarSystem _carSystem;
        [Inject] private SaveSystem _saveSystem;
        [Inject] private TutorialSystem _tutorialSystem;
        [Inject] private ServerTimeController _serverTime;
        [Inject] private ReviewSystem _reviewSystem;
        [Inject] private GameSettings _settings;
        [Inject] private IMessageBus _messageBus;
        [Inject] private BoostersSystem _boostersSystem;
        [Inject] private UISystem _ui;
        [Inject] private CallFactory _callFactory;
        [Inject] private zaltanix.taskmanager.TaskManager _taskManager;
        [Inject] private DiContainer _container;

        private zaltanix.taskmanager.Task[] _bootTasks;

        private void Start()
        {
            // Tasks are created through the container so their [Inject] fields are filled.
            _bootTasks = new zaltanix.taskmanager.Task[]
            {
                _container.Instantiate<TaskLoadSave>(),
                _container.Instantiate<Zaltanix.Game.Scripts.Task.TaskTestIronsourceIntegration>(),
            };
            // StartGame is handed over as the callback instead of being called here.
            _taskManager.Run(_bootTasks, StartGame);
        }

        private void StartGame()
        {
            SaveData save = _saveSystem.Load();
            if (save != null)
            {
                // The saved player is copied into the injected instance rather than replacing it,
                // so every holder of the "localplayer" object sees the loaded data.
                JsonConvert.PopulateObject(JsonConvert.SerializeObject(save.player), _player);
                _user.resources["gems"].Value = save.gems;
                _tutorialSystem.Load(save.tutorials);
            }
            else
            {
                // Only a new player gets its quest groups started; a loaded one has them from the
                // save.
                _player.StartQuests(_data);
            }
            _reviewSystem.HasToAskForReviewOnShopBuild = _settings.ASK_FOR_REVIEW_ON_SHOP_BUILD;

            // Without a save, the market starts at evolution 0 with the data's starting money and
            // zones.
            StartMarket(save?.market ?? MarketModel.Create(_data, 0));
            // Research and VIP start after StartMarket, once the model is linked to the shared
            // research model.
            _researchController.Initialize();
            _researchController.RefreshAll();
            _vipSystem.Init();
            if (save != null)
            {
                // Money earned from the saved timestamp up to the server's current time. It needs
                // the market already initialised, so it comes after StartMarket.
                double offline = _marketSystem.SimulateMarketProduction(save.time, _serverTime.GetServerTimestamp());
                Debug.Log($"#Gameplay# Earned {offline.NumToUnitStr()} while away");
                _marketSystem.AddMoneyAmount(offline);
            }
            // Subscribing only after the first market is running means an evolution always finds a
            // live model to replace.
            _messageBus.Subscribe<MarketEvolvedEvent>(OnMarketEvolved);
            _ui.Popups.ShowQuantitiesPopup();
            CheckVersion();
        }

        /// <summary>Offers the store when the server knows a newer version than this build's.</summary>
        private void CheckVersion()
        {
            var call = _callFactory.Create<CallCheckVersion>();
            call.Call(a =>
            {
                // TryParse skips the popup when the server version is missing or malformed.
                // Version compares by number per component, so "1.10.0" beats "1.9.0" and the
                // popup shows.
                if (Version.TryParse(call.version, out Version latest) && latest > Version.Parse(_settings.APP_VERSION))
                {
                    _ui.Popups.ShowNewVersionPopup(call.version);
                }
            }, null);
        }

        private void StartMarket(MarketModel model)
        {
            // Linking comes before Init so zones know their market, and multipliers and the clock
            // are set. The clock is passed as a method, so each read gets the current server time.
            model.Link(_data, _research, _serverTime.GetServerTimestamp);
            _marketSystem.Init(model);
            _marketSystem.RefreshGeneratorControllers();
            _marketSystem.RefreshMarketVisuals();
            _marketSystem.SubscribeToEvents();
        }

        private void Update()
        {
            float deltaTime = Time.deltaTime;
            _marketSystem.Tick(deltaTime);
            // VIP time runs faster with the money van research: a multiplier of 1.5 on a 0.02 s
            // frame ticks 0.03 s.
            _vipSystem.Tick(deltaTime * _research.moneyVanMultiplier);
            _peopleSystem.Tick(deltaTime);
            _boostersSystem.Tick();
        }

        /// <summary>A new market at the new evolution: the zones and money start again; statistics and quests stay.</summary>
        private void OnMarketEvolved(IMessageBusEvent e)
        {
            MarketModel old = _marketSystem.GetModel();
            // Generators, cars and people are cleared first so nothing still points at the old
            // zones when the new model starts.
            _marketSystem.DeleteAllGenerators();
            _carSystem.Clear();
            _peopleSystem.Clear();

            // Zones and money come fresh from the data's new-market settings, at the old model's
            // evolution number.
            MarketModel model = MarketModel.Create(_data, old.evolution);
            model.statistics = old.statistics;
            model.currentQuest = old.currentQuest;
            model.findQuest = old.findQuest;
            model.elapsedTime = old.elapsedTime;
            model.customersServed = old.customersServed;
            model.finishVideoPowerUpTimestamp = old.finishVideoPowerUpTimestamp;
            StartMarket(model);
            // Records the evolution as a statistic so evolution quests can count it.
            _marketSystem.SetStatistic(QuestConstants.REACH_EVOLUTION, model.evolution);
            // Saves at once so the new market survives a crash before quit.
            _saveSystem.Save(false);
        }

        private void OnApplicationQuit()
        {
            _saveSystem.Save(false);
        }
    }
}
