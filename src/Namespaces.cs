// Namespaces the game's files import that hold no type of their own.
namespace Zaltanix.App.Tutorial
{
}

namespace Zaltanix.Authentication.Installers
{
}

namespace Zaltanix.Core.Game.Base.Campaigns
{
}

namespace Zaltanix.Core.Game.Base.Model.MarketUpgrades
{
}

namespace Zaltanix.Core.Game.Managers
{
}

namespace Zaltanix.Core.Game.Singletons
{
}

namespace Zaltanix.Core.Game.Systems.Localization
{
}

namespace Zaltanix.Core.Scripts.Core.Game.Base.Model.Quests
{
}

namespace Zaltanix.Core.UI.Services
{
}

namespace Zaltanix.IdleMarket.Game.Services
{
}

namespace Zaltanix.IdleMarket.Gameplay
{
}

namespace Zaltanix.IdleMarket.Games.Metro
{
}

namespace Zaltanix.IdleMarket.MarketArea.Upgrades.Model
{
}

namespace Zaltanix.IdleMarket.Model.Buildings
{
}

namespace Zaltanix.IdleMarket.Model.Utils
{
}

namespace Zaltanix.IdleMarket.Statistics
{
}

namespace Zaltanix.IdleMarket.UI.Shop
{
}

namespace Zaltanix.IdleMarket.UI.Utilities
{
}

namespace Zaltanix.IdleMarket.Videos.Model
{
}

namespace Zaltanix.IdleMarket.VipPass
{
}

namespace zaltanix.core.languageSystem
{
}

namespace zaltanix.corebase.consumable
{
}

namespace zaltanix.corebase.controllers
{
}

namespace zaltanix.corebase.devcommand
{
}

namespace zaltanix.corebase.event_system.listeners
{
}

namespace zaltanix.coreserver.data
{
}

namespace zaltanix.coreserver.results
{
}

namespace zaltanix.storemanager.scriptable
{
}

namespace zaltanix.storemanager.server.store
{
}

namespace zaltanix.storemanager.storeservice
{
}

namespace zaltanix.twilightIdle.installer
{
}
