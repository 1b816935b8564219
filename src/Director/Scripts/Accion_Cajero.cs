/*
 * Drives an ATM object in the scene through one operation: pressing a button, inserting or
 * removing a card, or changing the screen. Configure finds the ATM by name and copies the
 * operation. Execute applies it and reports at once, and Skip replays only a screen change.
 * Reports go to the observer when one is set, or otherwise by RPC to the executing player.
 */
using System.Collections;
using Director.Manager;
using Newtonsoft.Json;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using WebSocketSharp;

namespace Director.Scripts
{
    public class Accion_Cajero : IAccion, IInterceptable, IObserver
    {
        public class AccionCajeroData
        {
            [JsonProperty("cajero")]
            public string Cajero { get; set; }

            [JsonProperty("operacion")]
            public string Operacion { get; set; }

            [JsonProperty("adicional")]
            public string Adicional { get; set; }

            public AccionCajeroData() { }

            public AccionCajeroData(string cajero, string operacion, string adicional)
            {
                Cajero = cajero;
                Operacion = operacion;
                Adicional = adicional;
            }
        }

        /// <summary>
        /// Adicional carries the button for ApretarBoton and the screen for CambiarPantalla.
        /// </summary>
        private AccionCajeroData _data;

        private string _operation;
        private ScriptCajero _atmCode;
        private Player _executor;
        private IObserver _observer;
        public string Type => "Accion_Cajero";
        public string Key { get; set; }

        public object Data
        {
            get => _data;
            set => _data = JsonConvert.DeserializeObject<AccionCajeroData>(value.ToString());
        }
        public string Name => "Acción Cajero";
        public string Description => "Indique la operación a realizar en el cajero";

        public IEnumerator PreLoad()
        {
            yield break;
        }
        public void Configure(Player executor, IObserver observer)
        {
            _executor = executor;
            _observer = observer;
            // Copied once here, so a later change to Data does not alter the operation until
            // Configure runs again.
            _operation = _data.Operacion;
            _atmCode = GameObject.Find(_data.Cajero)?.GetComponent<ScriptCajero>();
        }
        public IEnumerator Execute()
        {
            // A missing or empty operation, or an ATM that was not found, ends the action with
            // just a report.
            if (_operation.IsNullOrEmpty() || !_atmCode)
            {
                Notify();
                yield break;
            }

            // An unknown operation falls through and is still reported below.
            switch (_operation)
            {
                case "ApretarBoton":
                    _atmCode.ApretarBoton(_data.Adicional);
                    break;
                case "PonerTarjeta":
                    _atmCode.PonerTarjeta();
                    break;
                case "SacarTarjeta":
                    _atmCode.SacarTarjeta();
                    break;
                case "CambiarPantalla":
                    _atmCode.CambiarPantalla(_data.Adicional);
                    break;
            }
            // Every path through Execute reports exactly once, right after the operation, so the
            // action lasts no longer than this call.
            Notify();
        }
        public bool Pause()
        {
            return false;
        }
        public void Notify()
        {
            if (_observer != null)
            {
                _observer.Notify();
                return;
            }

            GuionLoader.SlPv.RPC("NotifyRPC", _executor, PhotonNetwork.LocalPlayer);
        }
        public void InterceptObserver(Accion_Seguimiento traceAction)
        {
            // Inserts the interceptor between this action and its former observer.
            traceAction.SetObserverInterceptado(_observer);
            _observer = traceAction;
        }
        public bool EvaluateCondition(string condition)
        {
            // Uses the found object's name rather than the configured name, so a machine that was
            // not found never matches.
            return _atmCode && _atmCode.name == condition;
        }
        public IEnumerator Skip()
        {
            new WaitForFixedUpdate();
            // Only the screen change is replayed, so a skipped run leaves the ATM on the
            // configured screen; button presses and card moves are dropped.
            if (_operation == "CambiarPantalla" && _atmCode)
            {
                _atmCode.CambiarPantalla(_data.Adicional);
            }
            Notify();
            yield break;
        }
    }
}
