/*
 * Reacts to a game event string: only "Notification" shows a DoozyUI notification with fixed text
 * and a 5-second lifetime, and other events are ignored.
 */
using UnityEngine;
using DoozyUI;
using zaltanix.video;

namespace zaltanix.game.ui
{
    public class UINotificationController : MonoBehaviour
    {
        public void OnGameEvent(string gameEvent)
        {
            if(gameEvent == "Notification")
            {
                UIManager.ShowNotification("Notification",5f,true,"","Quick notification \n 5 seconds lifetime");
               
            }
        }
    }
}
