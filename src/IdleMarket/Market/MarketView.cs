/*
 * Holds the scene references for the market and replaces the market and parking art when the
 * evolution, the number of shops built or the parking level changes. Init must run before
 * RefreshVisuals, which reads the model. The remaining methods hand out anchors, the exit and
 * waiting positions to whatever moves people and cars around the scene. They also toggle the
 * manager's office and alert objects.
 */
using System;
using System.Collections;
using UnityEngine;
using Zenject;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.Utils;

namespace Zaltanix.IdleMarket.Market
{
    /// <summary>
    /// The market in the scene: the market and parking art for the evolution and the shops built
    /// (through ResourcesUtils), the zone anchors, the exit, the waiting spots, the VIP paths, the
    /// manager in the office and its notification.
    /// </summary>
    public class MarketView : MonoBehaviour
    {
        public MovableStatic CheckoutsContainer;

        /// <summary>
        /// The children under these two roots are destroyed and rebuilt as a whole by Swap.
        /// </summary>
        [SerializeField] private Transform _marketRoot;
        [SerializeField] private Transform _parkingRoot;
        [SerializeField] private Transform _anchors;
        [SerializeField] private Transform _exit;
        [SerializeField] private Transform _waitingArea;
        [SerializeField] private Transform _checkoutWaitingArea;
        [SerializeField] private Transform _vipGemsPath;
        [SerializeField] private Transform _vipMoneyPath;
        [SerializeField] private GameObject _managerInOffice;
        [SerializeField] private WorldNotificationAlert _managerNotification;

        [Inject] private MarketGameStaticModel _data;

        private MarketModel _model;
        /// <summary>
        /// The last path loaded for each root. These start null, so the first refresh with a real
        /// path loads art.
        /// </summary>
        private string _marketPath;
        private string _parkingPath;

        public void Init(MarketModel model)
        {
            _model = model;
            _managerNotification.Initialize();
        }

        /// <summary>Puts in the art for the market as it is now; true when it changed.</summary>
        public bool RefreshVisuals()
        {
            // GetMarketEvolutionFor indexes a list, so the evolution must lie within the data's
            // evolutions.
            string prefix = _data.GetMarketEvolutionFor(_model.evolution).prefabPrefix;
            bool changed = Swap(_marketRoot, ref _marketPath, ResourcesUtils.FindMarketPrefabPath(prefix, _model.shopsBuilded));
            int parkingLevel = _model.parkingModel?.level ?? 0;
            // The parking Swap sits left of the || so it runs even when the market art already
            // changed; both roots are refreshed on every call.
            return Swap(_parkingRoot, ref _parkingPath, ResourcesUtils.FindParkingPrefabPath(prefix, parkingLevel)) || changed;
        }

        private static bool Swap(Transform root, ref string current, string path)
        {
            // The same path means the art is already there, so nothing is destroyed or reloaded.
            if (path == current)
            {
                return false;
            }
            // The path is recorded before loading. If the prefab is missing, the root stays empty
            // and the call still reports a change; it is not retried until the path differs.
            current = path;
            foreach (Transform child in root)
            {
                // Unity's Destroy takes effect at the end of the frame, so the old children exist
                // alongside the new instance until then.
                Destroy(child.gameObject);
            }
            GameObject prefab = ResourcesUtils.LoadPrefab(path);
            if (prefab != null)
            {
                Instantiate(prefab, root);
            }
            return true;
        }

        /// <summary>
        /// Must run as a coroutine: it waits one frame, then calls back.
        /// </summary>
        public IEnumerator RefreshDecorations(Action onCompleted)
        {
            yield return null;
            onCompleted?.Invoke();
        }

        public void ShowManagerInOffice()
        {
            _managerInOffice.SetActive(true);
        }

        public void HideManagerInOffice()
        {
            _managerInOffice.SetActive(false);
        }

        public void ShowManagerNotification()
        {
            _managerNotification.Show();
        }

        public void HideManagerNotification()
        {
            _managerNotification.Hide();
        }

        /// <summary>The anchor named after the zone, or null.</summary>
        public Transform GetTransformFor(string zoneId)
        {
            // Transform.Find matches a child's name, so each anchor must be named after its zone
            // id.
            return _anchors.Find(zoneId);
        }

        public Transform GetExitTransform()
        {
            return _exit;
        }

        public Vector3 GetWaitingAreaCenter()
        {
            return _waitingArea.position;
        }

        public Vector3 GetRandomWaitingPosition()
        {
            return RandomPoint(_waitingArea);
        }

        public Vector3 GetRandomCheckoutWaitingPosition()
        {
            return RandomPoint(_checkoutWaitingArea);
        }

        public Transform[] GetVIPGemsPathPoints()
        {
            return _vipGemsPath.GetAllChildPoints();
        }

        public Transform[] GetVIPMoneyPathPoints()
        {
            return _vipMoneyPath.GetAllChildPoints();
        }

        private static Vector3 RandomPoint(Transform area)
        {
            Transform[] points = area.GetAllChildPoints();
            // Random.Range with ints excludes the upper bound, so any child can be picked. With no
            // children, the area's own position is used.
            return points.Length == 0 ? area.position : points[UnityEngine.Random.Range(0, points.Length)].position;
        }
    }
}
