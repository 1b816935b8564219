/*
 * Makes an avatar take an object. Configure finds the object, or spawns it, and the avatar's
 * Inventory; Execute or Skip then equips the object on the given body part. Notify reports
 * completion either to the observer or, when online, to the executing player through NotifyRPC.
 */
using System.Collections;
using System.Collections.Generic;
using Director.Manager;
using SoldaVex.Scripts.ObjectLoader;
using Newtonsoft.Json;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using WebSocketSharp;

namespace Director.Scripts
{
    public class Accion_Agarrar : IAccion, IInterceptable, IObserver
    {
        
        /// <summary>
        /// Action data read from the script's JSON; Modo selects a camera mode, with 0 meaning no
        /// switch.
        /// </summary>
        public class AccionAgarrarData
        {
            public AccionAgarrarData() { }

            public AccionAgarrarData(string avatar, string objeto, string parteDelCuerpo, Vector3 offset, Vector3 escala, Vector3 rotacion, int modo)
            {
                Avatar = avatar;
                Objeto = objeto;
                ParteDelCuerpo = parteDelCuerpo;
                Offset = offset;
                Escala = escala;
                Rotacion = rotacion;
                Modo = modo;
            }

            [JsonProperty("avatar")]
            public string Avatar { get; set; }

            [JsonProperty("objeto")]
            public string Objeto { get; set; }

            [JsonProperty("parteDelCuerpo")]
            public string ParteDelCuerpo { get; set; }

            [JsonProperty("offset")]
            public Vector3 Offset { get; set; }

            [JsonProperty("escala")]
            public Vector3 Escala { get; set; }

            [JsonProperty("rotacion")]
            public Vector3 Rotacion { get; set; }
            
            [JsonProperty("modo")]
            public int Modo { get; set; } 
        }
        
        private AccionAgarrarData _data;
        private GameObject _object;
        private Inventory _avatar;
        private Quaternion _rotation;
        private Player _executor;
        private IObserver _observer;

        public string Type => "Accion_Agarrar";
        public string Key { get; set; }
        
        public object Data
        {
            get => _data;
            // The value is a parsed JSON object that is read again from its string form into
            // AccionAgarrarData, so a null value throws here.
            set => _data = JsonConvert.DeserializeObject<AccionAgarrarData>(value.ToString());
        }
        
        public string Name => "Acción Agarrar";

        public string Description => "Indique un avatar y un objeto, para que el avatar vaya y lo agarre";

        public IEnumerator PreLoad()
        {
            yield break;
        }

        public void Configure(Player executor, IObserver observer)
        {
            _executor = executor;
            _observer = observer;
            _object = GameObject.Find(_data.Objeto);
            // The object is looked up by name first and is spawned from resources only when none
            // exists and a name was given.
            if (!_object && !_data.Objeto.IsNullOrEmpty())
            {
                _object = ObjectInstantiator.InstanciarObjeto(_data.Objeto, null);
            }
            _avatar = GameObject.Find(_data.Avatar)?.GetComponent<Inventory>();
            if (!_avatar) return;
            // Rotacion holds Euler angles in degrees.
            _rotation = Quaternion.Euler(_data.Rotacion);
        }

        public IEnumerator Execute()
        {
            // A missing avatar or object still notifies, so the script moves on instead of
            // stalling.
            if(!_avatar || !_object)
            {
                Notify();
                yield break;
            }
            // Only the executor records the equipped object, so only its DeleteAddedObjects asks
            // every client to remove the object at the end.
            if(PhotonNetwork.LocalPlayer == _executor)
            {
                GuionLoader.Instance.AddNewObject(_data.Avatar, _data.ParteDelCuerpo);
            }
            // Modo 0 leaves the cameras alone; any other value switches to this avatar in that
            // mode.
            if(_data.Modo != 0)
            {
                CameraManager.Instance.SwitchearCamaras(_avatar.gameObject, _data.Modo);
            }
            _avatar.EquiparObjeto(_object, _data.Offset, _rotation, _data.Escala, _data.ParteDelCuerpo);
            Notify();
        }

        public bool Pause()
        {
            return true;
        }
        
        public void Notify()
        {
            if(_observer == null)
            {
                // Online the observer is null, so completion goes to the executor's NotifyRPC,
                // which waits for every player.
                GuionLoader.SlPv.RPC("NotifyRPC", _executor, PhotonNetwork.LocalPlayer);
                return;
            }
            _observer.Notify();
        }
        
        public void InterceptObserver(Accion_Seguimiento traceAction)
        {
            traceAction.SetObserverInterceptado(_observer);
            // The trace action gets the previous observer and takes its place, so this action's
            // Notify goes through it.
            _observer = traceAction;
        }
        
        public bool EvaluateCondition(string condition)
        {
            // Interceptors match this action by its avatar name.
            return _data.Avatar == condition;
        }

        /// <summary>
        /// Same as Execute, but without the camera switch.
        /// </summary>
        public IEnumerator Skip()
        {
            new WaitForFixedUpdate();
            if(!_avatar || !_object)
            {
                Notify();
                yield break;
            }
            if(PhotonNetwork.LocalPlayer == _executor)
            {
                GuionLoader.Instance.AddNewObject(_data.Avatar, _data.ParteDelCuerpo);
            }
            _avatar.EquiparObjeto(_object, _data.Offset, _rotation, _data.Escala, _data.ParteDelCuerpo);
            Notify();
            yield break;
        }
    }
}
