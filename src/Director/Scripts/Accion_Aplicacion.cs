/*
 * Applies one scripted change to the app menus on an avatar's phone: adding or removing a menu,
 * adding or removing a button between two menus, or switching the shown menu. Data is filled from
 * JSON. Configure then finds the phone and the optional sprite by name, and Execute or Skip
 * applies the change. Completion goes through Notify, which clears the phone's back-reference and
 * reports to the chained observer or, when there is none, by RPC to the executing player. Data
 * must be set before Configure, and Configure must run before Execute or Skip, because each step
 * reads what the one before it stored.
 */
using System.Collections;
using Director.Manager;
using Newtonsoft.Json;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

namespace Director.Scripts
{
    public class Accion_Aplicacion : IAccion, IInterceptable, IObserver
    {
        public class AccionAplicacionData
        {
            [JsonProperty("avatar")]
            public string Avatar { get; set; }

            [JsonProperty("accion")]
            public string Accion { get; set; }

            [JsonProperty("imagen")]
            public string Imagen { get; set; }

            [JsonProperty("menuPartida")]
            public string MenuPartida { get; set; }

            [JsonProperty("menuLlegada")]
            public string MenuLlegada { get; set; }

            [JsonProperty("modo")]
            public int Modo { get; set; }

            public AccionAplicacionData() { }

            public AccionAplicacionData(string avatar, string accion, string imagen, string menuPartida, string menuLlegada, int modo)
            {
                this.Avatar = avatar;
                this.Accion = accion;
                this.Imagen = imagen;
                this.MenuPartida = menuPartida;
                this.MenuLlegada = menuLlegada;
                this.Modo = modo;
            }
        }

        /// <summary>
        /// Deserialized script settings, null until Data is set.
        /// </summary>
        private AccionAplicacionData _data;

        private Sprite _image;
        private ScriptCelular _phone;
        private Player _executor;
        private IObserver _observer;
        public string Type => "Accion_Aplicacion";
        public string Key { get; set; }

        public object Data
        {
            get => _data;
            // The value is turned to text and parsed as JSON, so it may be a JSON string or any
            // object whose ToString yields JSON; a null value throws here.
            set => _data = JsonConvert.DeserializeObject<AccionAplicacionData>(value.ToString());
        }
        public string Name => "Acción Aplicación";
        public string Description => "Permite modificar el menu de una aplicación";

        public IEnumerator PreLoad()
        {
            yield break;
        }

        public void Configure(Player executor, IObserver observer)
        {
            _executor = executor;
            _observer = observer;
            if(_data.Imagen != null)
            {
                // The path is relative to a Resources folder, and only CrearMenu uses the sprite.
                _image = Resources.Load<Sprite>("Sprites/" + _data.Imagen);
            }
            // When no object has the avatar's name, _phone stays null, and Execute and Skip then
            // only report.
            _phone = GameObject.Find(_data.Avatar)?.GetComponent<ScriptCelular>();
        }
        public IEnumerator Execute()
        {
            if (!_phone)
            {
                Notify();
                yield break;
            }

            // The phone keeps this action as its observer; for the four known operations Execute
            // ends without calling Notify itself, so the report is left to a later Notify call.
            _phone.obs = this;

            switch (_data.Accion)
            {
                case "CrearBoton":
                    _phone.AgregarBotonAMenu(_data.MenuPartida, _data.MenuLlegada);
                    break;
                case "CrearMenu":
                    _phone.CrearMenu(_data.MenuPartida, _image);
                    break;
                case "EliminarMenu":
                    _phone.EliminarMenu(_data.MenuPartida);
                    break;
                case "EliminarBoton":
                    _phone.EliminarBotonAMenu(_data.MenuPartida, _data.MenuLlegada);
                    break;
                case "CambiarAMenu":
                    // Modo 0 keeps the current camera; any other value is passed on to point the
                    // cameras at the phone.
                    if (_data.Modo != 0)
                    {
                        CameraManager.Instance.SwitchearCamaras(_phone.gameObject, _data.Modo);
                    }
                    _phone.CambiarAMenu(_data.MenuPartida);
                    break;
                // An unknown operation changes nothing and reports at once.
                default:
                    Notify();
                    break;
            }
        }
        public bool Pause()
        {
            return false;
        }
        public void Notify()
        {
            // Unity's bool conversion of the component is false when the phone was not found or
            // has been destroyed.
            if (_phone)
            {
                _phone.obs = null;
            }

            // A set observer, either an enclosing action or an interceptor, is told and ends the
            // report; only an action with no observer reports over the network to the executor.
            if (_observer != null)
            {
                _observer.Notify();
                return;
            }

            GuionLoader.SlPv.RPC("NotifyRPC", _executor, PhotonNetwork.LocalPlayer);
        }
        public void InterceptObserver(Accion_Seguimiento traceAction)
        {
            // The interceptor takes over the current observer, and this action then reports to the
            // interceptor, which sits between them.
            traceAction.SetObserverInterceptado(_observer);
            _observer = traceAction;
        }
        public bool EvaluateCondition(string condition)
        {
            // Matches on the configured avatar name, even if no phone was found for it.
            return _data.Avatar == condition;
        }
        public IEnumerator Skip()
        {
            new WaitForFixedUpdate();
            if (!_phone)
            {
                Notify();
                yield break;
            }
            // The phone's waitingTime is zeroed for the instant replay and restored afterwards,
            // e.g. 2 becomes 0 for the call and is 2 again before Notify.
            var waiting = _phone.waitingTime;

            _phone.waitingTime = 0;
            switch (_data.Accion)
            {
                case "CrearBoton":
                    _phone.AgregarBotonAMenu(_data.MenuPartida, _data.MenuLlegada);
                    break;
                case "CrearMenu":
                    _phone.CrearMenu(_data.MenuPartida, _image);
                    break;
                case "EliminarMenu":
                    _phone.EliminarMenu(_data.MenuPartida);
                    break;
                case "EliminarBoton":
                    _phone.EliminarBotonAMenu(_data.MenuPartida, _data.MenuLlegada);
                    break;
                // Switches the menu without the camera change that Execute may make.
                case "CambiarAMenu":
                    _phone.CambiarAMenu(_data.MenuPartida);
                    break;
            }
            _phone.waitingTime = waiting;
            // Unlike Execute, Skip always reports itself, and an unknown operation just reports.
            Notify();
            yield break;
        }
    }
}
