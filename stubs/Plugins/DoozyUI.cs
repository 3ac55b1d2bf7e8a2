// Stand-in for DoozyUI's notification manager: a notification is an object named after it, with
// its title and message, shown for its lifetime; queued ones wait for the one on screen.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DoozyUI
{
    public class UIManager
    {
        private static readonly Queue<(string name, float lifetime, string text)> _queue = new Queue<(string, float, string)>();
        private static GameObject _shown;
        private static float _left;

        static UIManager()
        {
            Engine.FrameUpdate += dt =>
            {
                if (_shown != null && (_left -= dt) <= 0)
                {
                    Object.Destroy(_shown);
                    _shown = null;
                }
                if (_shown == null && _queue.Count > 0) Show(_queue.Dequeue());
            };
            Engine.Resetting += () =>
            {
                _queue.Clear();
                _shown = null;
            };
        }

        public static void ShowNotification(string notificationName, float lifetime, bool addToNotificationQueue, string title, string message)
        {
            var notification = (notificationName, lifetime, (title + " " + message).Trim());
            if (addToNotificationQueue && _shown != null) _queue.Enqueue(notification);
            else Show(notification);
        }

        private static void Show((string name, float lifetime, string text) notification)
        {
            if (_shown != null) Object.Destroy(_shown);
            // Creates a bare object with a single Text holding title and message, where DoozyUI
            // instantiates the notification prefab of that name.
            _shown = new GameObject(notification.name);
            _shown.AddComponent<Text>().text = notification.text;
            _left = notification.lifetime;
        }
    }
}
