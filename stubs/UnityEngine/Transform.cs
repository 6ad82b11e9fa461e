// Stand-in for Unity's Transform: the parent/child hierarchy and plain position, rotation and
// scale values (world position is the parent's plus the local one; a rotation is the object's own,
// not composed with its parent's; scale plays no part in the point and direction maths).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Children are kept in lists that SetParentSilently updates on both ends. SetParent also
    /// restores the world position, and it calls Scene.ActiveChanged when the owner's
    /// activeInHierarchy flips. SetParentSilently does neither.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        public Quaternion rotation { get { return localRotation; } set { localRotation = value; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }

        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

        public void Rotate(float x, float y, float z) { localRotation = localRotation * Quaternion.Euler(new Vector3(x, y, z)); }

        public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }
        public Vector3 TransformPoint(Vector3 point) { return position + rotation * point; }
        public Vector3 InverseTransformPoint(Vector3 point) { return Quaternion.Inverse(rotation) * (point - position); }

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value); }
        }

        // As in Unity, the object keeps its place in the world under its new parent.
        public void SetParent(Transform newParent)
        {
            bool before = owner.activeInHierarchy;
            Vector3 world = position;
            SetParentSilently(newParent);
            position = world;
            if (before != owner.activeInHierarchy) Scene.ActiveChanged(owner, !before);
        }

        internal void SetParentSilently(Transform newParent)
        {
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
        }

        public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }
        public int childCount { get { return children.Count; } }
        /// <summary>
        /// An index outside 0..childCount-1 throws the list's ArgumentOutOfRangeException here,
        /// whereas Unity throws a UnityException reporting the child as out of bounds.
        /// </summary>
        public Transform GetChild(int index) { return children[index]; }

        public Transform Find(string name)
        {
            Transform current = this;
            foreach (string part in name.Split('/'))
            {
                current = current.children.Find(c => c.name == part);
                if (current == null) return null;
            }
            return current;
        }

        public Transform FindChild(string name) { return Find(name); }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
    }
}
