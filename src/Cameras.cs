/*
 * Puts the child camera named Camera at one of five preset transforms and enables it; Desactivar
 * only disables it. Awake caches the camera and the presets under the child PosicionesCamaras, so
 * every Activar method needs Awake to have run first.
 */
using UnityEngine;
using UnityEngine.UI;

public class Cameras : MonoBehaviour
{


    // Cameras Game Objects                
    Transform primera_pos;
    Transform segunda_pos;
    Transform tercera_pos;
    Transform frente_pos;
    Transform detras_pos;

    //Render Camera
    Camera camara;

    void Awake()
    {
        this.camara = gameObject.transform.Find("Camera").GetComponent<Camera>();
        GameObject posCams = gameObject.transform.Find("PosicionesCamaras").gameObject;

        // Presets are taken by child index 0 to 4 in field order, so reordering those children
        // swaps views, and fewer than five children makes GetChild throw.
        this.primera_pos = posCams.transform.GetChild(0);
        this.segunda_pos = posCams.transform.GetChild(1);
        this.tercera_pos = posCams.transform.GetChild(2);
        this.frente_pos = posCams.transform.GetChild(3);
        this.detras_pos = posCams.transform.GetChild(4);
    }

    public void ActivarCamaraPriPer()
    {

        // Copies the preset's world position and rotation once, at call time; later moves of the
        // preset are not followed.
        this.camara.transform.SetPositionAndRotation(primera_pos.position, primera_pos.rotation);
        this.camara.enabled = true;
    }

    public void ActivarCamaraSegPer()
    {
        this.camara.transform.SetPositionAndRotation(segunda_pos.position, segunda_pos.rotation);
        this.camara.enabled = true;
    }

    public void ActivarCamaraTerPer()
    {
        this.camara.transform.SetPositionAndRotation(tercera_pos.position, tercera_pos.rotation);
        this.camara.enabled = true;
    }

    public void ActivarCamaraFrente()
    {
        this.camara.transform.SetPositionAndRotation(frente_pos.position, frente_pos.rotation);
        this.camara.enabled = true;
    }

    public void ActivarCamaraDetras()
    {
        this.camara.transform.SetPositionAndRotation(detras_pos.position, detras_pos.rotation);
        this.camara.enabled = true;
    }

    public void Desactivar()
    {
        this.camara.enabled = false;
    }

}
