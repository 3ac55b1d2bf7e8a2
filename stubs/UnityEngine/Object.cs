// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
// Behaviour, MonoBehaviour, Transform, RectTransform): a plain hierarchy of named objects whose
// script messages are sent by Engine's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        private string _name;

        public virtual string name { get => _name; set => _name = value; }

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, false);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Clone(original, parent, false);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            (T)Engine.Clone(original, parent, worldPositionStays);

        /// <summary>Deferred to the end of the frame, as in Unity.</summary>
        public static void Destroy(Object obj) => Engine.Destroy(obj);

        public static void DontDestroyOnLoad(Object target) => Engine.DontDestroyOnLoad(target);

        /// <summary>The first live, active object of type T, or null.</summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in Engine.LiveObjects(false))
            {
                foreach (Component c in go.components)
                {
                    if (c is T t && (c is not Behaviour b || b.enabled))
                    {
                        return t;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Gives only the name, whereas Unity's Object.ToString adds the type in parentheses after
        /// it.
        /// </summary>
        public override string ToString() => name;

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.LiveObjects(false).SelectMany(go => go.components).OfType<T>().ToArray();

        internal Object ShallowCopy() => (Object)MemberwiseClone();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);

        /// <summary>Calls the parameterless method of that name on every script of this object.</summary>
        public void SendMessage(string methodName, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (MonoBehaviour mb in gameObject.GetComponents<MonoBehaviour>())
            {
                received |= Engine.Send(mb, methodName);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Engine.Log(LogType.Error, $"SendMessage {methodName} has no receiver!");
            }
        }

        /// <summary>What the renderer's stand-in prints beside the object's name (Engine.Look).</summary>
        internal virtual string Describe() => null;

        /// <summary>Takes the text the player types into this label (Engine.TypeText).</summary>
        internal virtual bool TakeText(string text) => false;
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver,
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour mb && gameObject.activeInHierarchy && gameObject.IsLive && mb.awoken)
                {
                    Engine.Send(mb, value ? "OnEnable" : "OnDisable");
                }
            }
        }

        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;

        internal void SetEnabledSilently(bool value) => _enabled = value;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        /// <summary>Runs the iterator up to its first yield now, then once a frame as it asks.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.stopped = true;
        }

    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool _activeSelf = true;
        internal bool isAsset;
        internal bool destroyed;
        internal string sceneName;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            sceneName = Engine.SceneForNewObjects;
            Engine.AddRoot(this);
        }

        /// <summary>A prefab held by Resources: not in any scene, and sent no messages.</summary>
        internal GameObject(string name, bool asset) : this(name)
        {
            isAsset = asset;
            Engine.RemoveRoot(this);
        }

        public Transform transform { get; private set; }

        public GameObject gameObject => this;

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy => _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public Scene scene => new Scene(Root.sceneName);

        internal GameObject Root => transform.parent == null ? this : transform.parent.gameObject.Root;

        /// <summary>In a loaded scene (not a prefab asset, not destroyed).</summary>
        internal bool IsLive => !destroyed && !Root.isAsset && !Root.destroyed;

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool wasActive = activeInHierarchy;
            _activeSelf = value;
            if (IsLive && wasActive != activeInHierarchy)
            {
                Engine.ActivationChanged(this, activeInHierarchy);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Adds what the type's [RequireComponent] asks for first, as Unity does.</summary>
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(required.type) == null) AddComponent(required.type);
            }
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            if (component is RectTransform rect && transform is not RectTransform)
            {
                // A UI object's RectTransform takes the place of its plain Transform.
                rect.TakePlaceOf(transform);
                components[components.IndexOf(transform)] = rect;
                transform = rect;
                return rect;
            }
            components.Add(component);
            if (component is MonoBehaviour mb && IsLive)
            {
                Engine.Created(mb);
            }
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t) return t;
            }
            return default;
        }

        public Component GetComponent(Type type) => components.Find(type.IsInstanceOfType);

        public T[] GetComponents<T>()
        {
            var result = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t) result.Add(t);
            }
            return result.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        /// <summary>This object and its descendants in hierarchy order; inactive ones only when asked.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            Collect(this, includeInactive, result);
            return result.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.components)
            {
                if (c is T t) result.Add(t);
            }
            foreach (Transform child in go.transform.children)
            {
                Collect(child.gameObject, includeInactive, result);
            }
        }

        /// <summary>The first active object in the loaded scenes with that name, or null.</summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.LiveObjects(false))
            {
                if (go.name == name) return go;
            }
            return null;
        }
    }

    /// <summary>
    /// Position is kept relative to the parent (a translation-only hierarchy); rotation and scale
    /// are the object's own.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        internal Transform _parent;

        public Vector3 localPosition { get; set; }

        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get => _parent;
            set => SetParent(value);
        }

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.position + localPosition;
            set => localPosition = _parent == null ? value : value - _parent.position;
        }

        public Quaternion rotation
        {
            get => localRotation;
            set => localRotation = value;
        }

        public Vector3 localEulerAngles
        {
            get => localRotation.eulerAngles;
            set => localRotation = Quaternion.Euler(value);
        }

        public Vector3 right => rotation * Vector3.right;

        public Vector3 up => rotation * Vector3.up;

        public Vector3 forward => rotation * Vector3.forward;

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        /// <summary>A direct child of that name, or null.</summary>
        public Transform Find(string name)
        {
            // A name containing '/' is compared whole against each child's name here, while
            // Unity's Transform.Find reads it as a path down through descendants.
            foreach (Transform child in children)
            {
                if (child.name == name) return child;
            }
            return null;
        }

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == _parent) return;
            Vector3 world = position;
            bool wasActive = gameObject.activeInHierarchy;
            bool wasLive = gameObject.IsLive;
            if (_parent == null)
            {
                Engine.RemoveRoot(gameObject);
            }
            else
            {
                _parent.children.Remove(this);
            }
            _parent = parent;
            if (parent == null)
            {
                gameObject.sceneName = Engine.SceneForNewObjects;
                Engine.AddRoot(gameObject);
            }
            else
            {
                parent.children.Add(this);
            }
            if (worldPositionStays)
            {
                position = world;
            }
            Engine.HierarchyChanged(gameObject, wasLive, wasActive);
        }

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        internal void TakePlaceOf(Transform old)
        {
            Transform parent = old.parent;
            localPosition = old.localPosition;
            localRotation = old.localRotation;
            localScale = old.localScale;
            children.AddRange(old.children);
            if (parent != null)
            {
                parent.children[parent.children.IndexOf(old)] = this;
                _parent = parent;
            }
            foreach (Transform child in children)
            {
                child._parent = this;
            }
        }
    }
}
