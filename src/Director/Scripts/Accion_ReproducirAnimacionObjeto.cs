/*
 * Fires a trigger on a named scene object's Animator. The step finishes when
 * SignalAnimationComplete is called, the AnimatorSignable callback that the object's ExitBehaviour
 * behaviours are pointed at. Configure finds the Animator and collects those behaviours. Execute
 * points each of them at this step, marks them as object-driven and sets the trigger named by the
 * data. Skip reports at once, and the _skipped flag keeps the later callback from reporting a
 * second time.
 */
using System.Collections;
using System.Collections.Generic;
using ACTool;
using Director.Manager;
using Newtonsoft.Json;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.AI;

namespace Director.Scripts
{
    public class Accion_ReproducirAnimacionObjeto : IAccion, IInterceptable, IObserver, AnimatorSignable
    {
        private AccionReproducirAnimacionObjetoData _data;

        private Animator _animator;
        private ExitBehaviour[] _exitBehaviours;
        private Player _executor;
        private IObserver _observer;
        /// <summary>
        /// Set only by Skip and never reset here, so once it is true SignalAnimationComplete no
        /// longer notifies.
        /// </summary>
        private bool _skipped;

        // Top-Level Story Action
        public string Type => "Accion_ReproducirAnimacionObjeto";

        public string Key { get; set; }

        public object Data
        {
            get => _data;
            set => _data = JsonConvert.DeserializeObject<AccionReproducirAnimacionObjetoData>(value.ToString());
        }

        public class AccionReproducirAnimacionObjetoData
        {
            [JsonProperty("objeto")]
            public string Objeto { get; set; }
            [JsonProperty("animacion")]
            public string Animacion { get; set; }

            public AccionReproducirAnimacionObjetoData()
            {
                
            }
            public AccionReproducirAnimacionObjetoData(string objeto, string animacion)
            {
                this.Objeto = objeto;
                this.Animacion = animacion;
            }
        }
         
        public string Name => "Acción Animación En Objeto";

        public string Description => "Seleccione un objeto de la escena y una animación a reproducir";

        public IEnumerator PreLoad()
        {
            yield break;
        }

        public void Configure(Player executor, IObserver observer)
        {
            _executor = executor;
            _observer = observer;
            // Either lookup can give null, and Execute then completes at once without touching any
            // animator.
            _animator = GameObject.Find(_data.Objeto)?.GetComponent<Animator>();
            _exitBehaviours = _animator?.GetBehaviours<ExitBehaviour>();
        }

        public IEnumerator Execute()
        {
            if (!_animator || _exitBehaviours == null)
            {
                Notify();
                yield break;
            }
            foreach (var animationExit in _exitBehaviours)
            {
                // Every exit behaviour on this Animator is rebound to this step, so their callback
                // reaches this step.
                animationExit.compositionController = this;
                animationExit.objeto = true;
            }
            // The animation name is used as a trigger parameter name, so the Animator controller
            // needs a trigger with exactly that name.
            _animator.SetTrigger(_data.Animacion);
            // Execute ends here, and completion comes only through SignalAnimationComplete.
            yield return true;
        }

        public bool Pause()
        {
            return false;
        }

        public void Notify()
        {
            // With no observer this is a top-level step, and it reports to the executing player
            // through the "NotifyRPC" Photon call. Otherwise the parent or an intercepting follow
            // step hears it.
            if (_observer == null)
            {
                GuionLoader.SlPv.RPC("NotifyRPC", _executor, PhotonNetwork.LocalPlayer);
                return;
            }
            _observer.Notify();
        }

        public void InterceptObserver(Accion_Seguimiento traceAction)
        {
            traceAction.SetObserverInterceptado(this._observer);
            this._observer = traceAction;
        }
        
        public bool EvaluateCondition(string condition)
        {
            // Matches on the object name from the data, so a follow step whose target is this
            // object can intercept it.
            return _data.Objeto == condition;
        }

        public void SignalAnimationComplete()
        {
            // Unhooks the behaviours so later exits of the same Animator do not notify this action
            // again. A skipped step has notified already.
            foreach (var animationExit in _exitBehaviours)
            {
                animationExit.compositionController = null;
            }
            if (!_skipped) this.Notify();
        }


        public IEnumerator Skip()
        {
            yield return new WaitForFixedUpdate();
            // The behaviours are pointed at this skipped step, so the exit of a state triggered
            // before the skip only unhooks them and does not notify again.
            _skipped = true;
            if (_exitBehaviours != null)
            {
                foreach (var animationExit in _exitBehaviours)
                {
                    animationExit.compositionController = this;
                }
            }
            this.Notify();
            yield break;
        }
    }
}
