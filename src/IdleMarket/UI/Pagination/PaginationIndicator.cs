/*
 * Keeps one highlighted node among the PaginationIndicatorNode children and moves the highlight by
 * tweening the old node out and the new one in. Initialize must run first, because it fills the
 * node array and sets the index to -1, meaning no node is active. Indices outside the array are
 * ignored.
 */
using Zaltanix.Core.Game.Singletons;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace Zaltanix.IdleMarket.UI.Pagination
{
    public class PaginationIndicator : MonoBehaviour
    {

        public int CurrentActiveIndex { get; private set; }
        protected PaginationIndicatorNode[] _nodes;

        #region Events
        
        public void Initialize()
        {
            // Passing true also collects nodes on inactive child objects.
            _nodes = GetComponentsInChildren<PaginationIndicatorNode>(true);
            foreach (var node in _nodes)
                node.AsInactive(0);
            // -1 fails the range check in DeactivateCurrentNode, so the first ChangeActiveNode
            // call deactivates nothing.
            CurrentActiveIndex = -1;
        }

        public void ChangeActiveNode(int nodeIndex, float duration = 0.4f)
        {
            // If nodeIndex is out of range, the old node is still shrunk but CurrentActiveIndex
            // keeps its old value.
            DeactivateCurrentNode(duration);
            ActivateNode(nodeIndex, duration);
        }

        public void DeactivateCurrentNode(float duration = 0.4f)
        {
            if(CurrentActiveIndex >= 0 && CurrentActiveIndex < _nodes.Length)
            {
                _nodes[CurrentActiveIndex].AsInactive(duration);
            }
        }

        public void ActivateNode(int nodeIndex, float duration = 0.4f)
        {
            if(nodeIndex >= 0 && nodeIndex < _nodes.Length)
            {
                _nodes[nodeIndex].AsActive(duration);
                // The index changes only when the node was actually activated.
                CurrentActiveIndex = nodeIndex;
            }
        }
        #endregion
    }
}
