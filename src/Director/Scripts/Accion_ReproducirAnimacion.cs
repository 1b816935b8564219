/*
 * Plays a named animation on a scene avatar through its AnimationComposer, and the step ends only
 * when the composer calls back. Execute registers this object as the composer's observer and
 * starts the clip, so completion arrives later in Notify. Notify may chain a held pose before
 * reporting up the chain. Pause toggles between stopping the clip and restarting it from the
 * start, and Skip clears the clip and reports at once.
 */
using System;
using System.Collections;
using ACTool;
using Director.Manager;
using Newtonsoft.Json;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.AI;

namespace Director.Scripts
{
    public class Accion_ReproducirAnimacion : IAccion, IInterceptable, IObserver
    {
        private AccionReproducirAnimacionData _data;

        private GameObject _avatar;
        private AnimationComposer _animationComposer;
        private Player _executor;
        private IObserver _observer;

        // Top-Level Story Action
        public string Type => "Accion_ReproducirAnimacion";

        public string Key { get; set; }

        public object Data
        {
            get => _data;
            set => _data = JsonConvert.DeserializeObject<AccionReproducirAnimacionData>(value.ToString());
        }

        public class AccionReproducirAnimacionData
        {
            [JsonProperty("avatar")]
            public string Avatar { get; set; }
            [JsonProperty("animacion")]
            public string Animacion { get; set; }
            [JsonProperty("loopear")]
            public bool Loopear { get; set; }
            [JsonProperty("loops")]
            public int Loops { get; set; }
            [JsonProperty("lock")]
            public bool Lock { get; set; }
            [JsonProperty("aceleracion")]
            public float Aceleracion { get; set; }
            [JsonProperty("enlazar")]
            public bool Enlazar { get; set; }
            [JsonProperty("modo")]
            public int Modo { get; set; }

            public AccionReproducirAnimacionData()
            {
                
            }
            public AccionReproducirAnimacionData(string avatar, string animacion, bool loopear, int loops, bool @lock, float aceleracion, bool enlazar, int modo)
            {
                this.Avatar = avatar;
                this.Animacion = animacion;
                this.Loopear = loopear;
                this.Loops = loops;
                this.Lock = @lock;
                this.Aceleracion = aceleracion;
                this.Enlazar = enlazar;
                this.Modo = modo;
            }
        }
         
        public string Name => "Acción Animación";

        public string Description => "Seleccione un avatar y una animación a reproducir";

        public IEnumerator PreLoad()
        {
            yield break;
        }

        public void Configure(Player executor, IObserver observer)
        {
            _executor = executor;
            _observer = observer;
            paused = false;
            _avatar = GameObject.Find(_data.Avatar);
            // A missing avatar leaves both fields null, and Execute then reports completion
            // without animating.
            _animationComposer = _avatar?.GetComponent<AnimationComposer>();
        }

        public IEnumerator Execute()
        {
            if (!_avatar || !_animationComposer)
            {
                Notify();
                yield break;
            }
            // Modo 0 keeps the current camera. Any other value is passed to the camera manager
            // together with the avatar.
            if (_data.Modo != 0)
            {
                CameraManager.Instance.SwitchearCamaras(_avatar, _data.Modo);
            }
            // Earlier clips are cleared and the composer's observer is replaced, so the composer
            // reports this clip's end to this step.
            _animationComposer.ClearAnims();
            _animationComposer.Observer = this;
            _animationComposer.ExecuteAnimation(_data.Animacion, _data.Loopear, _data.Loops, _data.Lock, _data.Aceleracion);
            yield break;
        }

        private bool paused;

        public bool Pause()
        {
            // Each call flips the state. The first stops the clip and detaches this step so no
            // completion arrives. The next restarts the clip from its start with the same
            // settings. The return value tells whether the step is now paused.
            paused = !paused;

            if (paused)
            {
                _animationComposer.Observer = null;
                _animationComposer.ClearAnims();
            }
            else
            {
                _animationComposer.Observer = this;
                _animationComposer.ExecuteAnimation(_data.Animacion, _data.Loopear, _data.Loops, _data.Lock, _data.Aceleracion);
            }
            
            return paused;
        }

        public void Notify()
        {
            // With Enlazar set, a name containing "senta" in any case, such as
            // "Legs_Neutral_Sentarse", chains the looping seated pose. A name containing "agacha"
            // chains the crouched one, and other names leave whatever is playing. Without Enlazar
            // the composer is cleared.
            if(_data.Enlazar)
            { 
                if(_data.Animacion.ToLower().Contains("senta"))
                {
                    _animationComposer?.ExecuteAnimation( "Legs_Neutral_Sentado", true, -1, true);
                } else if(_data.Animacion.ToLower().Contains("agacha"))
                {
                    _animationComposer?.ExecuteAnimation( "Agachado", true, -1, true);
                }
            } else
            {
                _animationComposer?.ClearAnims();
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
            traceAction.SetObserverInterceptado(this._observer);
            this._observer = traceAction;
        }
        
        public bool EvaluateCondition(string condition)
        {
            // Matches when the configured avatar name equals the condition, which lets a follow
            // step that targets this avatar select this step.
            return _data.Avatar == condition;
        }       
        
        public IEnumerator Skip()
        {
            // Skip waits one fixed update, clears the clip and then notifies, so a step with
            // Enlazar set still leaves its held pose.
            yield return new WaitForFixedUpdate();
            _animationComposer?.ClearAnims();
            Notify();
            yield break;
        }
    }
}
