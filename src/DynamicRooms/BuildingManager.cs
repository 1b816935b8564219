using System;
using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;

namespace ProcessTeam.DynamicRooms.BuildingManager
{
    /// <summary>
    /// Builds and edits buildings in the scene; it sits on the object tagged "BuildingManager".
    /// Layout, in the building's local space (origin at one corner, width along x, depth along z):
    /// building "id" is a child of this object at the given position; floor n is its child "Floor{n}" at height
    /// n * floorHeight, with a "Ground" slab whose top is the floor's y = 0 and four walls "Wall_0".."Wall_3".
    /// Wall_0 runs along x at z = 0, Wall_1 along z at x = width, Wall_2 back along x at z = depth and Wall_3 back
    /// along z at x = 0. In a wall's local space x runs along it from 0 to its length, y goes up and -z points out of
    /// the building. A wall is made of "Panel_{k}" cubes that leave gaps for its doors ("Door_{k}"); windows
    /// ("Window_{k}") are laid on its outer face. Objects are children of the floor.
    /// When this object has a PhotonView and the game is in a room, every change is sent as a buffered RPC, so all
    /// clients, and those that join later, build the same; otherwise it is built only here.
    /// </summary>
    public class BuildingManager : MonoBehaviour
    {
        public float floorHeight = 3f;
        public float wallThickness = 0.1f;
        // Width of a door opening when the door prefab has no PrefabInfo
        public float doorWidth = 1f;

        private const string FloorPrefix = "Floor";
        private const string WallPrefix = "Wall_";
        private const string PanelPrefix = "Panel_";
        private const string DoorPrefix = "Door_";
        private const string WindowPrefix = "Window_";
        private const string GroundName = "Ground";

        /// <summary>
        /// Spanish words the chatbot may use for a part in changeMaterialAt, mapped to the part names used here.
        /// </summary>
        private static readonly Dictionary<string, string> PartAliases =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                {"pared", WallPrefix}, {"paredes", WallPrefix},
                {"piso", GroundName}, {"suelo", GroundName},
                {"puerta", DoorPrefix}, {"puertas", DoorPrefix},
                {"ventana", WindowPrefix}, {"ventanas", WindowPrefix}
            };

        private class Building
        {
            public Transform root;
            public string tipo;
            public float ancho;
            public float largo;
        }

        private readonly Dictionary<string, Building> _buildings = new Dictionary<string, Building>();
        private PhotonView _pv;

        /// <summary>
        /// Creates the building "id" at posicion, ancho wide (x) and largo deep (z), with no floors yet. An older
        /// building with the same id is replaced. tipo names a Material in Resources used for floors whose room
        /// type has none.
        /// </summary>
        public void createBuilding(Vector3 posicion, string id, string tipo, float ancho, float largo)
        {
            if (!SendToAll(nameof(CreateBuildingRPC), posicion, id, tipo, ancho, largo))
                CreateBuildingRPC(posicion, id, tipo, ancho, largo);
        }

        /// <summary>
        /// Adds floor piso (ground and four walls) to the building, replacing one with that number. tipo names a
        /// Material in Resources for its parts; without one the building's type is tried.
        /// </summary>
        public void addFloorAt(string id, int piso, string tipo)
        {
            if (!SendToAll(nameof(AddFloorRPC), id, piso, tipo))
                AddFloorRPC(id, piso, tipo);
        }

        /// <summary>
        /// Puts the Material loaded from Resources at materialName on every part of floor piso whose name starts
        /// with tipoObjeto, ignoring case: "Wall" paints the four walls, "Wall_2" one, "Ground" the slab, an object's
        /// name that object. "pared", "piso", "puerta" and "ventana" are accepted too. Doors and windows keep their
        /// own material when their wall is painted.
        /// </summary>
        public void changeMaterialAt(string id, int piso, string tipoObjeto, string materialName)
        {
            if (!SendToAll(nameof(ChangeMaterialRPC), id, piso, tipoObjeto, materialName))
                ChangeMaterialRPC(id, piso, tipoObjeto, materialName);
        }

