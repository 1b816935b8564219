using UnityEngine;

namespace ACTool
{
    public class ExitBehaviour : StateMachineBehaviour
    {
        bool _notified;

        [HideInInspector]
        public AnimatorSignable compositionController;
        [HideInInspector]
        public bool objeto;

        override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            _notified = false;
        }
        /// <summary>
        /// Fires SignalAnimationComplete at most once per state entry; OnStateEnter clears the
        /// flag.
        /// </summary>
        override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (_notified)
                return;
            if (!objeto)
            {
                // Signals near the end of the first pass (normalizedTime past 0.99), also when a
                // frame steps over the end of the pass.
                if (stateInfo.normalizedTime > 0.99f)
                {
                    compositionController.SignalAnimationComplete();
                    _notified = true;
                }
            }
            else
            {
                // Signals once the first full pass is done.
                if (stateInfo.normalizedTime >= 1f)
                {
                    compositionController.SignalAnimationComplete();
                    _notified = true;
                }
            }
        }
    }
}
