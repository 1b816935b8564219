/*
 * Implements a script action that places a named avatar in the scene, with separate paths for a
 * script reset, for other clients and for the player who executes the action. Data arrives as JSON
 * through the Data setter and fills an AccionSpawnAvatarData. Configure then stores the executor
 * and an optional observer, and it must run before Execute because Notify reads both. On the
 * executor's client Execute asks AvatarSpawner to create the avatar, while other clients create
 * nothing and only hide parts of the avatar named Camarografo. Every branch of Execute ends in
 * Notify, which reports completion either to the local observer or, through an RPC, to the
 * executor.
 */
using System.Collections;
using System.Collections.Generic;
using Director.Manager;
using Newtonsoft.Json;
using Photon.Pun;
using UnityEngine;
using UnityEngine.AI;

namespace Director.Scripts
{
    public class Accion_SpawnAvatar : IAccion, IInterceptable, IObserver
    {
        /// <summary>
        /// Settings of the action, mapped to the lower-case JSON keys in the JsonProperty
        /// attributes. The constructor's argument order (avatar, genero, posicion, rotacion,
        /// escala, agilebot) must match the order in which ButtonAction.GetInfoAction passes
        /// parameter values, since they are passed by position.
        /// </summary>
        public class AccionSpawnAvatarData
        {
            /// <summary>
            /// Needed by ActionBehaviour.ExtractParameters, which creates the data class with
            /// Activator.CreateInstance and no arguments.
            /// </summary>
            public AccionSpawnAvatarData()
            {
            }

            public AccionSpawnAvatarData(string avatar, string genero, Vector3 posicion, Vector3 rotacion, Vector3 escala, string agilebot)
            {
                Avatar = avatar;
                Genero = genero;
                Posicion = posicion;
                Rotacion = rotacion;
                Escala = escala;
                Agilebot = agilebot;
            }

            [JsonProperty("avatar")]
            public string Avatar { get; set; }

            [JsonProperty("genero")]
            public string Genero { get; set; }

            [JsonProperty("posicion")]
            public Vector3 Posicion { get; set; }

            [JsonProperty("rotacion")]
            public Vector3 Rotacion { get; set; }

            [JsonProperty("escala")]
            public Vector3 Escala { get; set; }

            [JsonProperty("agilebot")]
            public string Agilebot { get; set; }
        }

        private AccionSpawnAvatarData _data;

        private Photon.Realtime.Player _executor;
        private IObserver _observer;

        public string Type => "Accion_SpawnAvatar";
        public string Key { get; set; }
        /// <summary>
        /// The setter calls ToString on the incoming value and deserializes that text, so it takes
        /// either a JSON string or a parsed JSON object whose ToString yields JSON. The getter
        /// returns the typed AccionSpawnAvatarData.
        /// </summary>
        public object Data { get => _data; set => _data = JsonConvert.DeserializeObject<AccionSpawnAvatarData>(value.ToString()); }

        public string Name => "Acción Spawn Avatar";

        public string Description => "Cree un avatar previamente creado en el avatar composer";

