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
                // Fraction of the current cycle, so a looping state signals near the end of its
                // first pass, e.g. at normalizedTime 0.995.
                if (stateInfo.normalizedTime % 1f > 0.99f)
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
