/*
 * Places a named scene avatar at another named object's spot, turns it to face one, or both, as
 * one story step. Configure resolves the avatar by name and stores who to report to, so Data must
 * be set before it. Execute waits for the avatar to stop, switches off its navigation components,
 * applies the change chosen by the action string, turns navigation back on and reports through
 * Notify.
 */
using System.Collections;
using Director.Manager;
using Newtonsoft.Json;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.AI;

namespace Director.Scripts
{
    public class Accion_Posicionar : IAccion, IInterceptable, IObserver
    {
        private AccionPosicionar_Data _data;

        private GameObject _avatar;
        
        private Player _executor;
        private IObserver _observer;

        private static readonly int VelY = Animator.StringToHash("VelY");

        // Top-Level Story Action
        public string Type => "Accion_Posicionar";

        public string Key { get; set; }

        public object Data
        {
            get => _data;
            // The value is turned back into text and parsed as JSON, so it may be a JSON string or
            // any object whose ToString yields the JSON for the four fields below.
            set => _data = JsonConvert.DeserializeObject<AccionPosicionar_Data>(value.ToString());
        }

        public class AccionPosicionar_Data
        {
            [JsonProperty("avatar")]
            public string Avatar { get; set; }
            [JsonProperty("accion")]
            public string Accion { get; set; }
            [JsonProperty("ubicacionMover")]
            public string UbicacionMover { get; set; }
            [JsonProperty("ubicacionRotar")]
            public string UbicacionRotar { get; set; }

            public AccionPosicionar_Data()
            {
                
            }
            public AccionPosicionar_Data(string avatar, string accion, string ubicacionMover, string ubicacionRotar)
            {
                this.Avatar = avatar;
                this.Accion = accion;
                this.UbicacionMover = ubicacionMover;
                this.UbicacionRotar = ubicacionRotar;
            }
        }
         
        public string Name => "Acción Posicionar";

        public string Description => "Seleccione el avatar en la escena que desea posicionar";

        public IEnumerator PreLoad()
        {
            yield break;
        }

        public void Configure(Player executor, IObserver observer)
        {
            _executor = executor;
            _observer = observer;
            // A missing avatar is only logged here; Execute then completes at once.
            _avatar = GameObject.Find(_data.Avatar);
            if (!_avatar)
            {
                Debug.LogError($"Accion Mover Avatar: Error Avatar \"{_data.Avatar}\" no encontrado");
                return;
            }
        }

        public IEnumerator Execute()
        {
            if (!_avatar)
            {
                Notify();
                yield break;
            }
            NavMeshAgent avatarNavMesh = _avatar.GetComponent<NavMeshAgent>();

            // Esperar a detenerse
            if (_avatar.GetComponent<Animator>().GetFloat(VelY) > 0.01f)
            {
                yield return WaitUntilStop();
            }
            PlayerNavMesh pl = _avatar.GetComponent<PlayerNavMesh>();

            // Both navigation components stay off while the transform is written directly. They
            // come back on after the switch even when a lookup fails, because the catch only logs.
            avatarNavMesh.enabled = false;
            pl.enabled = false;
            new WaitForFixedUpdate();
            try{
                // "Rotar" only turns the avatar, and "Mover" moves it and resets its rotation to
                // identity. Any other value moves it, keeps its rotation and then turns it.
                switch(_data.Accion)
                {
                    case "Rotar":
                        Transform rotationTarget = GameObject.Find(_data.UbicacionRotar).transform;
                        _avatar.transform.LookAt(rotationTarget);
                        break;
                    case "Mover":
                        Transform target = GameObject.Find(_data.UbicacionMover).transform;
                        // Only x and z come from the target and the avatar keeps its own height,
                        // so a target at (3, 0, 5) and an avatar at y 1.2 give (3, 1.2, 5).
                        Vector3 posicion = new Vector3(target.position.x, _avatar.transform.position.y, target.position.z);
                        _avatar.transform.SetPositionAndRotation(posicion, Quaternion.identity);
                        break;
                    default:
                        Transform target_aux = GameObject.Find(_data.UbicacionMover).transform;
                        Vector3 posicion_aux = new Vector3(target_aux.position.x, _avatar.transform.position.y, target_aux.position.z);
                        _avatar.transform.SetPositionAndRotation(posicion_aux, _avatar.transform.rotation);
                        target_aux = GameObject.Find(_data.UbicacionRotar).transform;
                        _avatar.transform.LookAt(target_aux);
                        break;
                }
            }
            catch
            {
                // A location name that matches no object makes GameObject.Find return null, so the
                // transform access throws. That lands here, and the step still completes.
                Debug.LogError($"La ubicacion {_data.UbicacionMover} o {_data.UbicacionRotar} no son correctas");
            }
            avatarNavMesh.enabled = true;
            pl.enabled = true;

            Notify();
        }

        public bool Pause()
        {
            return false;
        }

        /// <summary>
        /// With no observer this is a top-level step, and it reports to the executing player with
        /// the "NotifyRPC" Photon call, passing the local player. Otherwise the parent or an
        /// intercepting follow step is told.
        /// </summary>
        public void Notify()
        {
            if (_observer == null)
            {
                GuionLoader.SlPv.RPC("NotifyRPC", _executor, PhotonNetwork.LocalPlayer);
                return;
            }
            _observer.Notify();
        }

        /// <summary>
        /// Splices a follow step into the reporting chain. The follow step keeps the current
        /// observer and becomes the new one, so this step's completion reaches it first.
        /// </summary>
        public void InterceptObserver(Accion_Seguimiento traceAction)
        {
            traceAction.SetObserverInterceptado(this._observer);
            this._observer = traceAction;
        }
        
        public bool EvaluateCondition(string condition)
        {
            return false;
        }       

        /// <summary>
        /// If VelY is still above 0.01, it is forced to zero and the coroutine waits half a second
        /// of unscaled time. Otherwise it returns at once.
        /// </summary>
        private IEnumerator WaitUntilStop()
        {
            if (_avatar.GetComponent<Animator>().GetFloat(VelY) > 0.01f)
            {
                _avatar.GetComponent<Animator>().SetFloat(VelY, 0f);
                yield return new WaitForSecondsRealtime(0.5f);
            }
        }

        /// <summary>
        /// Skipping still performs the placement one fixed update later, so later steps find the
        /// avatar where the script puts it.
        /// </summary>
        public IEnumerator Skip()
        {
            yield return new WaitForFixedUpdate();
            yield return this.Execute();

        }

        

    }
}
