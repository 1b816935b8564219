/*
 * Finds and removes networked objects by PhotonView ID, acting only on objects this client owns.
 */
using Photon.Pun;
using UnityEngine;

namespace Utils
{
    public static class PhotonUtil
    {
        /// <summary>
        /// Checks direct children only and returns the view ID of the first name match, or -1 when
        /// none matches.
        /// </summary>
        public static int SearchObjectViewId(Transform parent, string objectName)
        {
            foreach (Transform child in parent)
            {
                if (child.name == objectName)
                {
                    return child.GetComponent<PhotonView>().ViewID;
                }
            }
            return -1;
        }

        public static void DestroyPhotonGameObject(int objectId)
        {
            PhotonView pv = PhotonView.Find(objectId);

            if (pv != null)
            {
                // Views that are missing or owned by another client are skipped without error.
                if (pv.IsMine)
                {
                    PhotonNetwork.Destroy(pv.gameObject);
                }
            }
        }

        public static void DestroyPhotonChildGameObjects(Transform parent)
        {
            foreach (Transform child in parent)
            {
                // Each direct child must carry a PhotonView.
                DestroyPhotonGameObject(child.GetComponent<PhotonView>().ViewID);
            }
        }

    }
}
