/*
 * Moves a camera over the ground plane in response to EasyTouch swipes, and keeps its X and Z
 * inside a rectangle set by two marker transforms. Initialize caches the camera and builds flat
 * movement axes, then attaches the swipe handlers. Swipe start and each swipe step move the camera
 * directly by the finger's screen delta, mapped onto those axes. Swipe end adds a short DOTween
 * glide in the last swipe direction, and the next swipe start kills that glide. The handlers are
 * detached in OnDestroy.
 */
using DG.Tweening;
using HedgehogTeam.EasyTouch;
using ModestTree;
using UnityEngine;

namespace Zaltanix.IdleMarket.Utils
{
    public class CameraInputHandler : MonoBehaviour
    {
        /// <summary>
        /// Scales both the per-frame drag distance and the length of the glide after release.
        /// </summary>
        [Range(0, 4)]
        public float MovementSpeed = 2;

        [Range(0, 0.1f)]
        public float ZoomSpeed = 0.01f;

        /// <summary>
        /// Only the X and Z of these two transforms are used, as the lower and upper clamp limits,
        /// so the bottom-left point is expected to have the smaller X and Z.
        /// </summary>
        public Transform BottomLeftPoint;
        public Transform TopRightPoint;
        /// <summary>
        /// Lets SubscribeToEvents and UnSubscribeToEvents avoid attaching or removing the handlers
        /// twice.
        /// </summary>
        public bool IsSubscribedToEvents { get; private set; }

        private Plane _ground;
        private Camera _camera;
        private Vector2 _oldGesturePosition;
        private Vector3 _up, _right, _forward;
        private float _zoomProgress;
        private int _zoomingFramesCount;

        /// <summary>
        /// These limits are read from the transforms on every clamp, so moving the markers at
        /// runtime moves the limits at once.
        /// </summary>
        private float MinX => BottomLeftPoint.position.x;
        private float MaxX => TopRightPoint.position.x;
        private float MinZ => BottomLeftPoint.position.z;
        private float MaxZ => TopRightPoint.position.z;

        /// <summary>
        /// The camera has to be cached before CalculateGroundPoint runs, and the axes have to exist
        /// before the first drag.
        /// </summary>
        public void Initialize()
        {
            _camera = GetComponent<Camera>();
            CalculateAxes();
            SubscribeToEvents();
        }

        /// <summary>
        /// Builds a horizontal movement frame that ignores camera pitch; the ground plane is y = 0.
        /// </summary>
        public void CalculateAxes()
        {
            _ground = new Plane(Vector3.up, Vector3.zero);
            _right = transform.right;
            _up = Vector3.up;
            // The forward axis is the camera's right axis turned flat on the ground; a right axis
            // of (1,0,0) with up (0,1,0) gives a forward axis of (0,0,1).
            _forward = Vector3.Cross(_right, _up);
        }

        public void SubscribeToEvents()
        {
            // Detaching first means a repeated call never attaches a second set of handlers, which
            // would move the camera twice per swipe.
            if (IsSubscribedToEvents)
            {
                UnSubscribeToEvents();
            }

            EasyTouch.On_SwipeStart += OnSwipeStart;
            EasyTouch.On_Swipe += OnSwipe;
            EasyTouch.On_SwipeEnd += OnSwipeEnd;
            IsSubscribedToEvents = true;
        }

        public void UnSubscribeToEvents()
        {
            if (IsSubscribedToEvents)
            {
                EasyTouch.On_SwipeStart -= OnSwipeStart;
                EasyTouch.On_Swipe -= OnSwipe;
                EasyTouch.On_SwipeEnd -= OnSwipeEnd;
                IsSubscribedToEvents = false;
            }
        }

        /// <summary>
        /// Casts a ray through the centre of the viewport and returns where it meets the y = 0
        /// plane.
        /// </summary>
        public Vector3 CalculateGroundPoint()
        {
            var midScreenPosition = new Vector2(0.5f, 0.5f);

            var midScreenRay = _camera.ViewportPointToRay(midScreenPosition);
            var distanceToGround = 0f;
            if (_ground.Raycast(midScreenRay, out distanceToGround))
            {
                return midScreenRay.GetPoint(distanceToGround);
            }
            else
            {
                // Plane.Raycast returns false when the ray is parallel to the plane or points away
                // from it, and this method then falls back to the origin.
                return Vector3.zero;
            }
        }

        /// <summary>
        /// Applies the movement from the gesture's start position to its current position, stores
        /// the position for OnSwipe, then stops any running glide.
        /// </summary>
        private void OnSwipeStart(Gesture gesture)
        {
            var gesturePosition = gesture.position;
            var gestureDelta = gesturePosition - gesture.startPosition;
            var delta = new Vector3(gestureDelta.x, 0, gestureDelta.y);


            // The minus sign moves the camera opposite to the finger, so the ground appears to
            // follow the finger.
            Drag(-delta * MovementSpeed * Time.deltaTime);


            _oldGesturePosition = gesturePosition;

            // A zero delta moves nothing, so this call only kills the tween and re-clamps the
            // current position.
            StartDrag(Vector3.zero);
        }

