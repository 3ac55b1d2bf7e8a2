/*
 * Holds the game's static data, read once in the constructor by filling this object's public
 * dictionaries from a JSON text asset in Resources. Quests can be looked up through the
 * non-generic IGameStaticModel interface, and the local user id is kept in PlayerPrefs. The player
 * pairs its server data with the Character objects it owns, and each character is built from its
 * static template. Most other classes here are empty types that serve as generic arguments or
 * container bindings.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Zaltanix.Core.Game.Base.Model.Quests;
using zaltanix.core.model.character;

namespace zaltanix.corebase
{
    public interface IGameStaticModel
    {
        /// <summary>
        /// Gives null for a null or unknown template id.
        /// </summary>
        QuestStaticModel GetQuest(string templateId);
    }

    public interface IGameDynamicModel
    {
    }

    /// <summary>
    /// All static game data, filled from the data file in Resources (its keys are the field names);
    /// the local user id is kept in the player's settings.
    /// </summary>
    public class GameStaticModel<TInApp, TInGame, TResource, TCharacter, TLeveling, TItem, TBuilding, TInventory, TConfiguration, TGachaSpin, TBundle, TArena, TQuest, TQuestGroup> : IGameStaticModel
        where TQuest : QuestStaticModel
    {
        /// <summary>
        /// The path is relative to a Resources folder and has no file extension, which is the form
        /// Resources.Load takes.
        /// </summary>
        public const string DATA_PATH = "Data/static";
        private const string LOCAL_USER_ID = "LocalUserId";

        /// <summary>
        /// The JSON keys are matched against these field names, so renaming a field changes which
        /// key fills it.
        /// </summary>
        public Dictionary<string, TResource> resources = new Dictionary<string, TResource>();
        public Dictionary<string, TInApp> inapps = new Dictionary<string, TInApp>();
        public Dictionary<string, TQuest> quests = new Dictionary<string, TQuest>();
        public Dictionary<string, TQuestGroup> quest_groups = new Dictionary<string, TQuestGroup>();

        public GameStaticModel()
        {
            TextAsset data = Resources.Load<TextAsset>(DATA_PATH);
            // If the asset is missing, the dictionaries stay empty and nothing throws.
            if (data != null)
            {
                // PopulateObject fills this instance in place, so a dictionary whose key is absent
                // from the JSON keeps its empty initial value.
                JsonConvert.PopulateObject(data.text, this);
            }
        }

        public string LocalUserId
        {
            // The value is read from PlayerPrefs on every get and is an empty string until it is
            // first set, so it carries over from one run to the next.
            get { return PlayerPrefs.GetString(LOCAL_USER_ID, ""); }
            set { PlayerPrefs.SetString(LOCAL_USER_ID, value); }
        }

        public QuestStaticModel GetQuest(string templateId)
        {
            // The null check matters because Dictionary.TryGetValue throws on a null key; the
            // quest found is returned as its base QuestStaticModel.
            return templateId != null && quests.TryGetValue(templateId, out TQuest quest) ? quest : null;
        }
    }

    public class GameDynamicModel<TPlayer, TCharacter, TItem, TBuilding, TInventory, TProgress, TQuest, TQuestGroup, TStatistics, TInbox, TSale, TIncrementalSale, TFriend, TSuggestedFriends> : IGameDynamicModel
    {
    }

    public class Player
    {
        public Player(PlayerDynamicModel data)
        {
            Data = data;
        }

        public PlayerDynamicModel Data { get; }

        /// <summary>
        /// Starts empty; this class never fills it from Data.ownedCharactersId, so that is left to
        /// the caller.
        /// </summary>
        public List<Character> OwnedCharacters { get; } = new List<Character>();
    }

    public class PlayerDynamicModel
    {
        /// <summary>
        /// An empty array rather than null, so code can loop over it before any data arrives.
        /// </summary>
        public string[] ownedCharactersId = new string[0];
    }

    /// <summary>A store item; a video gem pack gives `amount` of its resource.</summary>
    public class InAppStaticModel
    {
        public string id;
        public string resource;
        public int amount;
        public string icon;

        public int GetResourceAmount()
        {
            return amount;
        }
    }

    /// <summary>The build's settings.</summary>
    public class GameSettings
    {
        public string APP_VERSION = "1.0.0";
        public string URL_GOOGLE_PLAY = "market://details?id=com.zaltanix.idlemarket";
        public bool ASK_FOR_REVIEW_ON_SHOP_BUILD = true;
    }

    public class Item
    {
    }

    public class Inventory
    {
    }

    public class ChestModel
    {
    }

    public class InGameStaticModel
    {
    }

    public class LevelingStaticModel
    {
    }

    public class ItemStaticModel
    {
    }

    public class InventoryStaticModel
    {
    }

    public class ConfigurationStaticModel
    {
    }

    public class GachaSpinStaticModel
    {
    }

    public class BundleModel
    {
    }

    public class ItemDynamicModel
    {
    }

    public class InventoryDynamicModel
    {
    }
}

namespace zaltanix.core.model.character
{
    public class CharacterStaticModel
    {
        public string id;
        /// <summary>
        /// The id of another character's template, which stays a plain string until EvolutionTarget
        /// is set.
        /// </summary>
        public string evolution_target;
    }

    public class CharacterDynamicModel
    {
    }

    /// <summary>A character and, once its warehouse resolved it, the character it evolves into.</summary>
    public class Character
    {
        public Character(CharacterStaticModel template)
        {
            Template = template;
        }

        public CharacterStaticModel Template { get; }

        /// <summary>
        /// It stays null until something links it, and the Character constructor does not set it.
        /// </summary>
        public Character EvolutionTarget { get; set; }
    }
}

namespace zaltanix.resources
{
    public class ResourceStaticModel
    {
    }
}

namespace zaltanix.buildings
{
    public class Building
    {
    }

    public class BuildingsController
    {
    }

    public class BuildingSystem
    {
    }

    public class BuildingStaticModel
    {
    }

    public class BuildingDynamicModel
    {
    }
}

namespace zaltanix.chests
{
    /// <summary>Bound with all its interfaces.</summary>
    public class ChestSystem
    {
    }

    /// <summary>
    /// Zenject builds each ChestModel through the container's binding for this factory, and Create
    /// takes no arguments.
    /// </summary>
    public class ChestFactory : Zenject.PlaceholderFactory<zaltanix.corebase.ChestModel>
    {
    }
}

namespace zaltanix.ranking
{
    public interface IRankingController
    {
    }

    public class RankingController<TModel> : IRankingController
    {
    }

    public class RankingModel
    {
    }
}

namespace zaltanix.coreserver.friends
{
    public class FriendModel
    {
    }

    public class SuggestedFriendsModel
    {
    }
}
