using Zaltanix.Kernel;
using Zaltanix.Messaging;
using zaltanix.coreserver;
using zaltanix.coreserver.calls;
using Zenject;

namespace zaltanix.corebase.services
{
    /// <summary>Asks for a new login and resync with the server (an empty local user id registers a new user).</summary>
    public class SyncErrorEvent : IMessageBusEvent
    {
    }

    /// <summary>
    /// On a SyncErrorEvent on the global bus, logs in again as the local user and keeps the
    /// user id and session the server gives.
    /// </summary>
    public class SyncService : IInitializable
    {
        [Inject] private IMessageBusGlobalSubscriber _messageBus;
        [Inject] private Zaltanix.Game.GameStaticModel _gameStaticModel;
        [Inject] private CoreServerSettings _serverSettings;
        [Inject] private CallFactory _callFactory;

        public void Initialize()
        {
            _messageBus.Subscribe<SyncErrorEvent>(OnSyncError);
        }

        private void OnSyncError(IMessageBusEvent e)
        {
            CallLogin call = _callFactory.Create<CallLogin>();
            call.userId = _gameStaticModel.LocalUserId;
            call.Call(a =>
            {
                _gameStaticModel.LocalUserId = call.userId;
                _serverSettings.session = call.session;
                Debug.Log($"#Server# Logged in as {call.userId}");
            }, a => Debug.LogError($"#Server# Login of {call.userId} failed with error {a.errorCode}"));
        }
    }
}
