/*
 * Moves a named scene object onto the position and rotation of another named object, either at
 * once or smoothly over a set time. Configure resolves both transforms and copies the time.
 * Execute either snaps the object or runs MoveSmoothly, and each path ends in Notify, which
 * reports to the observer or, without one, to the executor by RPC. Pause only flips a flag that
 * MoveSmoothly polls, and Skip snaps the object to the target.
 */
using System.Collections;
using Photon.Pun;
using Newtonsoft.Json;
using UnityEngine;
using Photon.Realtime;
using Director.Manager;

namespace Director.Scripts
{
    public class Accion_MoverObjeto : IAccion, IInterceptable, IObserver
    {
        public string Type => "Accion_MoverObjeto";
        public string Key { get; set; }
        
        public object Data
        {
            get => _data;
            set => _data = JsonConvert.DeserializeObject<AccionMoverObjetoData>(value.ToString());
        }

        public string Name => "Accion Mover Objeto";
        public string Description => "Seleccione un objeto en la escena que decida mover";
        
        public class AccionMoverObjetoData
        {
            public AccionMoverObjetoData(){}
            public AccionMoverObjetoData(string objeto, string ubicacion, float tiempo)
            {
                Objeto = objeto;
                Ubicacion = ubicacion;
                Tiempo = tiempo;
            }

            [JsonProperty("objeto")] public string Objeto { get; set; }
            [JsonProperty("ubicacion")] public string Ubicacion { get; set; }
            [JsonProperty("tiempo")] public float Tiempo { get; set; }
        }

        private AccionMoverObjetoData _data;
        private Transform _object;
        private Transform _location;
        /// <summary>
        /// Copied from Data in Configure. Execute and MoveSmoothly read only this copy.
        /// </summary>
        private float _time;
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
            paused = false;
            // Null when no object has the name. Execute and Skip then report completion without
            // moving anything.
            _object = GameObject.Find(_data.Objeto)?.transform;
            _location = GameObject.Find(_data.Ubicacion)?.transform;
            _time = _data.Tiempo;
        }

        public IEnumerator Execute()
        {
            if (!_object || !_location)
            {
                Notify();
                yield break;
            }


            // A zero time snaps straight to the target; any other value, negative included, goes
            // through MoveSmoothly, and a negative one lands there at once.
            if (_time == 0) //sin tiempo esperar
            {
                _object.position = _location.position;
                _object.rotation = _location.rotation;
                Notify();
            }
            else
            {
                yield return MoveSmoothly();
            }

            // On both branches Notify has already been called by this point.
            yield return true;
        }

        public bool Pause()
        {
            // Only the flag changes, so a snap move is not affected.
            paused = !paused;
            return paused;
        }

        public void Notify()
        {
            if (_observer == null)
                GuionLoader.SlPv.RPC("NotifyRPC", _executor, PhotonNetwork.LocalPlayer);
            else
                _observer.Notify();
        }

        public void InterceptObserver(Accion_Seguimiento traceAction)
        {
            traceAction.SetObserverInterceptado(_observer);
            _observer = traceAction;
        }

        public bool EvaluateCondition(string condition)
        {
            // Compares the name of the object actually found, so nothing matches when it is
            // missing.
            return _object && _object.name == condition;
        }

        private IEnumerator MoveSmoothly() //bloquea logica execute durante lerp con _time
        {
            float elapsedTime = 0;
            while (elapsedTime < _time)
            {
                // While paused, the loop polls every 0.25 s and adds nothing to elapsedTime. The
                // move resumes where it stopped and still takes _time of unpaused time.
                while (paused)
                {
                    yield return new WaitForSeconds(0.25f);
                }

                // Each frame covers this frame's share of the time left, so the object moves evenly
                // and reaches the target as _time runs out; at 60 fps with _time 2, halfway gives
                // 1/60 of the distance left per frame. The end lands on the target.
                float lerpFactor = Time.deltaTime / (_time - elapsedTime);
                // When a frame lasts longer than the time left, the factor exceeds 1 and Lerp
                // clamps it, so the object lands on the target.
                _object.position = Vector3.Lerp(_object.position, _location.position, lerpFactor);
                _object.rotation = Quaternion.Lerp(_object.rotation, _location.rotation, lerpFactor);
                elapsedTime += Time.deltaTime;
                yield return null;
            }

            _object.SetPositionAndRotation(_location.position, _location.rotation);
            Notify(); //termina logica execute acorde a _time
        }

        public IEnumerator Skip()
        {
            // Waits one physics step, then snaps without animation.
            yield return new WaitForFixedUpdate();
            if (!_object || !_location)
            {
                Notify();
                yield break;
            }
            _object.SetPositionAndRotation(_location.position, _location.rotation);
            Notify();
            yield break;
        }
    }
}
