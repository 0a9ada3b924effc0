// Stand-in for Unity's engine core: Object identity (a destroyed object compares equal to null),
// Instantiate (a deep copy of a GameObject hierarchy), Destroy, DontDestroyOnLoad, FindObjectOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        private static int _nextId;
        private readonly int _id = ++_nextId;
        internal bool _destroyed;

        public virtual string name { get; set; } = "";

        public int GetInstanceID() => _id;

        private static bool IsNull(Object o) => ReferenceEquals(o, null) || o._destroyed;

        public static bool operator ==(Object a, Object b) =>
            IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => _id;
        public override string ToString() => IsNull(this) ? "null" : name + " (" + GetType().FullName + ")";

        /// <summary>Copies a GameObject (or a Component's GameObject, returning the copy's matching
        /// component): children, components and their fields, references into the copied hierarchy
        /// pointed at the copies. The copy is named "X(Clone)" and gets Awake/OnEnable if active.</summary>
        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Clone(original, null, (position, rotation));

        /// <summary>Destroys the object at the end of the frame (OnDisable, then OnDestroy, children too).</summary>
        public static void Destroy(Object obj) => EngineHost.QueueDestroy(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                // Marks the root of the given object's hierarchy; Unity's DontDestroyOnLoad only
                // works on root GameObjects and ignores a child with a warning.
                go.transform.root.gameObject._dontDestroy = true;
            }
        }

        /// <summary>The first component of type T on an active object, or null.</summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in EngineHost.AllGameObjects)
            {
                T found = go.activeInHierarchy ? go.GetComponent<T>() : null;
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        // ---- cloning ----

        private static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

        private static Object Clone(Object original, Transform parent, (Vector3, Quaternion)? pose)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // Only GameObjects and Components can be copied here; Unity's Instantiate also
                // copies other Object types, such as ScriptableObject or Material.
                throw new ArgumentException("Instantiate needs a live GameObject or Component.");
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            GameObject clone = CopyTree(source, map, pairs);
            clone.name = source.name + "(Clone)";
            foreach ((Component from, Component to) in pairs)
            {
                // Every instance field below the core classes is copied, private non-serialized
                // ones included; Unity copies only serialized fields, public or marked
                // [SerializeField].
                foreach (FieldInfo f in FieldsOf(from.GetType()))
                {
                    f.SetValue(to, MapValue(f.GetValue(from), map));
                }
                to.CopyEngineState(from);
            }
            Transform t = clone.transform;
            t.SetParentInternal(parent);
            if (pose.HasValue)
            {
                (t.position, t.rotation) = pose.Value;
            }
            else if (parent == null)
            {
                (t.localPosition, t.localRotation) = (source.transform.position, source.transform.rotation);
            }
            EngineHost.RefreshActivation(clone);
            return original is GameObject ? clone : map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map,
            List<(Component, Component)> pairs)
        {
            var go = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes)
            {
                tag = source.tag,
                _activeSelf = source._activeSelf
            };
            map[source] = go;
            foreach (Component c in source._components)
            {
                Component copy = c is Transform ? go.transform : go.AddComponentInternal(c.GetType());
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in source.transform._children)
            {
                CopyTree(child.gameObject, map, pairs).transform.SetParentInternal(go.transform);
            }
            return go;
        }

        /// <summary>Instance fields of every access level declared below the engine's core classes
        /// (events excepted: their listeners are not copied).</summary>
        private static FieldInfo[] FieldsOf(Type type)
        {
            if (!_fields.TryGetValue(type, out FieldInfo[] fields))
            {
                var list = new List<FieldInfo>();
                for (Type k = type; k != typeof(MonoBehaviour) && k != typeof(Behaviour) &&
                                    k != typeof(Component) && k != typeof(Transform); k = k.BaseType)
                {
                    foreach (FieldInfo f in k.GetFields(BindingFlags.Instance | BindingFlags.Public |
                                                        BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!typeof(Delegate).IsAssignableFrom(f.FieldType))
                        {
                            list.Add(f);
                        }
                    }
                }
                _fields[type] = fields = list.ToArray();
            }
            return fields;
        }

        /// <summary>References into the copied hierarchy are swapped for the copies, inside arrays and
        /// lists too (which are copied); UnityEvents are copied with their listeners.</summary>
        private static object MapValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case Array array:
                    var arrayCopy = (Array)array.Clone();
                    for (int i = 0; !array.GetType().GetElementType().IsValueType && i < array.Length; i++)
                    {
                        arrayCopy.SetValue(MapValue(array.GetValue(i), map), i);
                    }
                    return arrayCopy;
                case IList list when value.GetType().IsGenericType &&
                                     value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var listCopy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                    {
                        listCopy.Add(MapValue(item, map));
                    }
                    return listCopy;
                case UnityEventBase unityEvent:
                    // Runtime listeners added with AddListener are copied too; Unity's Instantiate
                    // keeps only the persistent listeners set in the Inspector.
                    return unityEvent.CloneEvent();
                // Other reference values, such as instances of plain [Serializable] classes, are
                // shared with the original here; Unity gives the copy its own instances of those.
                default:
                    return value;
            }
        }
    }
}
