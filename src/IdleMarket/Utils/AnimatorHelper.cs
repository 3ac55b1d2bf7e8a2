/*
 * Lets animations start or stop one of the serialized particle systems by index, deactivate this
 * GameObject, or play a named sound through the injected audio system.
 */
using UnityEngine;
using Zaltanix.Core.Game.Audio;
using Zenject;

namespace Zaltanix.IdleMarket.Utils
{
    public class AnimatorHelper : MonoBehaviour
    {
        [SerializeField]
        private ParticleSystem[] _particles;

        [Inject]
        private AudioSystem _audioSystem;

        public void PlayParticle(int index)
        {
            // An index below zero or at or past the array length is ignored instead of throwing;
            // with three particles, index 3 does nothing.
            if(index < 0 || index > _particles.Length - 1)
                return;
        
            _particles[index].Play();
        }

        public void StopParticle(int index)
        {
            if(index < 0 || index > _particles.Length - 1)
                return;
        
            _particles[index].Stop();
        }

        public void HideGameObject()
        {
            gameObject.SetActive(false);
        }

        public void PlaySound(string soundName)
        {
            _audioSystem.Play(soundName);
        }
    }    
}
