/*
 * Public size values for a prefab, defaulting to 2, 2 and 0.72.
 */
using UnityEngine;

public class PrefabInfo : MonoBehaviour
{
    public int xSize = 2, zSize = 2;
    public float ySize = 0.72f;
}
