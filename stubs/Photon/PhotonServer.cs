// Stand-in for Photon PUN: what the Photon server would hold and send, kept in this process. The
// rooms, the answers waiting for the next frame (run from Engine.frameHooks), the objects made by
// PhotonNetwork.Instantiate, and the public hooks a test uses to act as the server: rooms made by
// other clients, remote players joining and leaving the current room, their objects arriving.
// Engine.Reset clears all of it (Engine.resetHooks).
using System;
using System.Collections.Generic;
using System.Linq;
using Photon.Realtime;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Photon.Pun
{
    public static class PhotonServer
    {
        internal static readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
        private static readonly List<(int frame, Action action)> pending = new List<(int, Action)>();
        private static readonly List<(GameObject go, Player owner)> instantiated = new List<(GameObject, Player)>();

        static PhotonServer()
        {
            Engine.frameHooks.Add(Dispatch);
            Engine.resetHooks.Add(Reset);
        }

        /// <summary>Makes sure the hooks are registered (runs the static constructor).</summary>
        internal static void Ensure() { }

        // --- Test hooks ----------------------------------------------------------------------

        /// <summary>The rooms on the server, the local client's included.</summary>
        public static IReadOnlyList<Room> Rooms => rooms.Values.ToList();

        /// <summary>A room made by another client, with remote players of these nick names (actors 1, 2…).
        /// The lobby lists only the custom properties named in options.CustomRoomPropertiesForLobby.
        /// A client in the lobby gets OnRoomListUpdate on the next frame.</summary>
        public static Room AddRoom(string name, RoomOptions options = null, params string[] playerNickNames)
        {
            if (rooms.ContainsKey(name)) throw new ArgumentException($"There is already a room named '{name}'.");
            Room r = Create(name, options);
            foreach (string nick in playerNickNames) AddPlayer(r, nick);
            ListChanged(r);
            return r;
        }

        /// <summary>The room closes (not the local client's); a client in the lobby gets it as removed on the next frame.</summary>
        public static void RemoveRoom(string name)
        {
            if (!rooms.TryGetValue(name, out Room r)) throw new ArgumentException($"There is no room named '{name}'.");
            if (ReferenceEquals(r, PhotonNetwork.room)) throw new InvalidOperationException("The local client is in that room.");
            rooms.Remove(name);
            ListChanged(r);
        }

        /// <summary>A remote player joins the local client's room. It is returned at once; on the next
        /// frame it is in the room's Players (PlayerCount, PlayerList) and OnPlayerEnteredRoom is raised.</summary>
        public static Player PlayerJoins(string nickName)
        {
            Room r = PhotonNetwork.room;
            if (r == null || PhotonNetwork.leaving) throw new InvalidOperationException("The local client is not in a room.");
            if (!r.IsOpen || r.MaxPlayers > 0 && r.PlayerCount >= r.MaxPlayers) throw new InvalidOperationException($"Room '{r.Name}' is closed or full.");
            var p = new Player(r.nextActor++, nickName, false) { room = r };
            Later(() =>
            {
                r.Players[p.ActorNumber] = p;
                if (ReferenceEquals(PhotonNetwork.room, r)) Raise(c => c.OnPlayerEnteredRoom(p));
                else ListChanged(r);
            });
            return p;
        }

        /// <summary>A remote player leaves its room. On the next frame it is out of Players; if it is the
        /// local client's room, its objects are destroyed when the room has CleanupCacheOnLeave (else the
        /// master client, the local one, controls them) and OnPlayerLeftRoom is raised.</summary>
        public static void PlayerLeaves(Player player)
        {
            if (player == null || player.IsLocal) throw new ArgumentException("Only a remote player can be made to leave; use PhotonNetwork.LeaveRoom.");
            Room r = player.room ?? throw new ArgumentException($"{player} is in no room.");
            Later(() =>
            {
                if (!r.Players.TryGetValue(player.ActorNumber, out Player p) || !ReferenceEquals(p, player)) return;
                r.Players.Remove(player.ActorNumber);
                if (ReferenceEquals(PhotonNetwork.room, r))
                {
                    if (r.cleanupCacheOnLeave) DestroyInstantiated(player);
                    Raise(c => c.OnPlayerLeftRoom(player));
                }
                if (r.Players.Count == 0) rooms.Remove(r.Name);
                ListChanged(r);
            });
        }

        /// <summary>An object a remote player in the local client's room instantiated (as PhotonNetwork.Instantiate
        /// on its client): its views are owned by that player, so IsMine is false here.</summary>
        public static GameObject InstantiateFor(Player owner, string prefabName, Vector3 position, Quaternion rotation, object[] data = null)
        {
            Room r = PhotonNetwork.room;
            if (r == null || owner == null || !r.Players.Values.Any(p => ReferenceEquals(p, owner)))
                throw new InvalidOperationException($"{owner} is not in the local client's room (a player who just joined is there on the next frame).");
            return Spawn(owner, prefabName, position, rotation, data);
        }

        // --- Internals -----------------------------------------------------------------------

        internal static Room Create(string name, RoomOptions options)
        {
            var r = new Room(name, options);
            rooms[name] = r;
            return r;
        }

        private static Player AddPlayer(Room r, string nick)
        {
            var p = new Player(r.nextActor++, nick, false) { room = r };
            r.Players[p.ActorNumber] = p;
            return p;
        }

        /// <summary>Runs the action on the next frame, as an answer from the server.</summary>
        internal static void Later(Action action) => pending.Add((Time.frameCount, action));

        private static void Dispatch()
        {
            int frame = Time.frameCount;
            var due = pending.Where(p => p.frame < frame).ToList();
            pending.RemoveAll(p => p.frame < frame);
            foreach (var p in due)
            {
                try
                {
                    p.action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>Calls the callback on every enabled MonoBehaviourPunCallbacks; an exception is logged and the others still get it.</summary>
        internal static void Raise(Action<MonoBehaviourPunCallbacks> callback)
        {
            MonoBehaviourPunCallbacks.targets.RemoveAll(t => !t);
            foreach (MonoBehaviourPunCallbacks t in MonoBehaviourPunCallbacks.targets.ToList())
            {
                if (!t || !t.isActiveAndEnabled) continue;
                try
                {
                    callback(t);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>A client in the lobby is sent the room's new entry on the next frame.</summary>
        internal static void ListChanged(Room r)
        {
            if (!r.IsVisible) return;
            Later(() =>
            {
                if (!PhotonNetwork.inLobby) return;
                bool gone = !rooms.TryGetValue(r.Name, out Room now) || !ReferenceEquals(now, r);
                var list = new List<RoomInfo> { r.ListEntry(gone) };
                Raise(c => c.OnRoomListUpdate(list));
            });
        }

        /// <summary>Instantiates the prefab inactive, sets up its PhotonViews, then activates it so its scripts wake with them ready.</summary>
        internal static GameObject Spawn(Player owner, string prefabName, Vector3 position, Quaternion rotation, object[] data)
        {
            GameObject prefab = Resources.Load<GameObject>(prefabName);
            if (prefab == null)
            {
                Debug.LogError($"Failed to Instantiate prefab: {prefabName}. Verify the Prefab is in a Resources folder.");
                return null;
            }
            if (prefab.GetComponentsInChildren<PhotonView>(true).Length == 0)
            {
                Debug.LogError($"Failed to Instantiate prefab: {prefabName}. It has no PhotonView.");
                return null;
            }
            bool active = prefab.activeSelf;
            GameObject go;
            prefab.SetActive(false); // a prefab is outside the scene: this only sets the flag the copy gets
            try
            {
                go = Object.Instantiate(prefab, position, rotation);
            }
            finally
            {
                prefab.SetActive(active);
            }
            foreach (PhotonView view in go.GetComponentsInChildren<PhotonView>(true))
                view.Setup(PhotonView.NewId(owner.ActorNumber), owner, data);
            instantiated.RemoveAll(e => !e.go);
            instantiated.Add((go, owner));
            if (active) go.SetActive(true);
            return go;
        }

        /// <summary>Destroys the instantiated objects of that owner (all when null).</summary>
        internal static void DestroyInstantiated(Player owner)
        {
            foreach (var (go, o) in instantiated.ToList())
            {
                if (owner != null && !ReferenceEquals(o, owner)) continue;
                Forget(go);
                if (!go) continue;
                foreach (PhotonView v in go.GetComponentsInChildren<PhotonView>(true)) v.Unregister();
                Object.Destroy(go);
            }
        }

        internal static void Forget(GameObject go) => instantiated.RemoveAll(e => ReferenceEquals(e.go, go));

        private static void Reset()
        {
            rooms.Clear();
            pending.Clear();
            instantiated.Clear();
            MonoBehaviourPunCallbacks.targets.Clear();
            PhotonView.ResetViews();
            PhotonNetwork.ResetClient();
        }
    }
}
