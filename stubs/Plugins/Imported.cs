// Stand-ins for plug-in namespaces the game only imports (PlayFab, UniRx, the FutuReport log
// client): a namespace exists only with a type in it, so each holds one empty type.
namespace PlayFab
{
    public static class PlayFabSettings
    {
    }
}

namespace PlayFab.ClientModels
{
    public class LoginResult
    {
    }
}

namespace UniRx
{
    public struct Unit
    {
    }
}

namespace FuturiPlugins.ThirdParty.Plugins.FutuReport.Logs.runtime.logs.client
{
    public class LogClient
    {
    }
}
