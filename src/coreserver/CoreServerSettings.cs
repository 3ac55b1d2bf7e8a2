namespace zaltanix.coreserver
{
    /// <summary>
    /// The connection to the game server. The session starts as "local" (the server stand-in
    /// takes any session); each login through SyncService replaces it.
    /// </summary>
    public class CoreServerSettings
    {
        public string session = "local";
    }
}
