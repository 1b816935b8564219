/*
 * Spawns this client's networked avatar at a fixed point, then removes itself; only the copy whose
 * PhotonView is owned locally creates the avatar.
 */
using Photon.Pun;
using System.IO;
using UnityEngine;

public class PlayerManager : MonoBehaviour
{
    PhotonView photonView;

    float posX;
    float posZ;

    private void Awake()
    {
        photonView = GetComponent<PhotonView>();

    }
    // Start is called before the first frame update
    void Start()
    {
        posX = -14.25f;
        posZ = -11.9f;
        if (photonView.IsMine)
        {
            CreateController();
        }

        // Runs for every copy, owned or not, so no manager object outlives its Start.
        Destroy(this.gameObject);
    }
    public Vector3 getPosicion()
    {
        // One unit to the right of the spawn point on x, giving (-13.25, 0, -11.9).
        return new Vector3(posX+1f, 0, posZ);
    }
    private void CreateController()
    {
        GameObject player = PhotonNetwork.Instantiate(Path.Combine("PhotonPrefabs/Elegible_Avatars", "Avatar Template"), new Vector3(posX, 0, posZ), Quaternion.Euler(0, 180, 0));
        player.tag = "Player";
    }
}
