/*
 * Makes a named avatar sit on a named object. It stops the avatar and starts the sitting animation
 * through the AnimationComposer with this step as observer. It then moves the avatar onto the
 * object with the configured Euler rotation. When the composer reports the sitting clip done,
 * Notify switches to the seated pose and passes the completion on. Skip does the same placement
 * but keeps the avatar's own height.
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
    public class Accion_Sentarse : IAccion, IInterceptable, IObserver
    {
        private AccionSentarseData _data;

        private GameObject _avatar;
        private Transform _chair;
        private ACTool.AnimationComposer _animationComposer;

        private NavMeshAgent _avatarNavMesh;

        private Player _executor;
        private IObserver _observer;

        private static readonly int VelY = Animator.StringToHash("VelY");

        // Top-Level Story Action
        public string Type => "Accion_Sentarse";

        public string Key { get; set; }

        public object Data
        {
            get => _data;
            set => _data = JsonConvert.DeserializeObject<AccionSentarseData>(value.ToString());
        }

        public class AccionSentarseData
        {
            [JsonProperty("avatar")]
            public string Avatar { get; set; }
            [JsonProperty("objeto")]
            public string Objeto { get; set; }
            /// <summary>
            /// Euler angles in degrees, applied through Quaternion.Euler when the avatar is placed.
            /// </summary>
            [JsonProperty("rotacion")]
            public Vector3 Rotacion { get; set; }
            [JsonProperty("modo")]
            public int Modo { get; set; }

            public AccionSentarseData()
            {
                
            }
            public AccionSentarseData(string avatar, string objeto, Vector3 rotacion, int modo)
            {
                this.Avatar = avatar;
                this.Objeto = objeto;
                this.Rotacion = rotacion;
                this.Modo = modo;
            }
        }
         
        public string Name => "Acción Sentarse";

        public string Description => "Seleccione un avatar en la escena junto con el objeto en el que se sentara";

        public IEnumerator PreLoad()
        {
            yield break;
        }

        public void Configure(Player executor, IObserver observer)
        {
            _executor = executor;
            _observer = observer;
            _avatar = GameObject.Find(_data.Avatar);
            _chair = GameObject.Find(_data.Objeto)?.transform;
            _animationComposer = _avatar?.GetComponent<ACTool.AnimationComposer>();
            _avatarNavMesh = _avatar?.GetComponent<NavMeshAgent>();
        }

        public IEnumerator Execute()
        {
            if (!_avatar || !_chair)
            {
                Debug.LogError($"El avatar {_data.Avatar} o el objeto {_data.Objeto} no existen.");
                Notify();
                yield break;
            }
            // Any Modo other than 0 hands the avatar to the camera manager.
            if( _data.Modo != 0)
            {
                CameraManager.Instance.SwitchearCamaras(_avatar, _data.Modo);
            }
            // Esperar a detenerse
            yield return WaitUntilStop();
            // The composer's observer is set to this step before the clip starts, so the end of
            // "Legs_Neutral_Sentarse" calls Notify here.
            _animationComposer.ClearAnims();
            _animationComposer.Observer = this;
            _animationComposer.ExecuteAnimation("Legs_Neutral_Sentarse");
            // The agent is off while the transform is written directly to the chair position,
            // chair height included, and is switched on again right after.
            _avatarNavMesh.enabled = false;
            Vector3 posicion = new Vector3(_chair.position.x, _chair.position.y, _chair.position.z);
            _avatar.transform.SetPositionAndRotation(posicion, Quaternion.Euler(_data.Rotacion));
            _avatarNavMesh.enabled = true;
        }

        public bool Pause()
        {
            return false;
        }

        public void Notify()
        {
            // The observer is detached before the seated pose starts with loop count -1, so the
            // end of that pose is not reported to this step.
            if (_animationComposer)
            {
                _animationComposer.Observer = null;
                _animationComposer.ExecuteAnimation("Legs_Neutral_Sentado", false, -1, true);
            }
            if (_observer == null)
            {
                GuionLoader.SlPv.RPC("NotifyRPC", _executor, PhotonNetwork.LocalPlayer);
                return;
            }
            _observer.Notify();

        }

        public void InterceptObserver(Accion_Seguimiento traceAction)
        {
            traceAction.SetObserverInterceptado(_observer);
            _observer = traceAction;
        }
        
        public bool EvaluateCondition(string condition)
        {
            // Matches the name of the found avatar, not the chair, so a follow step that targets
            // this avatar can intercept the sitting.
            return _avatar && _avatar.name == condition;
        }
        
        /// <summary>
        /// Zeroes VelY and waits 0.5 s of unscaled time only when the animator still shows a speed
        /// above 0.01. The final yield adds one more frame.
        /// </summary>
        private IEnumerator WaitUntilStop()
        {
            // Esperar a detenerse
            if (_avatar.GetComponent<Animator>().GetFloat(VelY) > 0.01f)
            {
                _avatar.GetComponent<Animator>().SetFloat(VelY, 0f);
                yield return new WaitForSecondsRealtime(0.5f);
            }

            yield return true;
        }
        public IEnumerator Skip()
        {
            // Skipping does not shorten the step. It still waits for the sitting clip, so
            // completion still comes from the composer through Notify.
            if (!_avatar || !_chair)
            {
                Notify();
                yield break;
            }
            yield return WaitUntilStop();
            _animationComposer.ClearAnims();
            _animationComposer.Observer = this;
            _animationComposer.ExecuteAnimation("Legs_Neutral_Sentarse");
            _avatarNavMesh.enabled = false;
            // Unlike Execute, the avatar keeps its own height, so a chair at (2, 0.5, 4) and an
            // avatar at y 0 give (2, 0, 4).
            Vector3 posicion = new Vector3(_chair.position.x, _avatar.transform.position.y, _chair.position.z);
            _avatar.transform.SetPositionAndRotation(posicion, Quaternion.Euler(_data.Rotacion));
            _avatarNavMesh.enabled = true;
        }
    }
}
