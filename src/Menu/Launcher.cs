/*
 * Drives the Photon session for the menu scene. Connecting leads to the master-server callback,
 * which joins the lobby, and the lobby callback shows the title panel and applies the saved
 * nickname. CreateRoom joins or creates one named room tagged with a game-mode property, and
 * OnJoinedRoom then loads the stored scene. Lobby room-list updates remember a room of that mode
 * for the create-failure path. Panels are switched through the MenuManager on the same object.
 */
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine.SceneManagement;
using TMPro;
using ExitGames.Client.Photon;

namespace Menu
{
    public class Launcher : MonoBehaviourPunCallbacks
    {
        /// <summary>
        /// Written into the room's Gamemode property at creation and matched against that property
        /// in the lobby list.
        /// </summary>
        public const string RealtimeRoom = "Realtime";

        /// <summary>
        /// Build index loaded after joining; it stays 1 until CreateRoom stores another.
        /// </summary>
        private int sceneToLoad = 1;
        public GameObject locutor;

        [SerializeField] GameObject ErrorMessageContainer;

        MenuManager _menuManager;
        RoomInfo _roomInfoZulliger;


        void Start()
        {
            _menuManager = GetComponent<MenuManager>();
            // Back from another scene while connected: leaves the room, or asks for the lobby again.
            if (!PhotonNetwork.IsConnected)
                PhotonNetwork.ConnectUsingSettings();
            else if (PhotonNetwork.InRoom)
                LeaveRoom();
            else
                OnConnectedToMaster();
            OptionsManager.LoadSettings();
        }

        public override void OnConnectedToMaster()
        {
            PhotonNetwork.JoinLobby();
            // With scene sync on, clients in the room follow the master client's LoadLevel calls.
            PhotonNetwork.AutomaticallySyncScene = true;
        }

        public override void OnJoinedLobby()
        {
            _menuManager.OpenMenu("title");
            PhotonNetwork.NickName = OptionsManager.nickname;
        }

        public void CreateRoom(int scene)
        {
            sceneToLoad = scene;
            // GetString returns an empty string for a missing key, so a player with no saved name
            // gets the error panel and no room.
            if (PlayerPrefs.GetString("nombreapellido") != "")
            {
                // Listing Gamemode for the lobby is what lets OnRoomListUpdate read it.
                // CleanupCacheOnLeave false keeps a leaving player's networked objects in the
                // room.
                RoomOptions roomOptions = new RoomOptions { CleanupCacheOnLeave = false, CustomRoomProperties = new Hashtable { { "Gamemode", RealtimeRoom } }, CustomRoomPropertiesForLobby = new[] { "Gamemode" } };
                if (string.IsNullOrEmpty(OptionsManager.photonRoom))
                    OptionsManager.photonRoom = "SalaKanban";
                PhotonNetwork.JoinOrCreateRoom(OptionsManager.photonRoom, roomOptions, TypedLobby.Default);
                _menuManager.OpenMenu("loading");
            }
            else
                ErrorMessageContainer.SetActive(true);
        }

        public override void OnJoinedRoom()
        {
            // Runs after any join, including the fallback in OnCreateRoomFailed, so the scene is
            // the one from the last CreateRoom call.
            PhotonNetwork.LoadLevel(sceneToLoad);
        }

        public override void OnCreateRoomFailed(short returnCode, string message)
        {
            // Compares against the server's message text exactly. Any other failure is ignored and
            // the current menu stays. The join uses the room remembered from the lobby list, or the
            // configured one before any list.
            if(message.Equals("A game with the specified id already exist."))
            {
                PhotonNetwork.JoinRoom(_roomInfoZulliger != null ? _roomInfoZulliger.Name : OptionsManager.photonRoom);
                _menuManager.OpenMenu("loading");
            }
        }

        public void LeaveRoom()
        {
            PhotonNetwork.LeaveRoom();
            _menuManager.OpenMenu("loading");
        }

        public override void OnLeftRoom()
        {
            _menuManager.OpenMenu("title");
        }

        public override void OnRoomListUpdate(List<RoomInfo> roomList)
        {
            for (int i = 0; i < roomList.Count; i++)
            {
                Debug.Log(i + " | " + roomList[i].ToStringFull());
                // Later matches overwrite earlier ones, so the last matching entry of each update
                // is kept.
                if (!roomList[i].RemovedFromList && roomList[i].CustomProperties["Gamemode"].ToString() == RealtimeRoom)
                    _roomInfoZulliger = roomList[i];
            }
        }

        public void Quit()
        {
            OptionsManager.SaveSettings();
            Application.Quit();
        }
    }
}
