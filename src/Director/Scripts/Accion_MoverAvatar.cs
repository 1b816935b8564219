/*
 * Walks a named avatar to a named scene object with its navigation agent, then reports completion.
 * Configure finds both objects, saves the avatar's current speed and turns on its NavMeshAgent.
 * Execute sets this step's speed and destination and, unless the avatar is already close enough,
 * registers itself as the PlayerNavMesh observer and leaves completion to that component. Notify
 * clears the registration, restores the saved speed, halts the agent and resets the walk
 * animation, then reports to the observer or, without one, to the executor by RPC. Pause stops and
 * resumes the walk, and Skip teleports the avatar.
 */
using Photon.Pun;
using Newtonsoft.Json;
using UnityEngine;
using Photon.Realtime;
using UnityEngine.AI;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using System.Collections;
using Director.Manager;

namespace Director.Scripts
{
    public class Accion_MoverAvatar : IAccion, IInterceptable, IObserver
    {
        public string Type => "Accion_MoverAvatar";
        public string Key { get; set; }
        
        public object Data
        {
            get => _data;
            set => _data = JsonConvert.DeserializeObject<AccionMoverAvatarData>(value.ToString());
        }

        public string Name => "Acción Mover Avatar";
        public string Description => "Seleccione un Avatar de la escena e indique a donde se debe mover";
        
        public class AccionMoverAvatarData
        {
            public AccionMoverAvatarData(){}
            public AccionMoverAvatarData(string avatar, string ubicacion, float velocidad, float distancia, int modo)
            {
                Avatar = avatar;
                Ubicacion = ubicacion;
                Velocidad = velocidad;
                Distancia = distancia;
                Modo = modo;
            }

            [JsonProperty("avatar")] public string Avatar { get; set; }
            [JsonProperty("ubicacion")] public string Ubicacion { get; set; }
            [JsonProperty("velocidad")] public float Velocidad { get; set; }
            [JsonProperty("distancia")] public float Distancia { get; set; }
            [JsonProperty("modo")] public int Modo { get; set; }
        }

        private AccionMoverAvatarData _data;
        private GameObject _avatar;
        private GameObject _location;
        private PlayerNavMesh _avatarNavMesh;
        /// <summary>
        /// The avatar's speed before this step. Notify puts it back after the step's own Velocidad
        /// has been used.
        /// </summary>
        private float _speed;
        private Player _executor;
        private IObserver _observer;
        private bool paused;

        public IEnumerator PreLoad()
        {
            yield break;
        }

        public void Configure(Player executor, IObserver observer)
        {
            _executor = executor;
            _observer = observer;
            _avatar = GameObject.Find(_data.Avatar);
            _location = GameObject.Find(_data.Ubicacion);
            paused = false;

            // On a missing avatar or location the step only logs; Execute and Skip then see the
            // missing reference and complete at once.
            if (!_avatar)
            {
                Debug.LogError("Accion Mover Avatar: Error Avatar \"" + _data.Avatar + "\" no encontrado");
                return;
            }
            if (!_location)
            {
                Debug.LogError("Accion Mover Avatar: Error para Avatar \"" + _data.Avatar + "\", Ubicacion \"" + _data.Ubicacion + "\" no encontrado");
                return;
            }

            _avatarNavMesh = _avatar.GetComponent<PlayerNavMesh>();
            _speed = _avatarNavMesh.GetSpeed();
            // The agent is switched on here, before Execute sets any destination.
            _avatar.GetComponent<NavMeshAgent>().enabled = true;
        }

        public IEnumerator Execute()
        {
            if (!_avatar || !_location)
            {
                Notify();
                yield break;
            }

            // Modo 0 keeps the current camera.
            if (_data.Modo != 0)
            {
                CameraManager.Instance.SwitchearCamaras(_avatar, _data.Modo);
            }
            
            // Velocidad applies only during this step, because Notify restores the saved speed.
            _avatarNavMesh.SetSpeed(_data.Velocidad);

            // When already inside this step's stopping distance, measured on the ground as the
            // agent does, the agent does not move and arrival would never be reported.
            _avatarNavMesh.SetDestination(_location, _data.Distancia);
            Vector3 target = _location.transform.position;
            if (Vector3.Distance(_avatar.transform.position, new Vector3(target.x, _avatar.transform.position.y, target.z)) < _avatarNavMesh.GetStoppingDistance())
            {
                Notify();
            }
            else
            {
                // From here completion waits for the PlayerNavMesh to notify through this field.
                _avatarNavMesh.observer = this;
            }
            
            // Execute returns without waiting for arrival.
            yield return true;
        }

        public bool Pause()
        {
            // Each call flips the state.
            paused = !paused;
            
            // Resuming reports completion if the avatar is already within stopping distance,
            // measured here as full 3D distance. Otherwise it sets the destination again with this
            // step's distance.
            if (paused)
                _avatarNavMesh.Pausar();
            else if (Vector3.Distance(_avatar.transform.position, _location.transform.position) < _avatarNavMesh.GetStoppingDistance())
                Notify();
            else
                _avatarNavMesh.SetDestination(_location, _data.Distancia);

            return paused;
        }

        public void Notify()
        {
            // Null when Configure stopped early on a missing avatar or location, because the
            // component was never fetched.
            if (_avatarNavMesh)
            {
                _avatarNavMesh.observer = null;
                _avatarNavMesh.SetSpeed(_speed);
                _avatarNavMesh.Pausar();
                // Sets the walk animation's VelY to 0 when it is still above 0.01 after the agent
                // halts.
                if(_avatar.GetComponent<Animator>().GetFloat("VelY") > 0.01f)
                    _avatar.GetComponent<Animator>().SetFloat("VelY", 0f);
            }

            
            if (_observer == null)
                GuionLoader.SlPv.RPC("NotifyRPC", _executor, PhotonNetwork.LocalPlayer);
            else
                _observer.Notify();
        }
        
        /// <summary>
        /// The tracking action is handed the previous observer and then receives this step's
        /// completion.
        /// </summary>
        public void InterceptObserver(Accion_Seguimiento traceAction)
        {
            traceAction.SetObserverInterceptado(_observer);
            _observer = traceAction;
        }

        public bool EvaluateCondition(string condition)
        {
            // Matches when the condition equals the avatar name given in Data.
            return _data.Avatar == condition;
        }

        public IEnumerator Skip()
        {
            // Waits one physics step before acting.
            yield return new WaitForFixedUpdate();
            if (!_avatar || !_location)
            {
                Notify();
                yield break;
            }
            // The agent and PlayerNavMesh are off while the transform is set and back on
            // afterwards, so the move is made directly on the transform. The avatar keeps its
            // current rotation.
            _avatar.GetComponent<NavMeshAgent>().enabled = false;
            _avatar.GetComponent<PlayerNavMesh>().enabled = false;
            _avatar.transform.SetPositionAndRotation(_location.transform.position, _avatar.transform.rotation);
            _avatar.GetComponent<PlayerNavMesh>().enabled = true;
            _avatar.GetComponent<NavMeshAgent>().enabled = true;
            Notify();
            yield break;
        }
    }
}
