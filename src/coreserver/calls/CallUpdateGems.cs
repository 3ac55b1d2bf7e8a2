/*
 * Sends /User/UpdateGems with the session and the gem count.
 */
using Zenject;

namespace zaltanix.coreserver.calls
{
    /// <summary>Sends the player's new gem total to the server.</summary>
    public class CallUpdateGems : CallBase
    {
        [Inject] public CoreServerSettings serverSettings;

        public int gems;

        [Inject]
        public void OnInject()
        {
            // The session is read once, when the container injects the call, not when the call is
            // sent.
            AddParameter("session", serverSettings.session);
            command = "/User/UpdateGems";
        }

        protected override void BeforeSend()
        {
            // Added here because callers set gems after creation.
            AddParameter("gems", gems);
        }
    }
}
