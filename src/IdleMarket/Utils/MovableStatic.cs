/*
 * Switches a group between its own children and a statically batched copy of them. MakeStatic
 * clones every child under a child object named "[Static Copy]", combines the clones for static
 * batching and deactivates the originals, recording their active flags by name. MakeMovable
 * destroys the copy and restores those flags.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zaltanix.IdleMarket.Utils
{
    public class MovableStatic : MonoBehaviour
    {
        public enum EState
        {
            Movable,
            Static,
        }

        public EState State { get; private set; }
        private GameObject _staticCopy;

        /// <summary>
        /// Keyed by child name, so children sharing a name keep only the last recorded flag.
        /// </summary>
        private readonly Dictionary<string, bool> _cachedState = new Dictionary<string, bool>();

        public void MakeStatic()
        {
            Transform staticCopy = transform.Find("[Static Copy]");
            if (State == EState.Static && staticCopy != null)
            {
                return;
            }
            // An existing copy found under this transform is adopted without cloning or hiding the
            // children again.
            if (staticCopy != null)
            {
                _staticCopy = staticCopy.gameObject;
                State = EState.Static;
                return;
            }

            _staticCopy = new GameObject("[Static Copy]");
            _cachedState.Clear();
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform child = transform.GetChild(i);
                Instantiate(child, _staticCopy.transform, true)
                    .name = $"{child.name}[Static]";
                _cachedState[child.name] =  child.gameObject.activeSelf;
                child.gameObject.SetActive(false);
            }

            _staticCopy.transform.SetParent(transform);
            StaticBatchingUtility.Combine(_staticCopy);

            State = EState.Static;
        }

        public void MakeMovable()
        {
            if (State == EState.Movable)
            {
                return;
            }

            Destroy(_staticCopy);
            _staticCopy = null;
            // Only children whose names were cached get their flag back; any others are left as
            // they are.
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform child = transform.GetChild(i);
                if (_cachedState.TryGetValue(child.name, out bool wasActive))
                {
                    child.gameObject.SetActive(wasActive);
                }
            }

            State = EState.Movable;
        }
    }
}
