// Stand-in for Unity's engine core: GameObject, Component, Behaviour and MonoBehaviour (coroutines,
// Invoke). The messages and the frame are EngineHost's.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal Transform _transform;
        internal bool _activeSelf = true;
        internal bool _dontDestroy;

        /// <summary>A new active object; typeof(RectTransform) among the types gives it a RectTransform.</summary>
        public GameObject(string name = "New Game Object", params Type[] components)
        {
            this.name = name;
            _transform = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
            EngineHost.RegisterObject(this);
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        public Transform transform => _transform;
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = _transform; t != null; t = t._parent)
                {
                    if (!t._gameObject._activeSelf)
                    {
                        return false;
                    }
                }
                return !_destroyed;
            }
        }

        /// <summary>Objects that become active or inactive in the hierarchy (children too) get OnEnable
        /// or OnDisable; Awake comes first on a first activation.</summary>
        public void SetActive(bool value)
        {
            if (_activeSelf != value)
            {
                _activeSelf = value;
                EngineHost.RefreshActivation(this);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Non-public constructors too; on an active object Awake and OnEnable come at once
        /// (outside a scene build).</summary>
        public Component AddComponent(Type type)
        {
            Component c = AddComponentInternal(type);
            EngineHost.ActivateComponent(c);
            return c;
        }

        internal Component AddComponentInternal(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(_transform is RectTransform))
                {
                    MakeRectTransform();
                }
                return _transform;
            }
            var c = (Component)Activator.CreateInstance(type, nonPublic: true);
            c._gameObject = this;
            _components.Add(c);
            EngineHost.RegisterComponent(c);
            return c;
        }

        private void MakeRectTransform()
        {
            Transform old = _transform;
            var rt = new RectTransform { _gameObject = this };
            rt.CopyEngineState(old);
            rt._children.AddRange(old._children);
            rt._children.ForEach(child => child._parent = rt);
            if ((rt._parent = old._parent) != null)
            {
                rt._parent._children[rt._parent._children.IndexOf(old)] = rt;
            }
            _components[_components.IndexOf(old)] = _transform = rt;
            old._destroyed = true;
        }

        /// <summary>Base types and interfaces match.</summary>
        public T GetComponent<T>()
        {
            foreach (Component c in _components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default;
        }

        public Component GetComponent(Type type) => _components.Find(type.IsInstanceOfType);

        public T GetComponentInParent<T>()
        {
            for (Transform t = _transform; t != null; t = t._parent)
            {
                if (t._gameObject.GetComponent<T>() is T found)
                {
                    return found;
                }
            }
            return default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            if (includeInactive || activeInHierarchy)
            {
                foreach (Component c in _components)
                {
                    if (c is T t)
                    {
                        list.Add(t);
                    }
                }
                foreach (Transform child in _transform._children)
                {
                    list.AddRange(child._gameObject.GetComponentsInChildren<T>(includeInactive));
                }
            }
            return list.ToArray();
        }

        /// <summary>Calls the method (any access level) on every script of this object.</summary>
        public void SendMessage(string methodName, object value = null,
            SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!EngineHost.SendMessage(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        /// <summary>Active objects with the tag.</summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (GameObject go in EngineHost.AllGameObjects)
            {
                if (go.tag == tag && go.activeInHierarchy)
                {
                    list.Add(go);
                }
            }
            return list.ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject _gameObject;
        internal bool _awoken;
        internal bool _live;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject._transform;

        public override string name
        {
            get => _gameObject.name;
            set => _gameObject.name = value;
        }

        public string tag => _gameObject.tag;

        public bool CompareTag(string tag) => _gameObject.tag == tag;
        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            _gameObject.GetComponentsInChildren<T>(includeInactive);

        /// <summary>An engine component (not a script) hears that its object became active or inactive.</summary>
        internal virtual void OnEngineActivated(bool active)
        {
        }

        /// <summary>On a copy made by Instantiate, after the fields were copied: takes the engine's own
        /// state from the original and unshares what must not be shared.</summary>
        internal virtual void CopyEngineState(Component source)
        {
        }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;

        /// <summary>Switching sends OnEnable/OnDisable while the object is active.</summary>
        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled != value)
                {
                    _enabled = value;
                    EngineHost.EnabledChanged(this);
                }
            }
        }

        internal override void CopyEngineState(Component source) => _enabled = ((Behaviour)source)._enabled;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _started;
        internal EngineHost.MessageSet _messages;
        internal readonly List<Coroutine> _coroutines = new List<Coroutine>();

        /// <summary>The first step runs at once; a coroutine stops when its object is deactivated or destroyed.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine, null);

        /// <summary>The method of that name (any access level), stoppable with StopCoroutine(name).</summary>
        public Coroutine StartCoroutine(string methodName) =>
            EngineHost.StartCoroutine(this, EngineHost.CallByName(this, methodName) as IEnumerator, methodName);

        public void StopCoroutine(string methodName) => _coroutines.FindAll(co => co._name == methodName)
            .ForEach(EngineHost.FinishCoroutine);

        public void StopAllCoroutines() => Array.ForEach(_coroutines.ToArray(), EngineHost.FinishCoroutine);

        /// <summary>Calls the method (any access level) after the delay in game time, even while inactive.</summary>
        public void Invoke(string methodName, float time) => EngineHost.AddInvoke(this, methodName, time, -1f);

        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            EngineHost.AddInvoke(this, methodName, time, repeatRate);

        public void CancelInvoke() => EngineHost.CancelInvokes(this, null);
        public void CancelInvoke(string methodName) => EngineHost.CancelInvokes(this, methodName);
        public bool IsInvoking(string methodName) => EngineHost.IsInvoking(this, methodName);
    }
}
