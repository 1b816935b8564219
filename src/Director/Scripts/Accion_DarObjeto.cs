/*
 * Moves an equipped object from a body part on one avatar to the same part on another avatar.
 * Configure finds both inventories by object name and builds the rotation. Execute or Skip
 * unequips the object from the first avatar and equips it on the second, and Notify reports to the
 * observer or, when there is none, by RPC to the executing player. Only on the executing player's
 * client, the loader's record of new objects is updated too, moving that part's entry from the
 * first avatar to the second.
 */
using System.Collections;
using Director.Manager;
using Newtonsoft.Json;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

namespace Director.Scripts
{
    public class Accion_DarObjeto : IAccion, IInterceptable, IObserver
    {
        public class AccionDarObjetoData
        {
            [JsonProperty("avatarA")]
            public string AvatarA { get; set; }

            [JsonProperty("avatarB")]
            public string AvatarB { get; set; }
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

            public AccionDarObjetoData() { }

            public AccionDarObjetoData(string avatarA, string avatarB, string parteDelCuerpo, Vector3 offset,
                Vector3 escala, Vector3 rotacion, int modo)
            {
                this.AvatarA = avatarA;
                this.AvatarB = avatarB;
                this.ParteDelCuerpo = parteDelCuerpo;
                this.Offset = offset;
                this.Escala = escala;
                this.Rotacion = rotacion;
                this.Modo = modo;
            }
        }

        private AccionDarObjetoData _data;

        /// <summary>
        /// Giver's inventory; null when no object has AvatarA's name.
        /// </summary>
        private Inventory _avatarA;
        /// <summary>
        /// Receiver's inventory; null when no object has AvatarB's name.
        /// </summary>
        private Inventory _avatarB;
        /// <summary>
        /// Built from Rotacion as Euler angles in degrees, e.g. (0,90,0) turns a quarter turn about
        /// the vertical axis.
        /// </summary>
        private Quaternion _rotation;
        private Player _executor;
        private IObserver _observer;
        public string Type => "Accion_DarObjeto";
        public string Key { get; set; }

        public object Data
        {
            get => _data;
            // The value's text is parsed as JSON; a null value throws here.
            set => _data = JsonConvert.DeserializeObject<AccionDarObjetoData>(value.ToString());
        }
        public string Name => "Acción Dar Objeto";
        public string Description => "Seleccione dos avatares en la escena junto con el objeto que compartiran";

        public IEnumerator PreLoad()
        {
            yield break;
        }
        public void Configure(Player executor, IObserver observer)
        {
            _executor = executor;
            _observer = observer;
            _avatarA = GameObject.Find(_data.AvatarA)?.GetComponent<Inventory>();
            _avatarB = GameObject.Find(_data.AvatarB)?.GetComponent<Inventory>();
            // With either avatar missing, the rotation is left unset; Execute and Skip then stop
            // before using it.
            if (!_avatarA || !_avatarB) return;
            _rotation = Quaternion.Euler(_data.Rotacion);
        }
        public IEnumerator Execute()
        {
            if (!_avatarA || !_avatarB)
            {
                Notify();
                yield break;
            }
            // Modo 0 keeps the current camera; other values point it at the giver.
            if (_data.Modo != 0)
            {
                CameraManager.Instance.SwitchearCamaras(_avatarA.gameObject, _data.Modo);
            }

            // The record is updated only where the local player is the executor, while the unequip
            // and equip below run wherever this action runs.
            if (PhotonNetwork.LocalPlayer == _executor)
            {
                GuionLoader.Instance.RemoveNewObject(_data.AvatarA, _data.ParteDelCuerpo);
                GuionLoader.Instance.AddNewObject(_data.AvatarB, _data.ParteDelCuerpo);
            }

            var item = _avatarA.DesequiparObjeto(_data.ParteDelCuerpo);
            // With nothing on A's part nothing is handed over, and B's record is taken back.
            if (item != null)
            {
                // B gets the object with the configured offset, rotation and scale, on the same
                // part name.
                _avatarB.EquiparObjeto(item, _data.Offset, _rotation, _data.Escala, _data.ParteDelCuerpo);
            }
            else if (PhotonNetwork.LocalPlayer == _executor)
            {
                GuionLoader.Instance.RemoveNewObject(_data.AvatarB, _data.ParteDelCuerpo);
            }
            // Reports once, whether or not anything moved.
            Notify();
        }
        public bool Pause()
        {
            return false;
        }
        public void Notify()
        {

            // The observer, when set, ends the report; otherwise the executing player is told by
            // RPC.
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
            // Matches on the giver's name only.
            return _data.AvatarA == condition;
        }
        /// <summary>
        /// Same transfer as Execute, without the camera change.
        /// </summary>
        public IEnumerator Skip()
        {
            new WaitForFixedUpdate();
            if (!_avatarA || !_avatarB)
            {
                Notify();
                yield break;
            }
            if (PhotonNetwork.LocalPlayer == _executor)
            {
                GuionLoader.Instance.RemoveNewObject(_data.AvatarA, _data.ParteDelCuerpo);
                GuionLoader.Instance.AddNewObject(_data.AvatarB, _data.ParteDelCuerpo);
            }
            var item = _avatarA.DesequiparObjeto(_data.ParteDelCuerpo);
            // With nothing on A's part nothing is handed over, and B's record is taken back.
            if (item != null)
            {
                _avatarB.EquiparObjeto(item, _data.Offset, _rotation, _data.Escala, _data.ParteDelCuerpo);
            }
            else if (PhotonNetwork.LocalPlayer == _executor)
            {
                GuionLoader.Instance.RemoveNewObject(_data.AvatarB, _data.ParteDelCuerpo);
            }
            // Skip reports itself, just as Execute does.
            Notify();
            yield break;
        }
    }
}
