/*
 * Waits a configured number of seconds before the script moves on, and keeps waiting while paused.
 * Configure sets the executor and observer and clears the pause flag. Execute then waits, and
 * Notify reports to the observer or, without one, to the executor by RPC.
 */
using System.Collections;
using Photon.Pun;
using Newtonsoft.Json;
using UnityEngine;
using Photon.Realtime;
using Director.Manager;

namespace Director.Scripts
{
    public class Accion_Esperar : IAccion, IInterceptable, IObserver
    {
        public string Type => "Accion_Esperar";
        public string Key { get; set; }
        
        public object Data
        {
            get => _data;
            set => _data = JsonConvert.DeserializeObject<AccionEsperarData>(value.ToString());
        }
        
        public string Name => "Acción Esperar";
        public string Description => "Indique un tiempo especifico de espera hasta la proxima acción";

        public class AccionEsperarData
        {
            public AccionEsperarData(){}
            public AccionEsperarData(float tiempo) => Tiempo = tiempo;
            
            [JsonProperty("tiempo")] public float Tiempo { get; set; }
        }

        private AccionEsperarData _data;
        private Player _executor;
        private IObserver _observer;
        /// <summary>
        /// Flipped by Pause. Execute reads it only between whole waits.
        /// </summary>
        private bool paused;
        
        public IEnumerator PreLoad()
        {
            yield break;
        }

        public void Configure(Player executor, IObserver observer)
        {
            _executor = executor;
            _observer = observer;
            paused = false;
        }

        public IEnumerator Execute()
        {
            // While paused, the wait repeats in full blocks of Tiempo. With Tiempo 3, pausing at 1
            // s and resuming at 5 s ends the step at 6 s.
            do
            {
                yield return new WaitForSeconds(_data.Tiempo);
            } while (paused);
            Notify();
            yield return true;
        }

        public bool Pause()
        {
            // Each call flips the state, so a second call resumes. The result is the new state.
            paused = !paused;
            return paused;
        }

        public void Notify()
        {
            if (_observer == null)
                GuionLoader.SlPv.RPC("NotifyRPC", _executor, PhotonNetwork.LocalPlayer);
            else
                _observer.Notify();
        }

        /// <summary>
        /// The tracking action is handed the previous observer and then becomes this step's
        /// observer, so completion is reported to it.
        /// </summary>
        public void InterceptObserver(Accion_Seguimiento traceAction)
        {
            traceAction.SetObserverInterceptado(_observer);
            _observer = traceAction;
        }

        public bool EvaluateCondition(string condition)
        {
            // Matches every condition.
            return true;
        }

        /// <summary>
        /// Skipping reports completion at once, without waiting.
        /// </summary>
        public IEnumerator Skip()
        {
            new WaitForFixedUpdate();
            Notify();
            yield break;
        }
    }
}
