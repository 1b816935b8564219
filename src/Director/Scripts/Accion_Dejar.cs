/*
 * Makes an avatar put down what it holds on a body part, leaving the object under a named scene
 * object. Configure finds the avatar's inventory and the location's transform by name and builds
 * the rotation. Execute or Skip unequips the object and reparents it, and Notify reports to the
 * observer or, when there is none, by RPC to the executing player. On the executing player's
 * client, the loader's record for that part is also dropped.
 */
using System.Collections;
using Director.Manager;
using Newtonsoft.Json;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

namespace Director.Scripts
{
    public class Accion_Dejar : IAccion, IInterceptable, IObserver
    {
        public class AccionDejarData
        {
            [JsonProperty("avatar")]
            public string Avatar { get; set; }

            [JsonProperty("ubicacion")]
            public string Ubicacion { get; set; }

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

            public AccionDejarData() { }

            public AccionDejarData(string avatar, string ubicacion, string parteDelCuerpo, Vector3 offset, Vector3 escala, Vector3 rotacion, int modo)
            {
                Avatar = avatar;
                Ubicacion = ubicacion;
                ParteDelCuerpo = parteDelCuerpo;
                Offset = offset;
                Escala = escala;
                Rotacion = rotacion;
                Modo = modo;
            }
        }

        private AccionDejarData _data;

        /// <summary>
        /// Inventory of the avatar that drops the object; null when not found.
        /// </summary>
        private Inventory _avatar;
        /// <summary>
        /// Transform that the dropped object is parented to; null when no object has that name.
        /// </summary>
        private Transform _location;
        /// <summary>
        /// Built from Rotacion in degrees and applied as a world rotation, not relative to the
        /// location.
        /// </summary>
        private Quaternion _rotation;
        private Player _executor;
        private IObserver _observer;
        public string Type => "Accion_Dejar";
        public string Key { get; set; }

        public object Data
        {
            get => _data;
            set => _data = JsonConvert.DeserializeObject<AccionDejarData>(value.ToString());
        }

        public string Name => "Acción Dejar";
        public string Description => "Seleccione a un avatar para decidir dejar un objeto si lo posee";

        public IEnumerator PreLoad()
        {
            yield break;
        }
        public void Configure(Player executor, IObserver observer)
        {
            _executor = executor;
            _observer = observer;
            _avatar = GameObject.Find(_data.Avatar)?.GetComponent<Inventory>();
            _location = GameObject.Find(_data.Ubicacion)?.transform;
            // With either object missing, the rotation is left unset; Execute and Skip then stop
            // before using it.
            if (!_avatar || !_location) return;
            _rotation = Quaternion.Euler(_data.Rotacion);
        }
        public IEnumerator Execute()
        {
            if (!_avatar || !_location)
            {
                Notify();
                yield break;
            }
            // Modo 0 keeps the current camera; other values point it at the avatar.
            if (_data.Modo != 0)
            {
                CameraManager.Instance.SwitchearCamaras(_avatar.gameObject, _data.Modo);
            }
            // The record is dropped even when the part turns out to be empty.
            if (PhotonNetwork.LocalPlayer == _executor)
            {
                GuionLoader.Instance.RemoveNewObject(_data.Avatar, _data.ParteDelCuerpo);
            }

            var item = _avatar.DesequiparObjeto(_data.ParteDelCuerpo);
            // An empty part only reports.
            if (item != null)
            {
                var t = item.transform;
                // Offset is relative to the location, and Escala local to the new parent.
                t.SetParent(_location);
                // The position is Offset mapped through the location, e.g. a location at (5,0,0),
                // unrotated and unscaled, with Offset (0,1,0) gives (5,1,0).
                t.SetPositionAndRotation(_location.TransformPoint(_data.Offset), _rotation);
                t.localScale = _data.Escala;
            }
            Notify();
            // Unity resumes after a yielded plain object on the next frame, so the coroutine ends
            // one frame after the report.
            yield return true;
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
            traceAction.SetObserverInterceptado(_observer);
            _observer = traceAction;
        }

        public bool EvaluateCondition(string condition)
        {
            // Matches on the configured avatar name.
            return _data.Avatar == condition;
        }
        /// <summary>
        /// Same placement as Execute, without the camera change.
        /// </summary>
        public IEnumerator Skip()
        {
            new WaitForFixedUpdate();
            if (!_avatar || !_location)
            {
                Notify();
                yield break;
            }
            if (PhotonNetwork.LocalPlayer == _executor)
            {
                GuionLoader.Instance.RemoveNewObject(_data.Avatar, _data.ParteDelCuerpo);
            }

            var item = _avatar.DesequiparObjeto(_data.ParteDelCuerpo);
            if (item != null)
            {
                var t = item.transform;
                t.SetParent(_location);
                t.SetPositionAndRotation(_location.TransformPoint(_data.Offset), _rotation);
                t.localScale = _data.Escala;
            }
            // Reports and ends at once, without the extra frame that Execute waits.
            Notify();
            yield break;
        }
    }
}
