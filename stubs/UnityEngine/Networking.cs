// Stand-in for UnityEngine.Networking: the game only imports the namespace, which needs a type to exist.
namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
    }
}
