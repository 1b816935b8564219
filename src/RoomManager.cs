/*
 * Handles Photon room events. When a player leaves, it finds the first Player-tagged avatar whose
 * name equals that player's nickname, tells every client by RPC to drop the player, and destroys
 * the avatar. After the scene with build index 1 loads, it spawns a networked PlayerManager.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Photon.Pun;
using Menu;
using System.IO;

public class RoomManager : MonoBehaviourPunCallbacks
{

    public override void OnPlayerLeftRoom(Photon.Realtime.Player player)
    {
        Debug.Log("OnPlayerLeftRoom with " + player + " called");
        foreach (GameObject _player in GameObject.FindGameObjectsWithTag("Player"))
        {
            if (_player.name == player.NickName)
            {
                Director.Manager.GuionLoader.SlPv.RPC("RemovePlayerRPC", RpcTarget.All, player); //Removemos el jugador del dict

                Debug.Log("Destroying" + _player.name);
                PhotonNetwork.Destroy(_player);
                // Stops at the first match, so at most one avatar is removed per departure.
                break;
            }
        }
    }

    public override void OnEnable()
    {
        base.OnEnable();
        // Subscribed here and removed in OnDisable, so the static handler stops firing once this
        // component is disabled.
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    public override void OnDisable()
    {
        base.OnDisable();
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }
    static void OnSceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
    {
        if(scene.buildIndex == 1)
        {
            PhotonNetwork.Instantiate(Path.Combine("PhotonPrefabs", "PlayerManager"), Vector3.zero, Quaternion.identity);
        }
    }
    public void Quit()
    {
        // Settings are saved before the application exits.
        OptionsManager.SaveSettings();
        Application.Quit();
    }
}
