using System.Collections.Generic;
using Director.Scripts;
using UnityEngine;

namespace ACTool
{
    /// <summary>
    /// Plays animation Blocks on the avatar's Animator one after another. Every clip of a block
    /// fires its trigger on its own layer, with the block's intensity as that layer's weight and the
    /// block's speed as the Animator speed. The avatar's ExitBehaviours signal here when a state
    /// ends.
    /// </summary>
    public class AnimationComposer : MonoBehaviour, AnimatorSignable
    {
        /// <summary>
        /// Told each time a block ends. Actions set it before starting an animation and set it to
        /// null to ignore the end of the current one.
        /// </summary>
        public IObserver Observer { get; set; }

        private readonly BlockQueue _blocks = new BlockQueue();
        private Animator _animator;
        private float _baseSpeed = 1f;

        private Block _current;
        private List<AnimationAtomicData> _currentClips;
        /// <summary>
        /// Weight each layer of the current block had before it started, restored when it stops.
        /// Its keys are the block's distinct layers.
        /// </summary>
        private readonly Dictionary<int, float> _previousWeights = new Dictionary<int, float>();
        /// <summary>Layers of the current block whose state has reached the end of this pass.</summary>
        private readonly HashSet<int> _endedLayers = new HashSet<int>();
        private int _repeatsLeft;
        private bool _holding;

        private void Awake()
        {
            SetupAnimator();
        }

        /// <summary>
        /// Builds a block from the AnimationLibrary entry with that name and queues it. A negative
        /// loops value loops until ClearAnims; a locked block holds its last pose.
        /// </summary>
        public void ExecuteAnimation(string animName, bool loop = false, int loops = 0, bool @lock = false, float speed = 1)
        {
            if (AnimationLibrary.instanceLibrary == null)
            {
                Debug.LogError("No hay AnimationLibrary en la escena para buscar la animacion " + animName);
                return;
            }
            AddBlock(new Block(animName, loop, loops, @lock, speed));
        }

        /// <summary>
        /// Queues the block; it starts at once when nothing plays or a locked pose is being held.
        /// Blocks without clips are ignored; one of an unknown animation also tells the Observer.
        /// </summary>
        public void AddBlock(Block block)
        {
            if (block == null || block.GetAnimationData() == null)
            {
                Debug.LogWarning("Se ignoro un bloque sin animacion");
                Observer?.Notify();
                return;
            }
            List<AnimationAtomicData> clips = block.GetAtomicAnimFromData();
            if (clips == null || clips.Count == 0)
            {
                Debug.LogWarning("Se ignoro el bloque sin clips " + block.GetAnimationData().nombre);
                return;
            }
            if (!SetupAnimator())
                return;

            _blocks.Enqueue(block);
            // A held pose lasts only until the next block arrives.
            if (_holding)
                StopCurrent();
            if (_current == null)
                PlayNext();
        }

        /// <summary>
        /// Empties the queue and stops the current block without telling the Observer.
        /// </summary>
        public void ClearAnims()
        {
            _blocks.Clear();
            StopCurrent();
        }

        /// <summary>
        /// Each layer of the block reports the end of its state; the pass ends with the last one,
        /// then the block loops again or ends. The signal does not say which state sent it, so the
        /// layers of the block whose state is at the end of its pass are taken as ended: a state
        /// left running by a cleared block, on another layer, does not count.
        /// </summary>
        public void SignalAnimationComplete()
        {
            // Signals with nothing playing, or while a pose is held, come from states outside a
            // block.
            if (_current == null || _holding)
                return;
            foreach (int layer in _previousWeights.Keys)
            {
                if (_animator.GetCurrentAnimatorStateInfo(layer).normalizedTime > 0.99f)
                    _endedLayers.Add(layer);
            }
            if (_endedLayers.Count < _previousWeights.Count)
                return;

            // A negative count keeps looping until ClearAnims.
            if (_current.IsLoop() && _repeatsLeft != 0)
            {
                if (_repeatsLeft > 0)
                    _repeatsLeft--;
                StartPass();
                return;
            }
            EndBlock();
        }

        private bool SetupAnimator()
        {
            if (_animator != null)
                return true;
            _animator = GetComponent<Animator>();
            if (_animator == null)
            {
                Debug.LogError($"El objeto {name} no tiene Animator para el AnimationComposer");
                return false;
            }
            _baseSpeed = _animator.speed;
            BindExitBehaviours();
            return true;
        }

        /// <summary>
        /// Points the Animator's ExitBehaviours at this composer, as avatar states.
        /// </summary>
        private void BindExitBehaviours()
        {
            foreach (var exitBehaviour in _animator.GetBehaviours<ExitBehaviour>())
            {
                exitBehaviour.compositionController = this;
                exitBehaviour.objeto = false;
            }
        }

        private void PlayNext()
        {
            if (_blocks.IsEmpty())
                return;
            _current = _blocks.Dequeue();
            _currentClips = _current.GetAtomicAnimFromData();
            _repeatsLeft = _current.GetLoopCounter();
            BindExitBehaviours();

            _previousWeights.Clear();
            foreach (var clip in _currentClips)
            {
                if (!_previousWeights.ContainsKey(clip.layer))
                    _previousWeights[clip.layer] = _animator.GetLayerWeight(clip.layer);
                _animator.SetLayerWeight(clip.layer, _current.GetIntensity());
            }
            // A speed of zero or less would never reach the end of a clip, so the normal speed is
            // used instead.
            _animator.speed = _current.GetSpeed() > 0f ? _current.GetSpeed() : _baseSpeed;
            StartPass();
        }

        private void StartPass()
        {
            _endedLayers.Clear();
            foreach (var clip in _currentClips)
            {
                _animator.SetTrigger(clip.trigger);
            }
        }

        /// <summary>
        /// A locked block with nothing queued after it freezes the Animator on its last frame;
        /// otherwise the block stops. The Observer is told either way, and may queue the next
        /// block itself.
        /// </summary>
        private void EndBlock()
        {
            if (_current.IsLock() && _blocks.IsEmpty())
            {
                _holding = true;
                _animator.speed = 0f;
            }
            else
            {
                StopCurrent();
            }

            Observer?.Notify();

            if (_current == null)
                PlayNext();
        }

        /// <summary>
        /// Drops unused triggers and gives back the layer weights and speed from before the block.
        /// </summary>
        private void StopCurrent()
        {
            if (_current == null)
                return;
            if (_animator != null)
            {
                foreach (var clip in _currentClips)
                {
                    _animator.ResetTrigger(clip.trigger);
                }
                foreach (var layerWeight in _previousWeights)
                {
                    _animator.SetLayerWeight(layerWeight.Key, layerWeight.Value);
                }
                _animator.speed = _baseSpeed;
            }
            _previousWeights.Clear();
            _current = null;
            _currentClips = null;
            _endedLayers.Clear();
            _holding = false;
        }
    }
}
