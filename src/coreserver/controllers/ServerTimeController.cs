using Zaltanix.Messaging;
using zaltanix.coreserver.engine;
using Zenject;

namespace zaltanix.coreserver.controllers
{
    /// <summary>
    /// The server's clock in unix seconds, and a SecondElapsedEvent on the scene's bus for every
    /// second of game time.
    /// </summary>
    public class ServerTimeController : ITickable
    {
        public class SecondElapsedEvent : IMessageBusEvent
        {
        }

        [Inject] private IWebCallEngine _webCallEngine;
        [Inject] private IMessageBus _messageBus;

        private float _secondProgress;

        public int Time
        {
            get { return GetServerTimestamp(); }
        }

        public int GetServerTimestamp()
        {
            return _webCallEngine.GetServerTime();
        }

        public void Tick()
        {
            _secondProgress += UnityEngine.Time.deltaTime;
            while (_secondProgress >= 1f)
            {
                _secondProgress -= 1f;
                _messageBus.Notify(new SecondElapsedEvent());
            }
        }
    }
}
