/*
 * On Awake, sets the application-wide target frame rate to the serialized value, which is 60
 * unless changed in the Inspector.
 */
using UnityEngine;

namespace Zaltanix.Game.Scripts.Utils
{
    public class SetupTargetFrameRate : MonoBehaviour
    {
        [SerializeField]
        private int _frameRate = 60;

        protected void Awake()
        {
            Application.targetFrameRate = _frameRate;
        }
    }
}
