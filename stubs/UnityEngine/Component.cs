// Stand-in for Unity's Component, Behaviour and MonoBehaviour: the messages (Awake, OnEnable,
// Start, Update...) are called by the stand-in's frame loop through reflection, whatever their
// access modifier; coroutines and Invoke run on game time.
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject owner;
        internal bool awoken;

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner == null ? null : owner.transform; } }
        /// <summary>
        /// The setter takes any string, unlike Unity, which throws when the tag is not defined in
        /// the project's tag list.
        /// </summary>
        public string tag { get { return owner.tag; } set { owner.tag = value; } }
        public override string name { get { return owner.name; } set { owner.name = value; } }

        public bool CompareTag(string value) { return owner.CompareTag(value); }
        public Component GetComponent(System.Type type) { return owner.GetComponent(type); }
        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }

        public void SendMessage(string methodName) { owner.SendMessage(methodName); }
        public void SendMessage(string methodName, SendMessageOptions options) { owner.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver) { owner.SendMessage(methodName, value, options); }
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver) { owner.SendMessageUpwards(methodName, value, options); }
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { owner.BroadcastMessage(methodName, value, options); }

        internal override void DestroyNow() { Scene.DestroyComponent(this); }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (value == isEnabled) return;
                isEnabled = value;
                if (awoken && owner != null && owner.activeInHierarchy) Scene.Call(this, value ? "OnEnable" : "OnDisable");
            }
        }

        internal void SetEnabledSilently(bool value) { isEnabled = value; }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) { return Scene.StartCoroutine(this, routine, null); }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var routine = Scene.Invoke(this, methodName, value == null ? new object[0] : new[] { value }) as IEnumerator;
            return routine == null ? null : Scene.StartCoroutine(this, routine, methodName);
        }

        // Stops only the coroutines that were started by this name, as in Unity.
        public void StopCoroutine(string methodName) { Scene.StopCoroutines(c => c.owner == this && c.methodName == methodName); }

        // Stops the coroutine running this very enumerator; a new enumerator matches nothing.
        public void StopCoroutine(IEnumerator routine) { Scene.StopCoroutines(c => c.owner == this && c.routine == routine); }

        public void StopCoroutine(Coroutine routine) { Scene.StopCoroutines(c => c == routine); }

        public void StopAllCoroutines() { Scene.StopCoroutines(c => c.owner == this); }

        public void Invoke(string methodName, float time) { Scene.Schedule(this, methodName, time); }

        public static void print(object message) { Debug.Log(message); }
    }
}
