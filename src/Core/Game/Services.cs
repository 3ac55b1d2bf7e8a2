using System.Collections.Generic;
using UnityEngine;

namespace Zaltanix.Core.Game.AssetsProviders
{
    public interface IAssetProvider
    {
        T ProvideResourceByName<T>(string name, bool logIfMissing = true) where T : UnityEngine.Object;
    }

    /// <summary>Loads art by name from Resources/Sprites.</summary>
    public class AssetProvider : IAssetProvider
    {
        public T ProvideResourceByName<T>(string name, bool logIfMissing = true) where T : UnityEngine.Object
        {
            T asset = Resources.Load<T>("Sprites/" + name);
            if (asset == null && logIfMissing)
            {
                Debug.LogWarning($"#Assets# No {typeof(T).Name} named {name}");
            }
            return asset;
        }
    }
}

namespace Zaltanix.Core.Game.Audio
{
    /// <summary>Plays the clip of that id from Resources/Sounds on its own audio source.</summary>
    public class AudioSystem
    {
        private readonly Dictionary<string, AudioClip> _clips = new Dictionary<string, AudioClip>();
        private AudioSource _source;

        public void Play(string soundId)
        {
            if (!_clips.TryGetValue(soundId, out AudioClip clip))
            {
                clip = Resources.Load<AudioClip>("Sounds/" + soundId);
                _clips[soundId] = clip;
            }
            if (clip == null)
            {
                Debug.LogWarning($"#Audio# No sound {soundId}");
                return;
            }
            if (_source == null)
            {
                var go = new GameObject("AudioSystem");
                UnityEngine.Object.DontDestroyOnLoad(go);
                _source = go.AddComponent<AudioSource>();
            }
            _source.PlayOneShot(clip);
        }
    }
}

namespace Zaltanix.Core.Game.Authentication
{
    public interface IAuthenticationSystem
    {
    }

    public class AndroidAuthenticationSystem : IAuthenticationSystem
    {
    }
}

namespace Zaltanix.Frameworks.Assertion.Systems
{
    public interface IAssertionSystem
    {
        bool IsNotEqual(object actual, object notExpected, string message);
    }

    /// <summary>Soft checks: a failed one is reported and answered false; nothing throws.</summary>
    public class AssertionSystem : IAssertionSystem
    {
        public bool IsNotEqual(object actual, object notExpected, string message)
        {
            if (Equals(actual, notExpected))
            {
                Debug.LogError("#Assert# " + message);
                return false;
            }
            return true;
        }
    }
}
