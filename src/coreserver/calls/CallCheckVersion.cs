/*
 * Asks for /App/Version; a reply key named version fills the public version field.
 */
using Zenject;

namespace zaltanix.coreserver.calls
{
    /// <summary>Asks the server for the game's latest version.</summary>
    public class CallCheckVersion : CallBase
    {
        [Inject] private CoreServerSettings _serverSettings;

        public string version;

        protected override void BeforeSend()
        {
            command = "/App/Version";
            // The session is read at send time, so it picks up any login made after the call was
            // created.
            AddParameter("session", _serverSettings.session);
        }
    }
}
