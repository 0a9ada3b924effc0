// Stand-in for Unity's engine core: Transform (world values follow the parent chain: position =
// parent.TransformPoint(localPosition)) and RectTransform.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        internal Vector3 _localPosition;
        internal Quaternion _localRotation = Quaternion.identity;
        internal Vector3 _localScale = Vector3.one;

        public Vector3 localPosition
        {
            get => _localPosition;
            set => _localPosition = value;
        }

        public Quaternion localRotation
        {
            get => _localRotation;
            set => _localRotation = value;
        }

        public Vector3 localScale
        {
            get => _localScale;
            set => _localScale = value;
        }

        public Vector3 position
        {
            get => _parent == null ? _localPosition : _parent.TransformPoint(_localPosition);
            set => _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent == null ? _localRotation : _parent.rotation * _localRotation;
            set => _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 eulerAngles => rotation.eulerAngles;

        /// <summary>The scales of the parent chain multiplied (rotation ignored).</summary>
        public Vector3 lossyScale => _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);

        /// <summary>Setting keeps the world position, rotation and scale.</summary>
        public Transform parent
        {
            get => _parent;
            set => SetParent(value, true);
        }

        public Transform root => _parent == null ? this : _parent.root;
        public int childCount => _children.Count;
        public Transform GetChild(int index) => _children[index];

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            for (Transform t = newParent; t != null; t = t._parent)
            {
                if (t == this)
                {
                    Debug.LogError("Can't make " + name + " a child of itself.");
                    return;
                }
            }
            (Vector3 pos, Quaternion rot, Vector3 scale) = (position, rotation, lossyScale);
            SetParentInternal(newParent);
            if (worldPositionStays)
            {
                (position, rotation) = (pos, rot);
                Vector3 ps = _parent == null ? Vector3.one : _parent.lossyScale;
                _localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            EngineHost.RefreshActivation(gameObject);
        }

        internal void SetParentInternal(Transform newParent)
        {
            _parent?._children.Remove(this);
            _parent = newParent;
            newParent?._children.Add(this);
        }

        /// <summary>A direct child by name (inactive ones too), or a path of names "a/b".</summary>
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                current = current?._children.Find(child => child.name == part);
            }
            return current;
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 inParent = _localPosition + _localRotation * Vector3.Scale(_localScale, p);
            return _parent == null ? inParent : _parent.TransformPoint(inParent);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(_localRotation) *
                        ((_parent == null ? p : _parent.InverseTransformPoint(p)) - _localPosition);
            return new Vector3(Div(v.x, _localScale.x), Div(v.y, _localScale.y), Div(v.z, _localScale.z));
        }

        /// <summary>Moves along the object's own axes (turned by its rotation, not scaled).</summary>
        public void Translate(float x, float y, float z) => position += rotation * new Vector3(x, y, z);

        /// <summary>Turns by Euler degrees about the object's own axes.</summary>
        public void Rotate(float x, float y, float z) => _localRotation = _localRotation * Quaternion.Euler(x, y, z);

        public void Rotate(Vector3 eulers) => Rotate(eulers.x, eulers.y, eulers.z);

        internal override void CopyEngineState(Component source)
        {
            var t = (Transform)source;
            (_localPosition, _localRotation, _localScale) = (t._localPosition, t._localRotation, t._localScale);
        }

        private static float Div(float a, float b) => b == 0f ? 0f : a / b;
    }

    /// <summary>A UI transform: anchoredPosition mirrors localPosition's x and y; the rest is kept as set.</summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
        /// <summary>
        /// Kept apart from sizeDelta and anchoredPosition; in Unity offsetMin and offsetMax are
        /// derived from those, and setting one changes the others.
        /// </summary>
        public Vector2 offsetMin { get; set; }
        public Vector2 offsetMax { get; set; }

        /// <summary>
        /// Unity measures anchoredPosition from the anchor reference point, so it matches
        /// localPosition only for some anchor and pivot settings; this stub has no anchors or pivot
        /// and mirrors localPosition for every layout.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get => _localPosition;
            set => _localPosition = new Vector3(value.x, value.y, _localPosition.z);
        }
    }
}
