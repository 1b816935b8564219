// Stand-in for Photon PUN's PhotonNetwork: one local client and no server. Connecting, the lobby and
// rooms answer as the server would, on the next frames of the engine stand-in's loop, through the
// callbacks of every enabled MonoBehaviourPunCallbacks. Rooms live in PhotonServer, which also has
// the hooks a test uses to make other players come and go.
using System;
using System.Linq;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Photon.Pun
{
    public static class PhotonNetwork
    {
        internal const short GameIdAlreadyExists = 32766, GameFull = 32765, GameClosed = 32764, GameDoesNotExist = 32758;

        internal static bool connected;     // ConnectUsingSettings called, no disconnect since
        internal static bool onMaster;      // connected to the master server and not in a room
        internal static bool busy;          // an operation is waiting for its answer
        internal static bool inLobby;
        internal static bool leaving;
        internal static Room room;
        internal static int session;        // changes on Disconnect, so answers to a former connection are dropped

        static PhotonNetwork() => PhotonServer.Ensure();

        public static Player LocalPlayer { get; private set; } = new Player(-1, "", true);
        public static string NickName { get => LocalPlayer.NickName; set => LocalPlayer.NickName = value; }
        public static bool AutomaticallySyncScene { get; set; }

        /// <summary>True from ConnectUsingSettings (connecting included) until the disconnect is done.</summary>
        public static bool IsConnected => connected;
        public static bool InLobby => inLobby;
        /// <summary>False as soon as LeaveRoom is called.</summary>
        public static bool InRoom => room != null && !leaving;
        /// <summary>The only client is the master of its room.</summary>
        public static bool IsMasterClient => InRoom;
        public static Room CurrentRoom => room;

        public static Player[] PlayerList => room == null ? new Player[0] : room.Players.Values.OrderBy(p => p.ActorNumber).ToArray();
        public static Player[] PlayerListOthers => PlayerList.Where(p => !p.IsLocal).ToArray();

        internal static void ResetClient()
        {
            connected = onMaster = busy = inLobby = leaving = false;
            room = null;
            session++;
            LocalPlayer = new Player(-1, "", true);
            AutomaticallySyncScene = false;
        }

        // --- Connection ----------------------------------------------------------------------

        /// <summary>OnConnectedToMaster follows on the next frame.</summary>
        public static bool ConnectUsingSettings()
        {
            if (connected)
            {
                Debug.LogWarning("ConnectUsingSettings() failed: the client is already connected or connecting.");
                return false;
            }
            connected = true;
            int s = session;
            PhotonServer.Later(() =>
            {
                if (s != session) return;
                onMaster = true;
                PhotonServer.Raise(c => c.OnConnectedToMaster());
            });
            return true;
        }

        /// <summary>Leaves the room if in one (OnLeftRoom), then OnDisconnected on the next frame.</summary>
        public static void Disconnect()
        {
            if (!connected) return;
            session++;
            onMaster = false;
            busy = true;
            int s = session;
            PhotonServer.Later(() =>
            {
                if (s != session) return;
                if (room != null)
                {
                    LeaveNow();
                    PhotonServer.Raise(c => c.OnLeftRoom());
                }
                connected = busy = inLobby = false;
                PhotonServer.Raise(c => c.OnDisconnected(DisconnectCause.DisconnectByClientLogic));
            });
        }

        /// <summary>Whether an operation on the master server (lobby, rooms) can be sent now.</summary>
        private static bool CanSend(string operation)
        {
            if (onMaster && !busy && room == null) return true;
            Debug.LogError($"{operation} failed: the client is not connected to the master server and ready " +
                           $"(connected: {connected}, in room: {room != null}, waiting for an answer: {busy}).");
            return false;
        }

        // --- Lobby and rooms -----------------------------------------------------------------

        /// <summary>OnJoinedLobby, then OnRoomListUpdate with the visible rooms, on the next frame.</summary>
        public static bool JoinLobby()
        {
            if (!CanSend("JoinLobby")) return false;
            busy = true;
            int s = session;
            PhotonServer.Later(() =>
            {
                if (s != session) return;
                busy = false;
                inLobby = true;
                PhotonServer.Raise(c => c.OnJoinedLobby());
                var list = PhotonServer.rooms.Values.Where(r => r.IsVisible).Select(r => r.ListEntry(false)).ToList();
                PhotonServer.Raise(c => c.OnRoomListUpdate(list));
            });
            return true;
        }

        /// <summary>OnCreatedRoom and OnJoinedRoom, or OnCreateRoomFailed when a room of that name exists.</summary>
        public static bool CreateRoom(string roomName, RoomOptions roomOptions = null, TypedLobby typedLobby = null)
        {
            if (!CanSend("CreateRoom")) return false;
            roomName ??= Guid.NewGuid().ToString();
            return Send(() =>
            {
                if (PhotonServer.rooms.ContainsKey(roomName))
                    PhotonServer.Raise(c => c.OnCreateRoomFailed(GameIdAlreadyExists, "A game with the specified id already exist."));
                else
                    Enter(PhotonServer.Create(roomName, roomOptions), true);
            });
        }

        /// <summary>OnJoinedRoom, or OnJoinRoomFailed when the room does not exist, is closed or full.</summary>
        public static bool JoinRoom(string roomName)
        {
            if (!CanSend("JoinRoom")) return false;
            return Send(() =>
            {
                PhotonServer.rooms.TryGetValue(roomName ?? "", out Room r);
                if (JoinFails(r)) return;
                Enter(r, false);
            });
        }

        /// <summary>Joins the room of that name, or creates it (OnCreatedRoom too) when there is none.</summary>
        public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
        {
            if (!CanSend("JoinOrCreateRoom")) return false;
            return Send(() =>
            {
                if (!PhotonServer.rooms.TryGetValue(roomName, out Room r))
                    Enter(PhotonServer.Create(roomName, roomOptions), true);
                else if (!JoinFails(r))
                    Enter(r, false);
            });
        }

        /// <summary>OnLeftRoom on the next frame (the networked objects are destroyed here), then
        /// OnConnectedToMaster on the one after, as the client goes back to the master server.</summary>
        public static bool LeaveRoom(bool becomeInactive = true)
        {
            if (room == null || leaving || busy)
            {
                Debug.LogWarning("LeaveRoom() failed: the client is not in a room.");
                return false;
            }
            leaving = busy = true;
            int s = session;
            PhotonServer.Later(() =>
            {
                if (s != session) return;
                LeaveNow();
                PhotonServer.Raise(c => c.OnLeftRoom());
                PhotonServer.Later(() =>
                {
                    if (s != session) return;
                    busy = false;
                    onMaster = true;
                    PhotonServer.Raise(c => c.OnConnectedToMaster());
                });
            });
            return true;
        }

        private static bool Send(Action answer)
        {
            busy = true;
            int s = session;
            PhotonServer.Later(() =>
            {
                if (s != session) return;
                busy = false;
                answer();
            });
            return true;
        }

        private static bool JoinFails(Room r)
        {
            short code = 0;
            string message = null;
            if (r == null) (code, message) = (GameDoesNotExist, "Game does not exist");
            else if (!r.IsOpen) (code, message) = (GameClosed, "Game closed");
            else if (r.MaxPlayers > 0 && r.PlayerCount >= r.MaxPlayers) (code, message) = (GameFull, "Game full");
            if (message == null) return false;
            PhotonServer.Raise(c => c.OnJoinRoomFailed(code, message));
            return true;
        }

        private static void Enter(Room r, bool created)
        {
            inLobby = false;
            onMaster = false;
            room = r;
            LocalPlayer.ActorNumber = r.nextActor++;
            r.Players[LocalPlayer.ActorNumber] = LocalPlayer;
            if (created) PhotonServer.Raise(c => c.OnCreatedRoom());
            PhotonServer.Raise(c => c.OnJoinedRoom());
        }

        /// <summary>Out of the room: every networked object instantiated in it goes, the room closes when empty.</summary>
        private static void LeaveNow()
        {
            PhotonServer.DestroyInstantiated(null);
            room.Players.Remove(LocalPlayer.ActorNumber);
            if (room.Players.Count == 0) PhotonServer.rooms.Remove(room.Name);
            else PhotonServer.ListChanged(room);
            room = null;
            leaving = false;
            LocalPlayer.ActorNumber = -1;
        }

        // --- Scenes and objects --------------------------------------------------------------

        public static void LoadLevel(int levelNumber) => SceneManager.LoadScene(levelNumber);
        public static void LoadLevel(string levelName) => SceneManager.LoadScene(levelName);

        /// <summary>Instantiates the prefab at Resources/prefabName for every client, owned by the local
        /// player: its PhotonViews have new ViewIDs, Owner and InstantiationData before its scripts wake.</summary>
        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group = 0, object[] data = null)
        {
            if (!InRoom)
            {
                Debug.LogError($"Failed to Instantiate prefab: {prefabName}. Client should be in a room.");
                return null;
            }
            return PhotonServer.Spawn(LocalPlayer, prefabName, position, rotation, data);
        }

        /// <summary>Destroys the networked object for every client; only its owner or the master client may.</summary>
        public static void Destroy(GameObject targetGo)
        {
            if (targetGo == null) return;
            PhotonView[] views = targetGo.GetComponentsInChildren<PhotonView>(true);
            if (views.Length == 0)
            {
                Debug.LogError($"Failed to 'network-remove' GameObject because it has no PhotonView components: {targetGo}");
                return;
            }
            PhotonView view = targetGo.GetComponent<PhotonView>() ?? views[0];
            if (!view.IsMine && !IsMasterClient)
            {
                Debug.LogError($"Failed to 'network-remove' GameObject. Client is neither owner nor master client: {view}");
                return;
            }
            foreach (PhotonView v in views) v.Unregister();
            PhotonServer.Forget(targetGo);
            Object.Destroy(targetGo);
        }

        public static void Destroy(PhotonView targetView)
        {
            if (targetView != null) Destroy(targetView.gameObject);
        }
    }
}
