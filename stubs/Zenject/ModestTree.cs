// Stand-in for ModestTree (the utility namespace shipped with Zenject): the game only imports the
// namespace, which needs a type to exist.
namespace ModestTree
{
    public static class LinqExtensions
    {
    }
}
