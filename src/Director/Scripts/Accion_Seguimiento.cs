/*
 * Keeps an avatar facing a target object until another step, chosen as its trigger, completes.
 * Configure finds the avatar's PlayerNavMesh and the target, and when both exist it registers this
 * step with the loader as an interceptor. Interceptable accepts steps whose type name equals
 * Condicion and whose EvaluateCondition accepts Objetivo. Such a step's InterceptObserver hands
 * its observer over through SetObserverInterceptado and then reports here. Execute turns the
 * avatar toward the target every frame until Notify clears _active. The follow step then reports
 * to both its own observer and the intercepted one.
 */
using System.Collections;
using Director.Manager;
using Newtonsoft.Json;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

namespace Director.Scripts
{
    public class Accion_Seguimiento : IAccion, IInterceptable, IObserver
    {
        private AccionSeguimientoData _data;

        /// <summary>
        /// True while the turning loop in Execute should keep running. Notify clears it, which ends
        /// that coroutine.
        /// </summary>
        private bool _active;

        private PlayerNavMesh _avatar;
        private Transform _objective;
        /// <summary>
        /// The observer of the intercepted step. This step notifies it after its own observer once
        /// following ends.
        /// </summary>
        private IObserver _interceptedObserver;
        private Player _executor;
        private IObserver _observer;

        // Top-Level Story Action
        public string Type => "Accion_Seguimiento";

        public string Key { get; set; }

        public object Data
        {
            get => _data;
            set => _data = JsonConvert.DeserializeObject<AccionSeguimientoData>(value.ToString());
        }

        public class AccionSeguimientoData
        {
            [JsonProperty("avatar")]
            public string Avatar { get; set; }
            [JsonProperty("objetivo")]
            public string Objetivo { get; set; }
            [JsonProperty("condicion")]
            public string Condicion { get; set; }
            [JsonProperty("modo")]
            public int Modo { get; set; }

            public AccionSeguimientoData()
            {
                
            }
            public AccionSeguimientoData(string avatar, string objetivo, string condicion, int modo)
            {
                this.Avatar = avatar;
                this.Objetivo = objetivo;
                this.Condicion = condicion;
                this.Modo = modo;
            }
        }
         
        public string Name => "Acción Seguimiento";

        public string Description => "Elija un avatar y un objetivo en la escena, para que dicho avatar se coordine";

        public IEnumerator PreLoad()
        {
            yield break;
        }

        public void Configure(Player executor, IObserver observer)
        {
            _executor = executor;
            _observer = observer;
            _active = false;
            _interceptedObserver = null;
            _avatar = GameObject.Find(_data.Avatar)?.GetComponent<PlayerNavMesh>();
            _objective = GameObject.Find(_data.Objetivo)?.transform;
            if (_avatar && _objective) GuionLoader.Instance?.AddInterceptor(this);
        }

        public IEnumerator Execute()
        {
            // Only its own completion is reported: nothing was intercepted.
            if (!_avatar || !_objective)
            {
                if (_observer == null) GuionLoader.SlPv.RPC("NotifyRPC", _executor, PhotonNetwork.LocalPlayer);
                else _observer.Notify();
                yield break;
            }
            if( _data.Modo != 0)
            {
                CameraManager.Instance.SwitchearCamaras(_avatar.gameObject, _data.Modo);
            }
            // Rotation updates on the PlayerNavMesh are switched off while following and switched
            // back on in Notify.
            _avatar.SetUpdateRot(false);
            _active = true;
            // LookAt runs once per frame until Notify sets _active to false, and the coroutine
            // then leaves the loop.
            while (_active)
            {
                _avatar.transform.LookAt(_objective);
                yield return new WaitForEndOfFrame();
            }
        }

        public bool Pause()
        {
            return false;
        }

        public void Notify()
        {
            // Called when the intercepted step completes. It stops the loop and restores rotation
            // updates before reporting.
            _active = false;
            _avatar?.SetUpdateRot(true);
            if (_observer == null)
            {
                GuionLoader.SlPv.RPC("NotifyRPC", _executor, PhotonNetwork.LocalPlayer);
            }
            else
            {
                _observer.Notify();
            }
            if (_interceptedObserver == null)
            {
                GuionLoader.SlPv?.RPC("NotifyRPC", _executor, PhotonNetwork.LocalPlayer);
                return;
            }
            _interceptedObserver.Notify();
        }

        public void InterceptObserver(Accion_Seguimiento traceAction)
        {
            traceAction.SetObserverInterceptado(_observer);
            _observer = traceAction;
        }
        
        public bool EvaluateCondition(string condition)
        {
            return _objective && _objective.name == condition;
        }   

        public void SetObserverInterceptado(IObserver obs)
        {
            _interceptedObserver = obs;
        }
        
        public bool Interceptable(IInterceptable interceptable)
        {
            if (interceptable == null)
            {
                return false; 
            }
            // With Condicion "Accion_Sentarse" and Objetivo "Avatar1", only an Accion_Sentarse
            // whose EvaluateCondition("Avatar1") is true qualifies. The namespace prefix is
            // stripped from the full type name before the comparison.
            return interceptable.EvaluateCondition(_data.Objetivo) && this._data.Condicion == interceptable.GetType().ToString().Replace("Director.Scripts.", "");
        }

        public IEnumerator Skip()
        {
            // Without avatar or objective nothing is intercepted, so it reports its own end as
            // Execute does.
            if (!_avatar || !_objective) yield return Execute();
            yield break;
        }
    }
}
