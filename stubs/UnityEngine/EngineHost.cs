// Stand-in for Unity's engine core: the host that runs frames in place of Unity's player loop:
// activation messages, Start/Update/LateUpdate, coroutines, Invoke timers, 2D trigger contacts,
// end-of-frame destroys, scene loads and pointer events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Runs frames by hand in place of Unity's player loop. Static lists of objects, scripts,
    /// colliders, cameras, coroutines and timers fill as objects are made, and RunFrame walks them
    /// in a fixed order each frame. Lifecycle messages are looked up once per script type by
    /// reflection and cached. Exceptions from game code are kept in Exceptions, printed to standard
    /// error and then skipped. Between BeginScene and the outermost EndScene, Awake and OnEnable
    /// are held back.
    /// </summary>
    public static class EngineHost
    {
        private const double Epsilon = 1e-5;

        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> _frame = new List<MonoBehaviour>();
        internal static readonly List<Collider2D> _colliders = new List<Collider2D>();
        internal static readonly List<Camera> _cameras = new List<Camera>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<Timer> _timers = new List<Timer>();
        private static readonly List<Object> _destroyQueue = new List<Object>();
        private static readonly List<Component> _sceneQueue = new List<Component>();
        private static readonly List<Exception> _exceptions = new List<Exception>();
        private static readonly Dictionary<Type, MessageSet> _messageSets = new Dictionary<Type, MessageSet>();
        private static HashSet<long> _contacts = new HashSet<long>();
        private static HashSet<long> _nextContacts = new HashSet<long>();
        private static int _buildDepth;
        private static bool _dirty;
        internal static AsyncOperation _sceneLoad;

        /// <summary>Raised by Reset: other stand-ins clear their static caches here.</summary>
        public static event Action OnReset;

        /// <summary>Builds a scene by name when a LoadSceneAsync activates (inside BeginScene/EndScene).</summary>
        public static Action<string> SceneBuilder;

        /// <summary>Exceptions from game code the engine called: printed and then skipped, as in Unity.</summary>
        public static IReadOnlyList<Exception> Exceptions => _exceptions;

        /// <summary>The live objects, in creation order.</summary>
        public static IEnumerable<GameObject> AllGameObjects
        {
            get
            {
                for (int i = 0; i < _objects.Count; i++)
                {
                    if (!_objects[i]._destroyed)
                    {
                        yield return _objects[i];
                    }
                }
            }
        }

        /// <summary>A fresh world: the app quits (OnDisable, then OnDestroy, as Unity sends on quitting),
        /// every object is dropped; coroutines, invokes, destroys, time, input, trigger contacts, logged
        /// exceptions and Application's URL/reachability reset.</summary>
        public static void Reset()
        {
            DestroyRoots(keepDontDestroyOnLoad: false);
            foreach (GameObject go in _objects)
            {
                go._destroyed = true;
                go._components.ForEach(c => c._destroyed = true);
            }
            _coroutines.ForEach(co => co._done = true);
            foreach (IList list in new IList[] { _objects, _behaviours, _colliders, _cameras, _coroutines, _timers,
                         _destroyQueue, _sceneQueue, _exceptions })
            {
                list.Clear();
            }
            _contacts.Clear();
            (_buildDepth, _dirty, _sceneLoad) = (0, false, null);
            SceneManager._activeSceneName = "";
            Time.Reset();
            Input.Reset();
            Application.Reset();
            OnReset?.Invoke();
        }

        /// <summary>One frame: time and input, a due scene switch, 2D triggers, Start for new scripts,
        /// Update, due coroutines and invokes, LateUpdate, then the destroys.</summary>
        public static void RunFrame(float deltaTime = 1f / 60f)
        {
            Time.Advance(deltaTime);
            Input.BeginFrame();
            ProcessSceneLoad();
            // Triggers are checked once per RunFrame, before Start and Update, unlike Unity, which
            // checks them on its fixed physics steps; so their count follows frames here and not
            // fixedDeltaTime.
            ProcessTriggers();
            ForEachLive(mb => !mb._started, RunStart);
            ForEachLive(mb => true, mb =>
            {
                if (!mb._started)
                {
                    RunStart(mb);
                }
                if (mb._live)
                {
                    Call(mb, mb._messages.Update);
                }
            });
            RunCoroutines();
            RunTimers();
            ForEachLive(mb => mb._started, mb => Call(mb, mb._messages.LateUpdate));
            for (int round = 0; _destroyQueue.Count > 0 && round < 100; round++)
            {
                Object[] batch = _destroyQueue.ToArray();
                _destroyQueue.Clear();
                Array.ForEach(batch, DestroyNow);
            }
            if (_dirty)
            {
                _dirty = false;
                _objects.RemoveAll(o => o._destroyed);
                _behaviours.RemoveAll(o => o._destroyed);
                _colliders.RemoveAll(o => o._destroyed);
                _cameras.RemoveAll(o => o._destroyed);
            }
        }

        public static void RunFrames(int count, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < count; i++)
            {
                RunFrame(deltaTime);
            }
        }

        /// <summary>Objects and components made until EndScene get no Awake/OnEnable yet. The optional
        /// name becomes SceneManager.GetActiveScene().name.</summary>
        public static void BeginScene(string sceneName = null)
        {
            SceneManager._activeSceneName = sceneName ?? SceneManager._activeSceneName;
            _buildDepth++;
        }

        /// <summary>Sends Awake then OnEnable to each component made since BeginScene, in creation
        /// order, whose object is active in the hierarchy.</summary>
        public static void EndScene()
        {
            if (_buildDepth == 0 || --_buildDepth > 0)
            {
                return;
            }
            Component[] queued = _sceneQueue.ToArray();
            _sceneQueue.Clear();
            Array.ForEach(queued, ActivateComponent);
            for (int i = 0; i < _objects.Count; i++)
            {
                if (_objects[i]._transform._parent == null)
                {
                    RefreshActivation(_objects[i]);
                }
            }
        }

        /// <summary>During the next frame Input.GetMouseButtonDown(0) is true and Input.mousePosition is
        /// the point.</summary>
        public static void Touch(Vector2 screenPoint) => Input._pendingTouch = screenPoint;

        public static void PointerDown(GameObject target, Vector2 delta = default) =>
            SendPointerEvent(target, EventTriggerType.PointerDown, delta);

        public static void PointerUp(GameObject target, Vector2 delta = default) =>
            SendPointerEvent(target, EventTriggerType.PointerUp, delta);

        /// <summary>A finger's drag on an object: PointerDown, InitializePotentialDrag and BeginDrag, then
        /// a Drag of an equal step in each of the frames, then EndDrag and PointerUp.</summary>
        public static void Drag(GameObject target, Vector2 travel, int frames, float deltaTime = 1f / 60f)
        {
            PointerDown(target);
            SendPointerEvent(target, EventTriggerType.InitializePotentialDrag);
            SendPointerEvent(target, EventTriggerType.BeginDrag);
            for (int i = 0; i < frames; i++)
            {
                SendPointerEvent(target, EventTriggerType.Drag, travel / frames);
                RunFrame(deltaTime);
            }
            SendPointerEvent(target, EventTriggerType.EndDrag);
            PointerUp(target);
        }

        /// <summary>A pointer event of any type (BeginDrag, Drag, EndDrag too) to the enabled handlers
        /// and EventTrigger entries of an active object.</summary>
        public static void SendPointerEvent(GameObject target, EventTriggerType type, Vector2 delta = default)
        {
            if (target == null || !target.activeInHierarchy)
            {
                return;
            }
            var data = new PointerEventData { delta = delta };
            foreach (Component c in target._components.FindAll(x => x._live))
            {
                try
                {
                    // Interface handlers get only PointerDown, PointerUp, PointerExit and Drag,
                    // and only on the target object. Unity also calls IBeginDragHandler,
                    // IEndDragHandler, IInitializePotentialDragHandler and its other handler
                    // interfaces, and passes an event up to the nearest parent that handles it;
                    // here BeginDrag, EndDrag and InitializePotentialDrag reach only EventTrigger
                    // entries.
                    switch (c)
                    {
                        case IPointerDownHandler down when type == EventTriggerType.PointerDown:
                            down.OnPointerDown(data);
                            break;
                        case IPointerUpHandler up when type == EventTriggerType.PointerUp:
                            up.OnPointerUp(data);
                            break;
                        case IPointerExitHandler exit when type == EventTriggerType.PointerExit:
                            exit.OnPointerExit(data);
                            break;
                        case IDragHandler drag when type == EventTriggerType.Drag:
                            drag.OnDrag(data);
                            break;
                        case EventTrigger trigger:
                            trigger.Execute(type, data);
                            break;
                    }
                }
                catch (Exception e)
                {
                    ReportException(e, c.GetType().Name + " " + type);
                }
            }
        }

        /// <summary>Sends a message by reflection (any access level) to every script on an active object,
        /// e.g. ("OnApplicationPause", true).</summary>
        public static void Broadcast(string message, object argument)
        {
            foreach (MonoBehaviour mb in _behaviours.ToArray())
            {
                if (mb._gameObject.activeInHierarchy)
                {
                    SendTo(mb, message, argument);
                }
            }
        }

        // ---- messages, sent by reflection to methods of any access level ----

        internal sealed class MessageSet
        {
            internal MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, Enter, Stay;
            internal readonly Dictionary<(string, int), MethodInfo> ByName = new Dictionary<(string, int), MethodInfo>();
        }

        /// <summary>The most derived method of that name and parameter count (any access level).</summary>
        private static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            for (Type k = type; k != typeof(MonoBehaviour); k = k.BaseType)
            {
                foreach (MethodInfo m in k.GetMethods(BindingFlags.Instance | BindingFlags.Public |
                                                      BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && !m.ContainsGenericParameters && m.GetParameters().Length == parameterCount)
                    {
                        return m;
                    }
                }
            }
            return null;
        }

        private static MethodInfo MethodByName(MonoBehaviour mb, string name, int parameterCount)
        {
            if (!mb._messages.ByName.TryGetValue((name, parameterCount), out MethodInfo m))
            {
                mb._messages.ByName[(name, parameterCount)] = m = FindMethod(mb.GetType(), name, parameterCount);
            }
            return m;
        }

        private static object Call(MonoBehaviour target, MethodInfo method, object argument = null, bool withArgument = false)
        {
            try
            {
                return method?.Invoke(target, BindingFlags.DoNotWrapExceptions, null,
                    withArgument ? new[] { argument } : null, null);
            }
            catch (Exception e)
            {
                ReportException(e, target.GetType().Name + "." + method.Name);
                return null;
            }
        }

        /// <summary>Calls the named method with the argument if it takes one, else without.</summary>
        private static bool SendTo(MonoBehaviour mb, string method, object argument)
        {
            MethodInfo m = (argument != null ? MethodByName(mb, method, 1) : null) ?? MethodByName(mb, method, 0);
            Call(mb, m, argument, m?.GetParameters().Length == 1);
            return m != null;
        }

        internal static object CallByName(MonoBehaviour mb, string method) => Call(mb, MethodByName(mb, method, 0));

        /// <summary>The message to every script on the object; false when none has the method.</summary>
        internal static bool SendMessage(GameObject go, string method, object argument)
        {
            bool received = false;
            foreach (Component c in go._components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb._destroyed)
                {
                    received |= SendTo(mb, method, argument);
                }
            }
            return received;
        }

        internal static void ReportException(Exception e, string where)
        {
            _exceptions.Add(e);
            Console.Error.WriteLine("Exception in " + where + ": " + e);
        }

        // ---- objects and activation ----

        internal static void RegisterObject(GameObject go) => _objects.Add(go);

        internal static void RegisterComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                Type type = mb.GetType();
                if (!_messageSets.TryGetValue(type, out mb._messages))
                {
                    _messageSets[type] = mb._messages = new MessageSet
                    {
                        Awake = FindMethod(type, "Awake", 0), OnEnable = FindMethod(type, "OnEnable", 0),
                        Start = FindMethod(type, "Start", 0), Update = FindMethod(type, "Update", 0),
                        LateUpdate = FindMethod(type, "LateUpdate", 0), OnDisable = FindMethod(type, "OnDisable", 0),
                        OnDestroy = FindMethod(type, "OnDestroy", 0), Enter = FindMethod(type, "OnTriggerEnter2D", 1),
                        Stay = FindMethod(type, "OnTriggerStay2D", 1)
                    };
                }
                _behaviours.Add(mb);
            }
            if (c is Collider2D collider)
            {
                _colliders.Add(collider);
            }
            if (c is Camera camera)
            {
                _cameras.Add(camera);
            }
            if (_buildDepth > 0)
            {
                _sceneQueue.Add(c);
            }
        }

        /// <summary>Awake (once) then OnEnable, if the object is active in the hierarchy.</summary>
        internal static void ActivateComponent(Component c)
        {
            if (_buildDepth > 0 || c._destroyed || !c._gameObject.activeInHierarchy)
            {
                return;
            }
            if (!c._awoken)
            {
                c._awoken = true;
                if (c is MonoBehaviour awake)
                {
                    Call(awake, awake._messages.Awake);
                }
                if (c._destroyed || !c._gameObject.activeInHierarchy)
                {
                    return;
                }
            }
            if (c._live || (c is Behaviour b && !b._enabled))
            {
                return;
            }
            c._live = true;
            if (c is MonoBehaviour mb)
            {
                Call(mb, mb._messages.OnEnable);
            }
            else
            {
                c.OnEngineActivated(true);
            }
        }

        private static void DeactivateComponent(Component c, bool stopCoroutines)
        {
            if (c._live)
            {
                c._live = false;
                if (c is MonoBehaviour mb)
                {
                    Call(mb, mb._messages.OnDisable);
                }
                else
                {
                    c.OnEngineActivated(false);
                }
            }
            if (stopCoroutines && c is MonoBehaviour m)
            {
                m.StopAllCoroutines();
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b._enabled)
            {
                ActivateComponent(b);
            }
            else if (_buildDepth == 0)
            {
                DeactivateComponent(b, false);
            }
        }

        /// <summary>Brings the components of the object and its children in line with activeInHierarchy
        /// (coroutines stop on deactivation).</summary>
        internal static void RefreshActivation(GameObject go)
        {
            if (_buildDepth > 0 || go._destroyed)
            {
                return;
            }
            foreach (Component c in go._components.ToArray())
            {
                if (go.activeInHierarchy)
                {
                    ActivateComponent(c);
                }
                else
                {
                    DeactivateComponent(c, true);
                }
            }
            foreach (Transform child in go._transform._children.ToArray())
            {
                RefreshActivation(child._gameObject);
            }
        }

        /// <summary>Over a snapshot of the scripts, so objects made or destroyed meanwhile are safe.</summary>
        private static void ForEachLive(Predicate<MonoBehaviour> filter, Action<MonoBehaviour> action)
        {
            _frame.Clear();
            _frame.AddRange(_behaviours);
            foreach (MonoBehaviour mb in _frame)
            {
                if (mb._live && filter(mb))
                {
                    action(mb);
                }
            }
        }

        private static void RunStart(MonoBehaviour mb)
        {
            mb._started = true;
            if (Call(mb, mb._messages.Start) is IEnumerator routine)
            {
                StartCoroutine(mb, routine, null);
            }
        }

        // ---- destroy ----

        internal static void QueueDestroy(Object obj)
        {
            if (!ReferenceEquals(obj, null) && !obj._destroyed)
            {
                _destroyQueue.Add(obj);
            }
        }

        /// <summary>OnDisable to what is live, then OnDestroy to the awoken scripts (children too).</summary>
        private static void DestroyNow(Object obj)
        {
            if (obj._destroyed || obj is Transform)
            {
                return;
            }
            var all = new List<Component>();
            if (obj is GameObject root)
            {
                Collect(root, all);
            }
            else if (obj is Component component)
            {
                all.Add(component);
            }
            all.ForEach(c => DeactivateComponent(c, true));
            foreach (Component c in all)
            {
                if (c is MonoBehaviour mb && mb._awoken)
                {
                    Call(mb, mb._messages.OnDestroy);
                }
            }
            foreach (Component c in all)
            {
                c._destroyed = true;
                if (obj is GameObject)
                {
                    c._gameObject._destroyed = true;
                }
                else
                {
                    c._gameObject._components.Remove(c);
                }
            }
            (obj as GameObject)?._transform.SetParentInternal(null);
            obj._destroyed = _dirty = true;
        }

        /// <summary>Destroys every root object (children with it) at once.</summary>
        private static void DestroyRoots(bool keepDontDestroyOnLoad)
        {
            foreach (GameObject go in _objects.ToArray())
            {
                if (go._transform._parent == null && !(keepDontDestroyOnLoad && go._dontDestroy))
                {
                    DestroyNow(go);
                }
            }
        }

        private static void Collect(GameObject go, List<Component> into)
        {
            into.AddRange(go._components);
            go._transform._children.ForEach(child => Collect(child._gameObject, into));
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null || owner._destroyed || !owner._gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine " + name + " couldn't be started on '" + owner.name +
                               "' (no routine, or the object is inactive).");
                return null;
            }
            var co = new Coroutine(owner, routine, name);
            _coroutines.Add(co);
            owner._coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void FinishCoroutine(Coroutine co)
        {
            co._done = true;
            co._owner._coroutines.Remove(co);
        }

        /// <summary>Runs the coroutine up to its next yield; a yielded IEnumerator runs nested at once.</summary>
        private static void Step(Coroutine co)
        {
            while (!co._done)
            {
                IEnumerator e = co._stack.Peek();
                bool more;
                try
                {
                    more = e.MoveNext();
                }
                catch (Exception ex)
                {
                    ReportException(ex, co._owner.GetType().Name + " coroutine");
                    FinishCoroutine(co);
                    return;
                }
                if (co._done)
                {
                    return;
                }
                if (!more)
                {
                    co._stack.Pop();
                    if (co._stack.Count == 0)
                    {
                        FinishCoroutine(co);
                    }
                }
                else if (e.Current is IEnumerator nested)
                {
                    co._stack.Push(nested);
                }
                else
                {
                    (co._wait, co._yieldFrame) = (e.Current, Time.frameCount);
                    if (e.Current is WaitForSeconds wait)
                    {
                        co._resumeTime = Time._time + wait._seconds;
                    }
                    return;
                }
            }
        }

        /// <summary>Never in the frame of the yield: null or a number waits a frame, WaitForSeconds game
        /// time, WaitUntil its predicate, a Coroutine or AsyncOperation its end.</summary>
        private static bool IsReady(Coroutine co) => co._yieldFrame < Time.frameCount && co._wait switch
        {
            WaitForSeconds _ => Time._time + Epsilon >= co._resumeTime,
            WaitUntil until => until._predicate(),
            Coroutine other => other._done,
            AsyncOperation op => op.isDone,
            _ => true
        };

        private static void RunCoroutines()
        {
            for (int i = 0, count = _coroutines.Count; i < count && i < _coroutines.Count; i++)
            {
                Coroutine co = _coroutines[i];
                try
                {
                    if (!co._done && IsReady(co))
                    {
                        Step(co);
                    }
                }
                catch (Exception e)
                {
                    ReportException(e, co._owner.GetType().Name + " coroutine wait");
                    FinishCoroutine(co);
                }
            }
            _coroutines.RemoveAll(c => c._done);
        }

        // ---- timers: Invoke, InvokeRepeating, clip events ----

        private sealed class Timer
        {
            internal Object Owner;
            internal string Method;
            internal Action Action;
            internal double Due;
            internal double Period = -1;
            internal bool Cancelled;
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float period) =>
            _timers.Add(new Timer { Owner = owner, Method = method, Due = Time._time + Math.Max(0f, delay), Period = period });

        /// <summary>Runs the action after the delay in game time, unless the owner is destroyed first.</summary>
        internal static void Schedule(Object owner, float delay, Action action) =>
            _timers.Add(new Timer { Owner = owner, Action = action, Due = Time._time + Math.Max(0f, delay) });

        internal static void CancelInvokes(MonoBehaviour owner, string method) =>
            _timers.ForEach(t => t.Cancelled |= IsInvoke(t, owner, method));

        internal static bool IsInvoking(MonoBehaviour owner, string method) =>
            _timers.Exists(t => !t.Cancelled && IsInvoke(t, owner, method));

        private static bool IsInvoke(Timer t, Object owner, string method) =>
            t.Method != null && ReferenceEquals(t.Owner, owner) && (method == null || t.Method == method);

        /// <summary>Due timers fire (a repeating one as often as its period fits into the frame), even on
        /// inactive objects; a destroyed owner cancels them.</summary>
        private static void RunTimers()
        {
            for (int i = 0, count = _timers.Count; i < count && i < _timers.Count; i++)
            {
                Timer t = _timers[i];
                for (int n = 0; !t.Cancelled && Time._time + Epsilon >= t.Due && n < 10000; n++)
                {
                    t.Cancelled = t.Owner._destroyed || t.Period < 0;
                    t.Due = t.Period > Epsilon ? t.Due + t.Period : Time._time + 2 * Epsilon;
                    if (t.Owner._destroyed)
                    {
                        break;
                    }
                    if (t.Action != null)
                    {
                        try
                        {
                            t.Action();
                        }
                        catch (Exception e)
                        {
                            ReportException(e, "a clip event");
                        }
                    }
                    else if (MethodByName((MonoBehaviour)t.Owner, t.Method, 0) is MethodInfo m)
                    {
                        Call((MonoBehaviour)t.Owner, m);
                    }
                    else
                    {
                        Debug.LogError("Trying to Invoke method: " + t.Owner.GetType().Name + "." + t.Method +
                                       " couldn't be called.");
                        t.Cancelled = true;
                    }
                }
            }
            _timers.RemoveAll(t => t.Cancelled);
        }

        // ---- 2D triggers ----

        /// <summary>Enabled box colliders on active objects whose world boxes overlap: OnTriggerEnter2D on
        /// the first frame of a contact, OnTriggerStay2D after, to the enabled scripts of both.</summary>
        private static void ProcessTriggers()
        {
            // Only BoxCollider2D pairs are tested, as axis-aligned world boxes, with no
            // Rigidbody2D or isTrigger check. Unity needs a Rigidbody2D on one side and isTrigger
            // on one of the colliders, and it tests the other 2D shapes too.
            var boxes = new List<(Collider2D Box, Vector3 Min, Vector3 Max)>();
            foreach (Collider2D c in _colliders)
            {
                if (c is BoxCollider2D box && !c._destroyed && c._enabled && c._gameObject.activeInHierarchy)
                {
                    Bounds b = box.bounds;
                    boxes.Add((box, b.min, b.max));
                }
            }
            // A contact that ends sends nothing here: OnTriggerExit2D is never called, unlike
            // Unity, which sends it when two triggers stop touching.
            _nextContacts.Clear();
            var touches = new List<(Collider2D A, Collider2D B, bool Stay)>();
            for (int i = 0; i < boxes.Count; i++)
            {
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    var (a, b) = (boxes[i], boxes[j]);
                    if (!ReferenceEquals(a.Box._gameObject, b.Box._gameObject) &&
                        a.Min.x < b.Max.x && b.Min.x < a.Max.x && a.Min.y < b.Max.y && b.Min.y < a.Max.y)
                    {
                        int idA = a.Box.GetInstanceID(), idB = b.Box.GetInstanceID();
                        long key = ((long)Math.Min(idA, idB) << 32) | (uint)Math.Max(idA, idB);
                        _nextContacts.Add(key);
                        touches.Add((a.Box, b.Box, _contacts.Contains(key)));
                    }
                }
            }
            (_contacts, _nextContacts) = (_nextContacts, _contacts);
            foreach (var touch in touches)
            {
                SendTrigger(touch.A, touch.B, touch.Stay);
                SendTrigger(touch.B, touch.A, touch.Stay);
            }
        }

        private static void SendTrigger(Collider2D self, Collider2D other, bool stay)
        {
            foreach (Component c in self._gameObject._components.ToArray())
            {
                // Only enabled scripts get trigger messages here, while Unity also sends
                // OnTriggerEnter2D and OnTriggerStay2D to disabled scripts.
                if (c is MonoBehaviour mb && mb._live)
                {
                    Call(mb, stay ? mb._messages.Stay : mb._messages.Enter, other, true);
                }
            }
        }

        // ---- scenes ----

        private static void ProcessSceneLoad()
        {
            // Progress jumps to 0.9 on the first frame after the load starts and nothing is loaded
            // in between, unlike Unity, where progress rises as the scene's data loads over a
            // varying number of frames.
            AsyncOperation op = _sceneLoad;
            if (op != null && op.progress < 0.9f)
            {
                op.progress = 0.9f;
                return;
            }
            if (op == null || !op.allowSceneActivation)
            {
                return;
            }
            _sceneLoad = null;
            DestroyRoots(keepDontDestroyOnLoad: true);
            BeginScene(op._sceneName);
            try
            {
                SceneBuilder?.Invoke(op._sceneName);
            }
            catch
            {
                // A half-built scene is not woken; the builder's error goes to the caller.
                _buildDepth = 0;
                _sceneQueue.Clear();
                throw;
            }
            EndScene();
            (op.progress, op.isDone) = (1f, true);
        }
    }
}
