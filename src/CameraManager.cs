/*
 * Keeps one instance reachable through Instance and switches the view between the player's own
 * camera and the camera modes of an avatar's Cameras component. Inicializar must run before any
 * switching. It finds the camera under the Player-tagged object and resets the tracked avatar,
 * mode and last activated script. SwitchearCamaras filters out requests for the avatar and mode
 * already active. ActivarCamara turns off the previous avatar's cameras and the player camera,
 * then calls one of five mode methods. Desactivar gives the view back to the player camera, and
 * Reanudar reapplies the remembered mode.
 */
using UnityEngine;

public class CameraManager : MonoBehaviour
{

    //save the current avatar and the previously selected camera mode
    public static CameraManager Instance;
    Camera camara_player;
    string avatar_previo;
    int modo_previo;
    private Cameras scriptAnterior;


    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            // Destroy(this) removes only this component and leaves its GameObject in place.
            // Instance keeps pointing at the first one.
            Destroy(this);
        }
    }

    public void Inicializar()
    {
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        if (player != null)
        {
            // Without a Player-tagged object, camara_player stays unset and the enable and disable
            // steps below are skipped.
            camara_player = player.transform.Find("CameraHolder/Camera").gameObject.GetComponent<Camera>();
        }
        // These placeholder values make the first switch always activate. For example, a call with
        // avatar "Auto" and mode 2 differs in name, so the camera is switched.
        avatar_previo = "Ninguno";
        modo_previo = -1;
        scriptAnterior = null;
    }

    //Method for switching camera 
    public void SwitchearCamaras(GameObject avatar, int modo)
    {
        Cameras scriptCamarasAvatar = avatar.GetComponent<Cameras>();
        // Avatars are compared by name, so two different objects with the same name count as the
        // same avatar.
        if (avatar.name != avatar_previo)
        {
            //user changed avatar
            avatar_previo = avatar.name;
            ActivarCamara(scriptCamarasAvatar, modo);

        }
        else
        {
            //same avatar: only switch if a different camera mode was requested
            if (modo != modo_previo)
            {
                //we change to the next camera
                ActivarCamara(scriptCamarasAvatar, modo);
            }
        }
    }

    public void ActivarCamara(Cameras scriptCamarasAvatar, int modo_accion)
    {
        modo_previo = modo_accion;

        switch (modo_accion)
        {
            case 1:
                // The previous script is turned off before it is replaced. For the same avatar,
                // its cameras are turned off and then reactivated in the new mode.
                scriptAnterior?.Desactivar();
                scriptAnterior = scriptCamarasAvatar;
                if (camara_player)
                {
                    camara_player.enabled = false;
                }
                scriptCamarasAvatar.ActivarCamaraPriPer();
                break;
            case 2:
                scriptAnterior?.Desactivar();
                scriptAnterior = scriptCamarasAvatar;
                if (camara_player)
                {
                    camara_player.enabled = false;
                }
                scriptCamarasAvatar.ActivarCamaraSegPer();
                break;
            case 3:
                scriptAnterior?.Desactivar();
                scriptAnterior = scriptCamarasAvatar;
                if (camara_player)
                {
                    camara_player.enabled = false;
                }
                scriptCamarasAvatar.ActivarCamaraTerPer();
                break;
            case 4:
                scriptAnterior?.Desactivar();
                scriptAnterior = scriptCamarasAvatar;
                if (camara_player)
                {
                    camara_player.enabled = false;
                }
                scriptCamarasAvatar.ActivarCamaraFrente();
                break;
            case 5:
                scriptAnterior?.Desactivar();
                scriptAnterior = scriptCamarasAvatar;
                if (camara_player)
                {
                    camara_player.enabled = false;
                }
                scriptCamarasAvatar.ActivarCamaraDetras();
                break;
            default:
                // A mode outside 1 to 5 leaves every camera unchanged and clears the tracking, so
                // the next SwitchearCamaras call activates whatever it is given.
                modo_previo = -1;
                avatar_previo = "Ninguno";
                break;
        }
    }

    public void Desactivar()
    {
        // scriptAnterior and modo_previo are kept here, so Reanudar can later restore the same
        // avatar camera.
        scriptAnterior?.Desactivar();
        if (camara_player)
        {
            camara_player.enabled = true;
        }
        
    }

    public void Reanudar()
    {
        ActivarCamara(scriptAnterior, modo_previo);
    }
}
