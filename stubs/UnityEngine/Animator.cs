// Stand-in for Unity's Animator component: parameters set by the game are kept, nothing is played.
// The animator stays in its entry state (hash 0), never in a transition, and moves nothing by root
// motion. The animation events of the states a bool leads to (as the character's animator
// controller has them) are sent to the object when the game changes that bool.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<int, float> floats = new Dictionary<int, float>();

        // A fixed hash of the name (FNV-1a), the same in every run as Unity's.
        public static int StringToHash(string name)
        {
            uint hash = 2166136261;
            foreach (char c in name) hash = (hash ^ c) * 16777619;
            return (int)hash;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
        public bool IsInTransition(int layerIndex) { return false; }

        // The value is taken at once: without playback there are no frames to damp it over.
        public void SetFloat(int id, float value, float dampTime, float deltaTime) { floats[id] = value; }
        public void SetFloat(string name, float value, float dampTime, float deltaTime) { floats[StringToHash(name)] = value; }

        // Bools and triggers the game set (a trigger stays set: no state machine consumes it).
        public readonly HashSet<int> Set = new HashSet<int>();

        // (bool, value) -> the message its states' clips send; shared by the copies, as their
        // controller is.
        public Dictionary<(int, bool), string> Events = new Dictionary<(int, bool), string>();

        public void SetBool(int id, bool value)
        {
            if (!(value ? Set.Add(id) : Set.Remove(id))) return;
            if (Events.TryGetValue((id, value), out string message)) gameObject.SendMessage(message, SendMessageOptions.DontRequireReceiver);
        }

        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public void SetTrigger(int id) { Set.Add(id); }

        public Vector3 deltaPosition { get { return Vector3.zero; } }
        public Quaternion rootRotation { get { return transform.rotation; } }
    }
}
