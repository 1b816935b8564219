using UnityEngine;

/// <summary>
/// Only holds the webCamPresentacion reference. Start and Update do nothing.
/// </summary>
public class CamWebPresentacion : MonoBehaviour
{
    public GameObject webCamPresentacion;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
