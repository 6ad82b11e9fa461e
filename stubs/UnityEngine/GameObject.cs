// Stand-in for Unity's GameObject: components, activation with Unity's Awake/OnEnable/OnDisable
// order, look-ups by name and tag, and SendMessage through reflection. No rendering or physics.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keptOnLoad;
        internal bool loading;
        private bool active = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.owner = this;
            components.Add(transform);
            Scene.Register(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type type in components) AddComponent(type);
        }

        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is taken as a tag, unlike Unity, which throws when the tag is not defined in
        /// the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (value == active) return;
            bool before = activeInHierarchy;
            active = value;
            if (before != activeInHierarchy) Scene.ActiveChanged(this, !before);
        }

        public bool CompareTag(string value) { return tag == value; }

        public Component AddComponent(Type componentType)
        {
            var component = (Component)Activator.CreateInstance(componentType, true);
            component.owner = this;
            components.Add(component);
            if (!loading && activeInHierarchy) Scene.Awaken(component);
            return component;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return Subtree(includeInactive).SelectMany(go => go.GetComponents<T>()).ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        internal IEnumerable<GameObject> Subtree(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (Transform child in transform.children.ToList())
                foreach (GameObject go in child.gameObject.Subtree(includeInactive))
                    yield return go;
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }

        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            for (Transform t = transform; t != null; t = t.parent) received |= t.gameObject.Deliver(methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (GameObject go in Subtree(false)) received |= go.Deliver(methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        private bool Deliver(string methodName, object value)
        {
            if (!activeInHierarchy) return false;
            bool received = false;
            foreach (Component c in components.ToList())
                if (!c.destroyed && Scene.Call(c, methodName, value == null ? null : new[] { value }, true)) received = true;
            return received;
        }

        /// <summary>
        /// A leading slash finds nothing here: "/Root" splits into "" and "Root", and the step up
        /// from Root gives a null parent, so the match fails; Unity reads the slash as "has no
        /// parent" and returns the root object.
        /// </summary>
        public static GameObject Find(string name)
        {
            string[] path = name.Split('/');
            foreach (GameObject go in Scene.Live())
            {
                if (!go.activeInHierarchy || go.name != path[path.Length - 1]) continue;
                Transform t = go.transform;
                bool matches = true;
                for (int i = path.Length - 2; i >= 0 && matches; i--)
                {
                    t = t.parent;
                    matches = t != null && t.name == path[i];
                }
                if (matches) return go;
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }

        /// <summary>
        /// An undefined tag gives an empty array here, unlike Unity, which throws for a tag not
        /// defined in the project.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Scene.Live().Where(go => go.activeInHierarchy && go.tag == tag).ToArray();
        }

        internal override void DestroyNow() { Scene.DestroyGameObject(this); }

        // Instantiate: copies the hierarchy and every component's fields; references inside the
        // copied hierarchy point at the copies, as in Unity.
        internal GameObject Clone(Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(map);
            copy.name = name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component original && !(original is Transform))
                    Scene.CopyFields(original, (Component)pair.Value, map);
            if (parent != null) copy.transform.parent = parent;
            if (copy.activeInHierarchy) Scene.Activate(copy);
            return copy;
        }

        private GameObject CopyTree(Dictionary<Object, Object> map)
        {
            var copy = new GameObject(name) { tag = tag, layer = layer, active = active, loading = true };
            map[this] = copy;
            map[transform] = copy.transform;
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localRotation = transform.localRotation;
            copy.transform.localScale = transform.localScale;
            foreach (Component c in components)
                if (!(c is Transform) && !c.destroyed)
                {
                    Component added = copy.AddComponent(c.GetType());
                    if (c is Behaviour b) ((Behaviour)added).SetEnabledSilently(b.enabled);
                    map[c] = added;
                }
            foreach (Transform child in transform.children)
                child.gameObject.CopyTree(map).transform.SetParentSilently(copy.transform);
            copy.loading = false;
            return copy;
        }
    }
}
