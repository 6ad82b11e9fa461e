// Stand-in for Unity's legacy Animation component: it keeps which clip it was told to play and
// each clip's state (speed, time) as set by the game; nothing is played, so no time passes.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationState
    {
        public string name;
        public float speed = 1f;
        public float normalizedTime;
    }

    public class Animation : Behaviour, IEnumerable
    {
        private readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        // The clip last told to play (queued clips included).
        public string Playing { get; private set; }

        public AnimationState this[string name]
        {
            get
            {
                if (name == null) return null;
                if (!states.TryGetValue(name, out AnimationState state)) states[name] = state = new AnimationState { name = name };
                return state;
            }
        }

        public bool Play(string name) { Playing = this[name].name; return true; }
        public void CrossFade(string name, float fadeLength) { Play(name); }
        public AnimationState CrossFadeQueued(string name, float fadeLength) { Play(name); return this[name]; }
        public bool IsPlaying(string name) { return Playing == name; }

        public IEnumerator GetEnumerator() { return new List<AnimationState>(states.Values).GetEnumerator(); }
    }
}
