// Stand-in for the Unity engine, written for this project from how its scripts call it: positions,
// rotations and scales in a parent hierarchy.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space
    {
        World,
        Self
    }

    public class Transform : Component
    {
        [System.NonSerialized]
        internal readonly List<Transform> Children = new List<Transform>();
        [System.NonSerialized]
        Transform _parent;

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return _parent; }
            // Setting parent keeps the local values here, because it goes through SetParent.
            // Unity's parent setter keeps the world position instead.
            set { SetParent(value); }
        }

        public Transform root { get { return _parent == null ? this : _parent.root; } }
        public int childCount { get { return Children.Count; } }
        public Transform GetChild(int index) { return Children[index]; }

        /// <summary>
        /// Keeps the local values, as the engine does with worldPositionStays false.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            if (_parent != null)
                _parent.Children.Remove(this);
            else
                Scene.Roots.Remove(gameObject);
            _parent = newParent;
            if (newParent != null)
                newParent.Children.Add(this);
            else if (!gameObject.IsAsset)
                Scene.Add(gameObject);
        }

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.position + _parent.rotation * Vector3.Scale(_parent.lossyScale, localPosition); }
            set
            {
                localPosition = _parent == null ? value : Vector3.Scale(Inverse(_parent.lossyScale), Quaternion.Inverse(_parent.rotation) * (value - _parent.position));
            }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
            set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale { get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public void Rotate(Vector3 eulers) { Rotate(eulers.x, eulers.y, eulers.z, Space.Self); }

        public void Rotate(float x, float y, float z, Space relativeTo)
        {
            if (relativeTo == Space.Self)
                localRotation = localRotation * Quaternion.Euler(x, y, z);
            else
                rotation = Quaternion.Euler(x, y, z) * rotation;
        }

        public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }

        static Vector3 Inverse(Vector3 scale) { return new Vector3(1 / scale.x, 1 / scale.y, 1 / scale.z); }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// This is a plain field here, with no link to localPosition. In Unity, setting
        /// anchoredPosition moves the transform.
        /// </summary>
        public Vector2 anchoredPosition;
    }
}
