using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Cynora.ProjectZ
{
    /// <summary>
    /// Hierarchy helpers on Transform and GameObject. The searches down the hierarchy include
    /// inactive children; the searches up start at the transform itself.
    /// </summary>
    public static class TransformExtensions
    {
        /// <summary>
        /// Destroys every child. Destroy takes effect at the end of the frame, so the children are
        /// still there until then.
        /// </summary>
        public static void DeleteAllChildren(this Transform transform)
        {
            foreach (Transform child in transform)
            {
                Object.Destroy(child.gameObject);
            }
        }

        /// <summary>
        /// The first descendant with this name, depth first, or null.
        /// </summary>
        public static Transform FindChildRecursively(this Transform transform, string name)
        {
            return FindDescendant(transform, child => child.name == name);
        }

        /// <summary>
        /// The first descendant with this tag, depth first, or null.
        /// </summary>
        public static Transform FindChildWithTagRecursively(this Transform transform, string tag)
        {
            return FindDescendant(transform, child => child.CompareTag(tag));
        }

        /// <summary>
        /// The first component of type T on the transform or one of its ancestors, or null.
        /// </summary>
        public static T GetComponentUpInHeirarchy<T>(this Transform transform) where T : Component
        {
            for (Transform current = transform; current != null; current = current.parent)
            {
                T component = current.GetComponent<T>();
                if (component != null) return component;
            }
            return null;
        }

        /// <summary>
        /// True when the transform or one of its ancestors has this tag.
        /// </summary>
        public static bool CompareTagUpInHeirarchy(this Transform transform, string tag)
        {
            for (Transform current = transform; current != null; current = current.parent)
            {
                if (current.CompareTag(tag)) return true;
            }
            return false;
        }

        public static void DisableBoxCollidetsInChildren(this Transform transform)
        {
            SetBoxCollidersEnabled(transform, false);
        }

        public static void EnableBoxCollidetsInChildren(this Transform transform)
        {
            SetBoxCollidersEnabled(transform, true);
        }

        /// <summary>
        /// The components on the object and its children that implement the interface T.
        /// </summary>
        public static IEnumerable<T> GetComponentsWithInterface<T>(this GameObject gameObject) where T : class
        {
            return gameObject.GetComponentsInChildren<Component>(true).OfType<T>().ToList();
        }

        private static void SetBoxCollidersEnabled(Transform transform, bool enabled)
        {
            foreach (BoxCollider box in transform.GetComponentsInChildren<BoxCollider>(true))
            {
                box.enabled = enabled;
            }
        }

        private static Transform FindDescendant(Transform transform, System.Func<Transform, bool> matches)
        {
            foreach (Transform child in transform)
            {
                if (matches(child)) return child;
                Transform found = FindDescendant(child, matches);
                if (found != null) return found;
            }
            return null;
        }
    }
}
