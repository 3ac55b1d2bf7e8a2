/*
 * Shows or hides a world-space alert by setting the animator's IsVisible flag.
 */
using DG.Tweening;
using UnityEngine;

namespace Zaltanix.IdleMarket.Utils
{
    public class WorldNotificationAlert : MonoBehaviour
    {
        [SerializeField] private Animator _animator;

        public void Initialize()
        {
            // Jumping to the end of the Hide state on layer 0 starts the alert hidden without
            // playing the hide animation.
            _animator.Play("Hide", 0, 1f);
            Hide();
        }
        
        public void Show()
        {
            _animator.SetBool("IsVisible", true);
        }

        public void Hide()
        {
            _animator.SetBool("IsVisible", false);
        }
    }
}
