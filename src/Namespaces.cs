// Namespaces the game's files import that hold no type of their own.
namespace Zaltanix.Core.Game.Singletons
{
}

namespace Zaltanix.IdleMarket.Model
{
}