        /// <summary>
        /// Places the prefab loaded from Resources at prefabName on floor piso, named nombreObjeto, centred at (x, z)
        /// from the building's corner, turned rotacion degrees around y and scaled per axis (0 keeps the prefab's).
        /// The object's PrefabInfo footprint is kept inside the walls.
        /// </summary>
        public void addObjectToBuilding(string id, string nombreObjeto, float x, float z, float rotacion,
            float escalaX, float escalaY, float escalaZ, string prefabName, int piso)
        {
            if (!SendToAll(nameof(AddObjectRPC), id, nombreObjeto, x, z, rotacion, escalaX, escalaY, escalaZ, prefabName, piso))
                AddObjectRPC(id, nombreObjeto, x, z, rotacion, escalaX, escalaY, escalaZ, prefabName, piso);
        }

        /// <summary>
        /// Lays the prefab at prefabPath, scaled to ancho by alto, on the outer face of wall pared of floor piso,
        /// centred x along the wall and y above the floor, kept inside the wall. pared is the wall's index, alone or at
        /// the end of a name ("2", "Wall_2").
        /// </summary>
        public void addWindowAt(string id, int piso, string pared, string prefabPath, float x, float y, float ancho, float alto)
        {
            if (!SendToAll(nameof(AddWindowRPC), id, piso, pared, prefabPath, x, y, ancho, alto))
                AddWindowRPC(id, piso, pared, prefabPath, x, y, ancho, alto);
        }

        /// <summary>
        /// Sets the prefab at prefabPath, floor to ceiling, centred x along wall pared of floor piso, and opens the
        /// wall there. The opening is the prefab's PrefabInfo xSize wide, or doorWidth without one.
        /// </summary>
        public void addDoorAt(string id, int piso, string pared, string prefabPath, float x)
        {
            if (!SendToAll(nameof(AddDoorRPC), id, piso, pared, prefabPath, x))
                AddDoorRPC(id, piso, pared, prefabPath, x);
        }

        [PunRPC]
        public void CreateBuildingRPC(Vector3 posicion, string id, string tipo, float ancho, float largo)
        {
            if (string.IsNullOrEmpty(id) || ancho <= 0 || largo <= 0)
            {
                Debug.LogError($"Building '{id}' needs an id and a positive size, got {ancho} x {largo}");
                return;
            }

            if (_buildings.TryGetValue(id, out var older) && older.root != null)
                Remove(older.root);

            var root = new GameObject(id).transform;
            root.SetParent(transform, false);
            root.position = posicion;
            _buildings[id] = new Building {root = root, tipo = tipo, ancho = ancho, largo = largo};
        }

        [PunRPC]
        public void AddFloorRPC(string id, int piso, string tipo)
        {
            if (!TryGetBuilding(id, out var building)) return;

            var older = building.root.Find(FloorPrefix + piso);
            if (older != null)
                Remove(older);

            var floor = new GameObject(FloorPrefix + piso).transform;
            floor.SetParent(building.root, false);
            floor.localPosition = new Vector3(0, piso * floorHeight, 0);

            var material = LoadTypeMaterial(tipo);
            if (material == null)
                material = LoadTypeMaterial(building.tipo);

            var ground = CreateCube(GroundName, floor,
                new Vector3(building.ancho / 2, -wallThickness / 2, building.largo / 2),
                new Vector3(building.ancho, wallThickness, building.largo));
            if (material != null)
                ground.GetComponent<Renderer>().sharedMaterial = material;

            for (int i = 0; i < 4; i++)
            {
                var wall = new GameObject(WallPrefix + i).transform;
                wall.SetParent(floor, false);
                wall.localPosition = WallStart(building, i);
                wall.localRotation = Quaternion.Euler(0, WallAngle(i), 0);
                BuildWall(building, wall, i, material);
            }
        }

