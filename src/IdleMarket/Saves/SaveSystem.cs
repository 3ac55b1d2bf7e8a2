using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using Zenject;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Model;
using zaltanix.corebase.user;
using zaltanix.coreserver.controllers;

namespace Zaltanix.IdleMarket.Saves
{
    /// <summary>What a save holds: the market, the player's data, gems, tutorials and when it was written.</summary>
    public class SaveData
    {
        public MarketModel market;
        public MarketGameDynamicModel player;
        public int gems;
        public Dictionary<string, int> tutorials = new Dictionary<string, int>();
        public int time;
    }

    /// <summary>Writes the game to a file under the persistent data path, and reads it back.</summary>
    public class SaveSystem
    {
        [Inject] private MarketSystem _marketSystem;
        [Inject(Id = "localplayer")] private MarketGameDynamicModel _player;
        [Inject(Id = "localplayer")] private UserModel _user;
        [Inject] private ServerTimeController _serverTime;
        [Inject] private Zaltanix.IdleMarket.Tutorial.TutorialSystem _tutorials;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "market.json");

        /// <summary>The flag asks for the server copy too; there is only the local one here.</summary>
        public void Save(bool upload)
        {
            LocalSave();
        }

        public void LocalSave()
        {
            if (_marketSystem.GetModel() == null)
            {
                return;
            }
            var data = new SaveData
            {
                market = _marketSystem.GetModel(),
                player = _player,
                gems = _user.resources["gems"].Value,
                tutorials = _tutorials.Progress,
                time = _serverTime.GetServerTimestamp(),
            };
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(data, Formatting.Indented));
        }

        /// <summary>The saved game, or null when there is none.</summary>
        public SaveData Load()
        {
            return File.Exists(FilePath) ? JsonConvert.DeserializeObject<SaveData>(File.ReadAllText(FilePath)) : null;
        }
    }
}
