// Stand-in for the Animator: float/bool/int/trigger parameters, layer weights and speed, and a
// state machine in data: each state is entered by its trigger on its layer, runs for its length in
// simulated time, and its StateMachineBehaviours get OnStateEnter/OnStateUpdate/OnStateExit with
// the normalized time.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>One state of the Animator's data (set in a prefab as the "states" field).</summary>
    [Serializable]
    public class AnimatorStateData
    {
        public string name;
        public string trigger;
        public int layer;
        public float length = 1;
        public string[] behaviours = new string[0];
    }

    public struct AnimatorStateInfo
    {
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public float speed { get; internal set; }
        public int shortNameHash { get; internal set; }
        public int fullPathHash { get; internal set; }
        public bool loop { get; internal set; }
        public bool IsName(string name) => Animator.StringToHash(name) == shortNameHash;
    }

    /// <summary>The state machine in data (an .asset with "states"), shared by the Animators that use it.</summary>
    public class RuntimeAnimatorController : Object
    {
        public AnimatorStateData[] states = new AnimatorStateData[0];
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour, IEngineUpdate
    {
        public AnimatorStateData[] states = new AnimatorStateData[0];
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1;
        /// <summary>
        /// This is stored but ignored, so no root motion moves the transform here.
        /// </summary>
        public bool applyRootMotion { get; set; }

        [EngineState] private readonly Dictionary<int, object> _params = new Dictionary<int, object>();
        [EngineState] private readonly HashSet<int> _triggers = new HashSet<int>();
        [EngineState] private readonly Dictionary<int, float> _weights = new Dictionary<int, float>();
        [EngineState] private readonly Dictionary<int, (AnimatorStateData state, float time)> _current = new Dictionary<int, (AnimatorStateData, float)>();
        [EngineState] private Dictionary<AnimatorStateData, StateMachineBehaviour[]> _behaviours;

        private AnimatorStateData[] States => states.Length > 0 || runtimeAnimatorController == null ? states : runtimeAnimatorController.states;

        public int layerCount => Math.Max(1, States.Select(s => s.layer + 1).DefaultIfEmpty(1).Max());

        /// <summary>A stable hash of a name (FNV-1a).</summary>
        public static int StringToHash(string name)
        {
            unchecked
            {
                uint h = 2166136261;
                foreach (char c in name) h = (h ^ c) * 16777619;
                return (int)h;
            }
        }

        private T Param<T>(int id) => _params.TryGetValue(id, out object v) && v is T t ? t : default;
        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);
        public void SetFloat(int id, float value) => _params[id] = value;
        /// <summary>
        /// Damping is ignored and the value is set at once, while Unity moves it toward the target
        /// over dampTime.
        /// </summary>
        public void SetFloat(string name, float value, float dampTime, float deltaTime) => SetFloat(name, value);
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => Param<float>(id);
        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) => _params[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => Param<bool>(id);
        public void SetInteger(string name, int value) => _params[StringToHash(name)] = value;
        public int GetInteger(string name) => Param<int>(StringToHash(name));
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id) => _triggers.Add(id);
        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
        public void ResetTrigger(int id) => _triggers.Remove(id);
        public void SetLayerWeight(int layer, float weight) => _weights[layer] = weight;
        public float GetLayerWeight(int layer) => _weights.TryGetValue(layer, out float w) ? w : layer == 0 ? 1 : 0;
        public void Play(string stateName, int layer = -1, float normalizedTime = 0) => Enter(States.FirstOrDefault(s => s.name == stateName && (layer < 0 || s.layer == layer)), normalizedTime);
        public void Rebind() { _current.Clear(); _triggers.Clear(); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
            => _current.TryGetValue(layer, out var c) ? Info(c.state, c.time) : new AnimatorStateInfo { length = 1 };

        /// <summary>The behaviours of every state (one instance per state, as the engine makes them).</summary>
        public T[] GetBehaviours<T>() where T : StateMachineBehaviour => Behaviours().Values.SelectMany(b => b).OfType<T>().ToArray();

        private Dictionary<AnimatorStateData, StateMachineBehaviour[]> Behaviours()
        {
            return _behaviours ??= States.ToDictionary(s => s, s => s.behaviours
                .Select(b => (StateMachineBehaviour)ScriptableObject.CreateInstance(PrefabReader.FindType(b))).ToArray());
        }

        private static AnimatorStateInfo Info(AnimatorStateData s, float time) => new AnimatorStateInfo
        {
            normalizedTime = time, length = s.length, speed = 1, shortNameHash = StringToHash(s.name), fullPathHash = StringToHash(s.name)
        };

        private void Enter(AnimatorStateData state, float time = 0)
        {
            if (state == null) return;
            if (_current.TryGetValue(state.layer, out var old))
                foreach (StateMachineBehaviour b in Behaviours()[old.state]) b.OnStateExit(this, Info(old.state, old.time), old.state.layer);
            _current[state.layer] = (state, time);
            foreach (StateMachineBehaviour b in Behaviours()[state]) b.OnStateEnter(this, Info(state, time), state.layer);
        }

        void IEngineUpdate.EngineUpdate()
        {
            foreach (int t in _triggers.ToList())
            {
                // A trigger enters every state that names it at once, with none of the
                // transitions, conditions or blending of Unity's controller.
                AnimatorStateData[] entered = States.Where(s => StringToHash(s.trigger ?? s.name) == t).ToArray();
                if (entered.Length == 0) continue;
                _triggers.Remove(t);
                foreach (AnimatorStateData s in entered) Enter(s);
            }
            foreach (int layer in _current.Keys.ToList())
            {
                var (state, time) = _current[layer];
                float step = Time.deltaTime * speed / Math.Max(state.length, 1e-4f);
                // Each pass is seen just before its end, as a frame of the engine would see it.
                float end = (float)Math.Floor(time) + 0.995f;
                float next = time < end && time + step > end ? end : time + step;
                _current[layer] = (state, next);
                foreach (StateMachineBehaviour b in Behaviours()[state]) b.OnStateUpdate(this, Info(state, next), layer);
            }
        }
    }
}