        [PunRPC]
        public void ChangeMaterialRPC(string id, int piso, string tipoObjeto, string materialName)
        {
            if (!TryGetFloor(id, piso, out _, out var floor)) return;
            if (string.IsNullOrEmpty(tipoObjeto))
            {
                Debug.LogError($"No part given to change the material of floor {piso} of '{id}'");
                return;
            }

            var material = Resources.Load<Material>(materialName);
            if (material == null)
            {
                Debug.LogError($"Material '{materialName}' not found in Resources");
                return;
            }

            var prefix = PartAliases.TryGetValue(tipoObjeto, out var alias) ? alias : tipoObjeto;
            var renderers = new HashSet<Renderer>();
            foreach (var part in floor.GetComponentsInChildren<Transform>())
            {
                if (part == floor || !part.name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) continue;
                foreach (var renderer in part.GetComponentsInChildren<Renderer>())
                {
                    if (!IsOnOtherPart(renderer.transform, part))
                        renderers.Add(renderer);
                }
            }

            if (renderers.Count == 0)
            {
                Debug.LogWarning($"Floor {piso} of '{id}' has no part named '{tipoObjeto}'");
                return;
            }

            foreach (var renderer in renderers)
            {
                var materials = renderer.sharedMaterials;
                for (int i = 0; i < materials.Length; i++)
                    materials[i] = material;
                renderer.sharedMaterials = materials;
            }
        }

        [PunRPC]
        public void AddObjectRPC(string id, string nombreObjeto, float x, float z, float rotacion,
            float escalaX, float escalaY, float escalaZ, string prefabName, int piso)
        {
            if (!TryGetFloor(id, piso, out var building, out var floor)) return;
            var prefab = LoadPrefab(prefabName);
            if (prefab == null) return;

            var scale = new Vector3(OrOne(escalaX), OrOne(escalaY), OrOne(escalaZ));

            // The footprint turned by rotacion: half of its extent along the building's x and z.
            var info = prefab.GetComponent<PrefabInfo>();
            float sizeX = info != null ? info.xSize * Mathf.Abs(scale.x) : 0;
            float sizeZ = info != null ? info.zSize * Mathf.Abs(scale.z) : 0;
            float cos = Mathf.Abs(Mathf.Cos(rotacion * Mathf.Deg2Rad));
            float sin = Mathf.Abs(Mathf.Sin(rotacion * Mathf.Deg2Rad));
            float halfX = (cos * sizeX + sin * sizeZ) / 2;
            float halfZ = (sin * sizeX + cos * sizeZ) / 2;

            var instance = Instantiate(prefab, floor);
            instance.name = string.IsNullOrEmpty(nombreObjeto) ? prefab.name : nombreObjeto;
            instance.transform.localPosition = new Vector3(KeepInside(x, halfX, building.ancho), 0,
                KeepInside(z, halfZ, building.largo));
            instance.transform.localRotation = Quaternion.Euler(0, rotacion, 0);
            instance.transform.localScale = Vector3.Scale(prefab.transform.localScale, scale);
        }

        [PunRPC]
        public void AddWindowRPC(string id, int piso, string pared, string prefabPath, float x, float y, float ancho, float alto)
        {
            if (!TryGetWall(id, piso, pared, out var building, out var wall, out var index)) return;
            if (ancho <= 0 || alto <= 0)
            {
                Debug.LogError($"A window needs a positive size, got {ancho} x {alto}");
                return;
            }

            var prefab = LoadPrefab(prefabPath);
            if (prefab == null) return;

            float length = WallLength(building, index);
            ancho = Mathf.Min(ancho, length);
            alto = Mathf.Min(alto, floorHeight);

            var window = Instantiate(prefab, wall);
            window.name = WindowPrefix + CountChildren(wall, WindowPrefix);
            window.transform.localPosition = new Vector3(KeepInside(x, ancho / 2, length),
                KeepInside(y, alto / 2, floorHeight), -wallThickness);
            window.transform.localRotation = Quaternion.identity;
            window.transform.localScale = new Vector3(ancho, alto, 1);
        }

