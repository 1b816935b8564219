/*
 * Implements a script action that creates a prefab from Resources in the scene, either at a world
 * position or under a named parent. The Data setter fills AccionSpawnObjetoData from JSON and must
 * run before Configure. Configure reads that data to destroy any existing object with the same
 * name, load the prefab and find the parent. Execute instantiates the prefab, names the copy after
 * Nombre so a later run can find and replace it, and reports through Notify. InterceptObserver
 * lets an Accion_Seguimiento sit between this action and its observer.
 */
using System.Collections;
using System.Collections.Generic;
using Director.Manager;
using Newtonsoft.Json;
using Photon.Pun;
using UnityEngine;
using UnityEngine.AI;
using Object = UnityEngine.Object;

namespace Director.Scripts
{
    public class Accion_SpawnObjeto:IAccion,IInterceptable,IObserver
    {
        /// <summary>
        /// JSON-mapped settings. The constructor's argument order (nombre, path, posicion,
        /// rotacion, padre) must match the positional parameter values from
        /// ButtonAction.GetInfoAction. Path holds the Resources path, and ActionBehaviour gives it
        /// a path parameter.
        /// </summary>
        public class AccionSpawnObjetoData
        {
            public AccionSpawnObjetoData()
            {
            }

            public AccionSpawnObjetoData(string nombre, string path, Vector3 posicion, Vector3 rotacion, string padre)
            {
                Nombre = nombre;
                Path = path;
                Posicion = posicion;
                Rotacion = rotacion;
                Padre = padre;
            }

            [JsonProperty("nombre")]
            public string Nombre { get; set; }
            
            [JsonProperty("path")]
            public string Path { get; set; }
            
            [JsonProperty("posicion")]
            public Vector3 Posicion { get; set; }
            
            [JsonProperty("rotacion")]
            public Vector3 Rotacion { get; set; }
            
            [JsonProperty("padre")]
            public string Padre { get; set; }
        }

        private AccionSpawnObjetoData _data;
        /// <summary>
        /// Holds the loaded prefab after Configure, and is replaced by the instantiated copy in
        /// Execute.
        /// </summary>
        private GameObject _object;
        /// <summary>
        /// Stays null when Padre is null or no object with that name is found.
        /// </summary>
        private Transform _parent;
        
        private Photon.Realtime.Player _executor;
        private IObserver _observer;

        public string Type => "Accion_SpawnObjeto";
        public string Key { get; set; }
        public object Data { get => _data; set => _data = JsonConvert.DeserializeObject<AccionSpawnObjetoData>(value.ToString()); }

        public string Name => "Acción Spawn Objecto";

        public string Description => "Sirve para crear un objeto especifico en la escena";
        
        public IEnumerator PreLoad()
        {
            yield break;
        }

        public void Configure(Photon.Realtime.Player executor, IObserver observer)
        {
            // Removing a same-named object first keeps repeated runs from piling up copies.
            // Object.Destroy takes effect at the end of the frame, so the old object can still be
            // found during the current one.
            _object = GameObject.Find(_data.Nombre);
            if (_object != null)
            {
                Object.Destroy(_object);
            }
            // Resources.Load returns null when no GameObject is at that path, and Execute then
            // creates nothing.
            _object = Resources.Load<GameObject>(_data.Path);
            if (_data.Padre != null)    
            {
                var parentObject = GameObject.Find(_data.Padre);
                if (parentObject != null)
                {
                    _parent = parentObject.transform;
                }
            }
            _executor = executor;
            _observer = observer;
        }

        public IEnumerator Execute()
        {
            //##########################################################################################################
            // Si la accion tiene como padre un objeto pero el padre no esta asignado en la escena, no se ejecuta.
            if (!_object || (_data.Padre != null && !_parent))
            {
                // Notify still runs on this early exit, so the observer learns the action ended
                // even though nothing was created.
                Notify(); 
                yield break;
            }
            //##########################################################################################################

            if (_parent != null)
            {
                // With a parent, Posicion and Rotacion are local to it. For example, posicion
                // (0,1,0) places the copy at local (0,1,0) of the parent rather than at world
                // (0,1,0).
                _object = Object.Instantiate(_object, _parent);
                _object.name = _data.Nombre;
                _object.transform.localPosition = _data.Posicion;
                _object.transform.localRotation = Quaternion.Euler(_data.Rotacion);
            }
            else
            {
                // Without a parent, the same values are the world position and rotation.
                _object = Object.Instantiate(_object,_data.Posicion, Quaternion.Euler(_data.Rotacion));
                _object.name = _data.Nombre;
            }
            Notify();
        }

        public bool Pause()
        {
            return true;
        }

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
        /// Inserts the trace action into the notification chain. It receives the current observer
        /// to forward to, and becomes the observer this action notifies.
        /// </summary>
        public void InterceptObserver(Accion_Seguimiento traceAction)
        {
            traceAction.SetObserverInterceptado(_observer);
            _observer = traceAction;
        }

        /// <summary>
        /// A condition holds when it equals the object name given in Nombre.
        /// </summary>
        public bool EvaluateCondition(string condition)
        {
            return _data.Nombre == condition;
        }
        
        #region wip
        /// <summary>
        /// Waits for a fixed update, then runs Execute in full, including its Notify.
        /// </summary>
        public IEnumerator Skip()
        {
            yield return new WaitForFixedUpdate();
            yield return Execute();
        }
        #endregion
    }
}