        public void Configure(Photon.Realtime.Player executor, IObserver observer)
        {
            _executor = executor;
            _observer = observer;
        }
        public IEnumerator Execute()
        {
            //##########################################################################################################
            // Si se está reseteando la guion, entonces por defecto se regresa los avatares a su pose inicial
            if (GuionLoader.Instance.resetting)
            {
                // On reset the avatar must already exist under the name in Avatar. Its animations
                // are cleared, and it is moved back to the stored position and rotation.
                GameObject avatarTest = GameObject.Find(_data.Avatar);
                avatarTest.GetComponent<ACTool.AnimationComposer>().ClearAnims();
                var triggerNavMeshTest = avatarTest.GetComponent<PlayerNavMesh>();
                var navmeshTest = avatarTest.GetComponent<NavMeshAgent>();
                // Both navigation components are switched off around the move so the NavMeshAgent
                // does not hold the avatar at its old navmesh position. They are switched back on
                // once the transform is set.
                triggerNavMeshTest.enabled = false;
                navmeshTest.enabled = false;
                avatarTest.transform.SetPositionAndRotation(_data.Posicion, Quaternion.Euler(_data.Rotacion));
                triggerNavMeshTest.enabled = true;
                navmeshTest.enabled = true;
                Notify();
                yield break;
            }

            //##########################################################################################################
            if ( _executor != PhotonNetwork.LocalPlayer)
            {
                // A client that is not the executor creates nothing itself. It waits 0.25 s before
                // looking the avatar up by name, so for the Camarografo case the avatar must exist
                // by then.
                yield return new WaitForSeconds(0.25f);
                if (_data.Avatar == "Camarografo")
                {
                    // The avatar named Camarografo keeps its object, but the renderers of the
                    // listed child meshes are disabled so it is not drawn. Each child is looked up
                    // by name, and every one of them must exist.
                    var cam = GameObject.Find(_data.Avatar).transform;
                    cam.Find("Wolf3D_EyeLeft")
                        .GetComponent<SkinnedMeshRenderer>().enabled = false;
                    cam.Find("Wolf3D_EyeRight")
                        .GetComponent<SkinnedMeshRenderer>().enabled = false;
                    cam.Find("Wolf3D_Head")
                        .GetComponent<SkinnedMeshRenderer>().enabled = false;
                    cam.Find("Wolf3D_Teeth")
                        .GetComponent<SkinnedMeshRenderer>().enabled = false;
                    cam.Find("Wolf3D_Body")
                        .GetComponent<SkinnedMeshRenderer>().enabled = false;
                    cam.Find("Wolf3D_Outfit_Bottom")
                        .GetComponent<SkinnedMeshRenderer>().enabled = false;
                    cam.Find("Wolf3D_Outfit_Footwear")
                        .GetComponent<SkinnedMeshRenderer>().enabled = false;
                    cam.Find("Wolf3D_Outfit_Top")
                        .GetComponent<SkinnedMeshRenderer>().enabled = false;
                    cam.Find("Wolf3D_Hair")
                        .GetComponent<SkinnedMeshRenderer>().enabled = false;
                    cam.Find("Wolf3D_Glasses")
                        .GetComponent<SkinnedMeshRenderer>().enabled = false;
                    cam.Find("Wolf3D_Facewear")
                        .GetComponent<SkinnedMeshRenderer>().enabled = false;
                }
                Notify();
                yield break;
            }
            // Only the executor spawns. If no AvatarSpawner instance exists, the call is skipped
            // and the action goes on.
            AvatarSpawner.instance?.SpawnAvatar(_data.Genero, _data.Avatar, _data.Posicion,_data.Rotacion,_data.Escala, _data.Agilebot);
            // Same hiding as in the other-client branch, applied on the executor's client after
            // the spawn call.
            if (_data.Avatar == "Camarografo")
            {
                var cam = GameObject.Find(_data.Avatar).transform;
                cam.Find("Wolf3D_EyeLeft")
                    .GetComponent<SkinnedMeshRenderer>().enabled = false;
                cam.Find("Wolf3D_EyeRight")
                    .GetComponent<SkinnedMeshRenderer>().enabled = false;
                cam.Find("Wolf3D_Head")
                    .GetComponent<SkinnedMeshRenderer>().enabled = false;
                cam.Find("Wolf3D_Teeth")
                    .GetComponent<SkinnedMeshRenderer>().enabled = false;
                cam.Find("Wolf3D_Body")
                    .GetComponent<SkinnedMeshRenderer>().enabled = false;
                cam.Find("Wolf3D_Outfit_Bottom")
                    .GetComponent<SkinnedMeshRenderer>().enabled = false;
                cam.Find("Wolf3D_Outfit_Footwear")
                    .GetComponent<SkinnedMeshRenderer>().enabled = false;
                cam.Find("Wolf3D_Outfit_Top")
                    .GetComponent<SkinnedMeshRenderer>().enabled = false;
                cam.Find("Wolf3D_Hair")
                    .GetComponent<SkinnedMeshRenderer>().enabled = false;
                cam.Find("Wolf3D_Glasses")
                    .GetComponent<SkinnedMeshRenderer>().enabled = false;
                cam.Find("Wolf3D_Facewear")
                    .GetComponent<SkinnedMeshRenderer>().enabled = false;
            }

            // The new avatar's components set themselves up in Start, on the next frame.
            yield return null;
            Notify();
        }
        
        public bool Pause()
        {
            return false;
        }
        /// <summary>
        /// Completion goes to the local observer when Configure received one. Otherwise an RPC
        /// named NotifyRPC is sent through GuionLoader.SlPv to the executor only, with the local
        /// player as its argument.
        /// </summary>
        public void Notify()
        {
            if (_observer == null)
            {
                GuionLoader.SlPv.RPC("NotifyRPC",_executor, PhotonNetwork.LocalPlayer);
                return;
            }
            _observer.Notify();
        }

        public void InterceptObserver(Accion_Seguimiento traceAction)
        {
            throw new System.NotImplementedException();
        }

        public bool EvaluateCondition(string condition)
        {
            return false;
        }

        #region wip

        public IEnumerator PreLoad()
        {
            yield break;
        }

        /// <summary>
        /// Waits for the next fixed update and then runs the full Execute, so a skipped action
        /// still spawns or resets the avatar and still notifies.
        /// </summary>
        public IEnumerator Skip()
        {
            yield return new WaitForFixedUpdate();
            yield return Execute();
        }

        #endregion

    }
}