        [PunRPC]
        public void AddDoorRPC(string id, int piso, string pared, string prefabPath, float x)
        {
            if (!TryGetWall(id, piso, pared, out var building, out var wall, out var index)) return;
            var prefab = LoadPrefab(prefabPath);
            if (prefab == null) return;

            float length = WallLength(building, index);
            var info = prefab.GetComponent<PrefabInfo>();
            float width = Mathf.Min(info != null ? info.xSize : doorWidth, length);

            var door = Instantiate(prefab, wall);
            door.name = DoorPrefix + CountChildren(wall, DoorPrefix);
            door.transform.localPosition = new Vector3(KeepInside(x, width / 2, length), floorHeight / 2, 0);
            door.transform.localRotation = Quaternion.identity;
            door.transform.localScale = new Vector3(width, floorHeight, 1);

            BuildWall(building, wall, index, null);
        }

        /// <summary>
        /// Sends the call to every client, this one included; false when there is no room or PhotonView to send it
        /// through, and the caller then builds only here.
        /// </summary>
        private bool SendToAll(string method, params object[] parameters)
        {
            if (_pv == null)
                _pv = GetComponent<PhotonView>();
            if (_pv == null || !PhotonNetwork.InRoom)
                return false;
            _pv.RPC(method, RpcTarget.AllBuffered, parameters);
            return true;
        }

        private bool TryGetBuilding(string id, out Building building)
        {
            if (id != null && _buildings.TryGetValue(id, out building) && building.root != null)
                return true;
            building = null;
            Debug.LogError($"There is no building '{id}'");
            return false;
        }

        private bool TryGetFloor(string id, int piso, out Building building, out Transform floor)
        {
            floor = null;
            if (!TryGetBuilding(id, out building)) return false;
            floor = building.root.Find(FloorPrefix + piso);
            if (floor != null) return true;
            Debug.LogError($"Building '{id}' has no floor {piso}");
            return false;
        }

        private bool TryGetWall(string id, int piso, string pared, out Building building, out Transform wall, out int index)
        {
            wall = null;
            index = WallIndex(pared);
            if (!TryGetFloor(id, piso, out building, out var floor)) return false;
            if (index < 0 || index > 3)
            {
                Debug.LogError($"'{pared}' is not a wall; walls are 0 to 3");
                return false;
            }

            wall = floor.Find(WallPrefix + index);
            return wall != null;
        }

        /// <summary>
        /// The number at the end of pared: "2", "Wall_2" and "pared2" give 2; -1 when there is none.
        /// </summary>
        private static int WallIndex(string pared)
        {
            if (string.IsNullOrEmpty(pared)) return -1;
            int start = pared.Length;
            while (start > 0 && char.IsDigit(pared[start - 1]))
                start--;
            if (start == pared.Length) return -1;
            return int.TryParse(pared.Substring(start), out var index) ? index : -1;
        }

        private static float WallLength(Building building, int index)
        {
            return index % 2 == 0 ? building.ancho : building.largo;
        }

        private static Vector3 WallStart(Building building, int index)
        {
            switch (index)
            {
                case 0: return Vector3.zero;
                case 1: return new Vector3(building.ancho, 0, 0);
                case 2: return new Vector3(building.ancho, 0, building.largo);
                default: return new Vector3(0, 0, building.largo);
            }
        }

        /// <summary>
        /// Turns the wall's local x onto its side: -90 degrees makes x run along +z, 180 along -x, 90 along -z.
        /// </summary>
        private static float WallAngle(int index)
        {
            switch (index)
            {
                case 0: return 0;
                case 1: return -90;
                case 2: return 180;
                default: return 90;
            }
        }