        /// <summary>
        /// Moves by the screen delta since the previous event; a 40 px swipe to the right with
        /// speed 2 and a 0.016 s frame moves the camera 1.28 units along -right.
        /// </summary>
        private void OnSwipe(Gesture gesture)
        {
            var gesturePosition = gesture.position;
            var gestureDelta = gesturePosition - _oldGesturePosition;
            var delta = TransformToXZPlane(gestureDelta);

            Drag(-delta * MovementSpeed * Time.deltaTime);

            _oldGesturePosition = gesturePosition;
        }

        private void OnSwipeEnd(Gesture gesture)
        {
            var gesturePosition = gesture.position;
            // Only the direction is kept, so the glide length depends on MovementSpeed and not on
            // how fast the finger moved; zero movement normalizes to a zero vector and gives no
            // glide.
            var gestureDelta = (gesturePosition - _oldGesturePosition).normalized;
            var delta = TransformToXZPlane(gestureDelta);

            EndDrag(-delta * MovementSpeed);

            _oldGesturePosition = gesturePosition;
        }

        private void StartDrag(Vector3 delta)
        {
            // Stops the glide tween from EndDrag so it does not fight the finger's new drag.
            transform.DOKill();

            Drag(delta);
        }
        
        /// <summary>
        /// Maps the delta onto the flat axes, adds it to the current position and clamps the
        /// result, so the camera never leaves the marker rectangle.
        /// </summary>
        private void Drag(Vector3 delta)
        {
            var deltaInLocalSpace = TransformToLocalCoordinateSystem(delta);

            var request = transform.position + deltaInLocalSpace;

            request = ClampInsideLimits(request);

            transform.position = request;
        }

        private void EndDrag(Vector3 direction)
        {
            // The glide target is clamped before tweening; with speed 2 it lies two units away,
            // reached over 0.5 seconds.
            var finalPosition = transform.position + TransformToLocalCoordinateSystem(direction);
            finalPosition = ClampInsideLimits(finalPosition);

            transform
                .DOMove(finalPosition, 0.5f)
                .OnComplete(() => { });
        }

        private Vector3 TransformToLocalCoordinateSystem(Vector3 a)
        {
            // The x component goes along right, y along world up and z along the flat forward
            // axis.
            return a.x * _right + a.y * _up + a.z * _forward;
        }

        private Vector3 TransformToXZPlane(Vector2 a)
        {
            return new Vector3(a.x, 0, a.y);
        }

        private Vector3 ClampInsideLimits(Vector3 position)
        {
            // Height is left unchanged; only X and Z are limited.
            return new Vector3(Mathf.Clamp(position.x, MinX, MaxX), position.y, Mathf.Clamp(position.z, MinZ, MaxZ));
        }

        private void Start()
        {
            Initialize();
        }

        private void OnDestroy()
        {
            // EasyTouch events are static, so handlers left attached would keep firing on this
            // object after it is destroyed.
            UnSubscribeToEvents();
        }

        private void OnDrawGizmos()
        {
            // Gizmos are also drawn in the editor when Start has not run, so the camera and axes
            // are fetched again here.
            _camera = GetComponent<Camera>();
            CalculateAxes();
            Gizmos.color = Color.red;
            Gizmos.DrawLine(transform.position, transform.position + _right);
            Gizmos.color = Color.yellow;
            Gizmos.DrawLine(transform.position, transform.position + _up);
            Gizmos.color = Color.blue;
            Gizmos.DrawLine(transform.position, transform.position + _forward);

            Gizmos.color = Color.cyan;
            // Outlines the clamp rectangle at ground height.
            Gizmos.DrawLine(new Vector3(MinX, 0, MinZ), new Vector3(MinX, 0, MaxZ));
            Gizmos.DrawLine(new Vector3(MinX, 0, MaxZ), new Vector3(MaxX, 0, MaxZ));
            Gizmos.DrawLine(new Vector3(MaxX, 0, MaxZ), new Vector3(MaxX, 0, MinZ));
            Gizmos.DrawLine(new Vector3(MaxX, 0, MinZ), new Vector3(MinX, 0, MinZ));

            Gizmos.color = Color.green;

            // Marks the ground point under the screen centre.
            Gizmos.DrawWireCube(CalculateGroundPoint(), Vector3.one * 0.5f);
        }

        private enum Status
        {
            Idle,
            Moving,
            ApplyingInertia,
        }
    }
}
