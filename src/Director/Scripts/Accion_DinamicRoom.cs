/*
 * Carries out one building step of a script: the JSON in Data selects an operation by its accion
 * field and supplies the arguments for a BuildingManager found in the scene. Configure must run
 * before Execute. It stores the executing player and the observer, and only the executor's client
 * looks up the BuildingManager. In Execute the executor applies the operation, while other clients
 * only rebuild the navigation mesh when asked. Every path ends in Notify, which reports either to
 * the observer or by RPC back to the executor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Photon.Pun;
using Newtonsoft.Json;
using UnityEngine;
using Photon.Realtime;
using Hashtable = System.Collections.Hashtable;
using ProcessTeam.DynamicRooms.BuildingManager;
using UnityEngine.AI;
using Director.Manager;

namespace Director.Scripts
{
    public class Accion_DinamicRoom : IAccion, IInterceptable, IObserver
    {
        public string Type => "Accion_DinamicRoom";
        public string Key { get; set; }
        
        public object Data
        {
            get => _data;
            // Any object is accepted and its ToString text is parsed as JSON. Keys follow the
            // JsonProperty names, so parX fills UbicacionX.
            set => _data = JsonConvert.DeserializeObject<AccionDinamicRoomData>(value.ToString());
        }
        
        public string Name => "Acción Dynamic Rooms";
        public string Description => "Brinde la información necesaria para generar una nueva habitación";

        /// <summary>
        /// One argument bag serves every operation. Each case in Execute reads only the fields it
        /// needs, and absent keys keep their default of null or zero.
        /// </summary>
        public class AccionDinamicRoomData
        {
            public AccionDinamicRoomData(){}
            public AccionDinamicRoomData(string accion, string tipoObjeto, string nombreObjeto, string room, int piso, string pared, float ubicacionX, float ubicacionZ, float rotacion, float escalaX, float escalaY, float escalaZ)
            {
                Accion = accion;
                TipoObjeto = tipoObjeto;
                NombreObjeto = nombreObjeto;
                Room = room;
                Piso = piso;
                Pared = pared;
                UbicacionX = ubicacionX;
                UbicacionZ = ubicacionZ;
                Rotacion = rotacion;
                EscalaX = escalaX;
                EscalaY = escalaY;
                EscalaZ = escalaZ;
            }
            
            [JsonProperty("accion")] public string Accion { get; set; }
            [JsonProperty("tipoObjeto")] public string TipoObjeto { get; set; }
            [JsonProperty("nombreObjeto")] public string NombreObjeto { get; set; }
            [JsonProperty("room")] public string Room { get; set; }
            [JsonProperty("piso")] public int Piso { get; set; }
            [JsonProperty("pared")] public string Pared { get; set; }
            /// <summary>
            /// Position on the ground plane. The JSON keys are parX and parZ, not the property
            /// names.
            /// </summary>
            [JsonProperty("parX")] public float UbicacionX { get; set; }
            [JsonProperty("parZ")] public float UbicacionZ { get; set; }
            [JsonProperty("rotacion")] public float Rotacion { get; set; }
            [JsonProperty("escalaX")] public float EscalaX { get; set; }
            [JsonProperty("escalaY")] public float EscalaY { get; set; }
            [JsonProperty("escalaZ")] public float EscalaZ { get; set; }
        }
        
        private AccionDinamicRoomData _data;
        /// <summary>
        /// Set only on the executor's client. It stays null on other clients and when no object
        /// tagged BuildingManager exists.
        /// </summary>
        private BuildingManager _buildingManager;
        private Player _executor;
        private IObserver _observer;
        
        public IEnumerator PreLoad()
        {
            yield break;
        }

        public void Configure(Player executor, IObserver observer)
        {
            _executor = executor;
            _observer = observer;
            if (_executor != PhotonNetwork.LocalPlayer)
                return;
            var buildObject = GameObject.FindGameObjectWithTag("BuildingManager");
            // Unity's bool test treats a missing or destroyed object as false, so the component
            // lookup is skipped and the field stays null.
            _buildingManager = buildObject ? buildObject.GetComponent<BuildingManager>() : null;
        }

        public IEnumerator Execute()
        {
            // While the script loader is resetting, the step builds nothing and only reports
            // completion.
            if (GuionLoader.Instance.resetting)
            {
                Notify();
                yield break;
            }
            
            // Non-executor clients apply no building change themselves. For UpdateNavMesh each one
            // still rebuilds its own navigation mesh, so the rebuild happens on every client and
            // not only on the executor's.
            if (_executor != PhotonNetwork.LocalPlayer)
            {
                if (_data.Accion == "UpdateNavMesh")
                    GameObject.Find("PlayGuion").GetComponent<NavMeshSurface>().BuildNavMesh();
                yield return new WaitForSeconds(0.1f);
                Notify();
                yield break;
            }

            // An unknown or empty accion value matches no case and falls through to the wait and
            // Notify below, so the step completes without effect.
            switch (_data.Accion)
            {
                case "CrearBuilding":
                    // The three scale values form the building's size vector. The name, type and
                    // ground position follow.
                    _buildingManager.createBuilding(new Vector3(_data.EscalaX, _data.EscalaY, _data.EscalaZ),
                        _data.NombreObjeto, _data.TipoObjeto, _data.UbicacionX, _data.UbicacionZ);
                    break;
                case "CrearRoom":
                    _buildingManager.addFloorAt(_data.Room, _data.Piso, _data.TipoObjeto);
                    break;
                case "CambiarMaterial":
                    _buildingManager.changeMaterialAt(_data.Room, _data.Piso, _data.TipoObjeto, _data.NombreObjeto);
                    break;
                case "CrearObjeto":
                    _buildingManager.addObjectToBuilding(_data.Room, _data.TipoObjeto,
                        _data.UbicacionX, _data.UbicacionZ, _data.Rotacion,
                        _data.EscalaX, _data.EscalaY, _data.EscalaZ, 
                        _data.NombreObjeto, _data.Piso);
                    break;
                case "UpdateNavMesh":
                    GameObject.Find("PlayGuion").GetComponent<NavMeshSurface>().BuildNavMesh();
                    break;
                case "CrearVentana":
                    // Windows always use the same prefab path. The wall comes from Pared, and the
                    // position and the first two scale values are passed on as given.
                    _buildingManager.addWindowAt(_data.Room, _data.Piso, _data.Pared, "Prefabs/EstructurasRoom/VentanaQuad",
                        _data.UbicacionX, _data.UbicacionZ, _data.EscalaX, _data.EscalaY);
                    break;
                case "CrearPuerta":
                    // Doors take only UbicacionX. The other coordinates and all scales are ignored
                    // in this case.
                    _buildingManager.addDoorAt(_data.Room, _data.Piso, _data.Pared,
                        "Prefabs/EstructurasRoom/ParedConPuertaQuad", 
                        _data.UbicacionX);
                    break;
            }
            
            yield return new WaitForSeconds(0.1f);
            
            Notify();
        }

        /// <summary>
        /// Pausing is not supported: the call changes nothing and always reports not paused.
        /// </summary>
        public bool Pause()
        {
            return false;
        }

        /// <summary>
        /// With no observer, completion goes by RPC to the executor's client, with the local player
        /// as argument. Otherwise the observer is called directly.
        /// </summary>
        public void Notify()
        {
            if (_observer == null)
                GuionLoader.SlPv.RPC("NotifyRPC", _executor, PhotonNetwork.LocalPlayer);
            else
                _observer.Notify();
        }

        /// <summary>
        /// Left empty, so a tracking action never takes over this step's observer.
        /// </summary>
        public void InterceptObserver(Accion_Seguimiento traceAction){}

        /// <summary>
        /// Never matches any condition.
        /// </summary>
        public bool EvaluateCondition(string condition)
        {
            return false;
        }

        /// <summary>
        /// Skipping runs the full operation, so the building change still happens.
        /// </summary>
        public IEnumerator Skip()
        {
            yield return Execute();
        }
    }
}