        /// <summary>
        /// Rebuilds the wall's panels so they fill its length except the openings of its doors. New panels get
        /// material, or, when it is null, the one the old panels had.
        /// </summary>
        private void BuildWall(Building building, Transform wall, int index, Material material)
        {
            var openings = new List<Vector2>();
            var oldPanels = new List<Transform>();
            foreach (Transform child in wall)
            {
                if (child.name.StartsWith(DoorPrefix))
                {
                    float half = child.localScale.x / 2;
                    openings.Add(new Vector2(child.localPosition.x - half, child.localPosition.x + half));
                }
                else if (child.name.StartsWith(PanelPrefix))
                {
                    oldPanels.Add(child);
                }
            }

            foreach (var panel in oldPanels)
            {
                if (material == null)
                    material = panel.GetComponent<Renderer>().sharedMaterial;
                Remove(panel);
            }

            openings.Sort((a, b) => a.x.CompareTo(b.x));
            float length = WallLength(building, index);
            float from = 0;
            int count = 0;
            foreach (var opening in openings)
            {
                if (opening.x > from)
                    CreatePanel(wall, count++, from, opening.x, material);
                from = Mathf.Max(from, opening.y);
            }

            if (length > from)
                CreatePanel(wall, count, from, length, material);
        }

        private void CreatePanel(Transform wall, int number, float from, float to, Material material)
        {
            var panel = CreateCube(PanelPrefix + number, wall,
                new Vector3((from + to) / 2, floorHeight / 2, 0),
                new Vector3(to - from, floorHeight, wallThickness));
            if (material != null)
                panel.GetComponent<Renderer>().sharedMaterial = material;
        }

        private static GameObject CreateCube(string name, Transform parent, Vector3 localPosition, Vector3 localScale)
        {
            var cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
            cube.name = name;
            cube.transform.SetParent(parent, false);
            cube.transform.localPosition = localPosition;
            cube.transform.localRotation = Quaternion.identity;
            cube.transform.localScale = localScale;
            return cube;
        }

        /// <summary>
        /// Detaches before destroying, because Destroy waits for the end of the frame and lookups by name in the
        /// meantime must not find the old object.
        /// </summary>
        private static void Remove(Transform old)
        {
            old.SetParent(null);
            Destroy(old.gameObject);
        }

        /// <summary>
        /// True when the renderer belongs to a door or window set on part, so painting a wall leaves them alone.
        /// </summary>
        private static bool IsOnOtherPart(Transform rendererTransform, Transform part)
        {
            for (var t = rendererTransform; t != null && t != part; t = t.parent)
            {
                if (t.name.StartsWith(DoorPrefix) || t.name.StartsWith(WindowPrefix))
                    return true;
            }

            return false;
        }

        private static int CountChildren(Transform parent, string prefix)
        {
            int count = 0;
            foreach (Transform child in parent)
            {
                if (child.name.StartsWith(prefix))
                    count++;
            }

            return count;
        }

        /// <summary>
        /// Moves a centre so that half on each side stays within 0..length; centred when it does not fit.
        /// </summary>
        private static float KeepInside(float centre, float half, float length)
        {
            if (half * 2 >= length) return length / 2;
            return Mathf.Clamp(centre, half, length - half);
        }

        private static float OrOne(float value)
        {
            return value != 0 ? value : 1;
        }

        private static Material LoadTypeMaterial(string tipo)
        {
            return string.IsNullOrEmpty(tipo) ? null : Resources.Load<Material>(tipo);
        }

        private static GameObject LoadPrefab(string path)
        {
            var prefab = string.IsNullOrEmpty(path) ? null : Resources.Load<GameObject>(path);
            if (prefab == null)
                Debug.LogError($"Prefab '{path}' not found in Resources");
            return prefab;
        }
    }
}
