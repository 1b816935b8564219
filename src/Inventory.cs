/*
 * Attaches game objects to three bones of a character rig (right hand, left hand, head) and
 * detaches them again, holding at most one object per slot. Start finds the bone transforms by
 * fixed hierarchy paths. EquiparObjeto and DesequiparObjeto both go through GetObjeto and
 * SetObjeto, which map the slot names "Cabeza", "ManoDerecha" and "ManoIzquierda" to the matching
 * field.
 */
using Photon.Pun;
using UnityEngine;

public class Inventory : MonoBehaviour
{

    private GameObject _mano_derecha;
    private GameObject _mano_izquierda;
    private GameObject _cabeza;

    private GameObject _objetoMano_derecha;
    private GameObject _objetoMano_izquierda;
    private GameObject _objetoCabeza;
    // Start is called before the first frame update
    void Start()
    {
        // Transform.Find returns null for a path that is not in the hierarchy, so reading
        // .gameObject here throws if the rig's bone names differ from these paths.
        _mano_derecha = transform.Find("Armature/Hips/Spine/Spine1/Spine2/RightShoulder/RightArm/RightForeArm/RightHand").gameObject;
        _mano_izquierda = transform.Find("Armature/Hips/Spine/Spine1/Spine2/LeftShoulder/LeftArm/LeftForeArm/LeftHand").gameObject;
        _cabeza = transform.Find("Armature/Hips/Spine/Spine1/Spine2/Neck/Head").gameObject;

        _objetoMano_derecha = null;
        _objetoMano_izquierda = null;
        _objetoCabeza = null;
    }

    /// <summary>
    /// Clears the slot and returns what it held. The result is null for an empty slot or an unknown
    /// name. The returned object stays parented to the bone.
    /// </summary>
    public GameObject DesequiparObjeto(string parteDelCuerpo)
    {
        GameObject objeto = GetObjeto(parteDelCuerpo);
        SetObjeto(parteDelCuerpo, null);
        return objeto;
    }

    public void EquiparObjeto(GameObject objeto, Vector3 offset, Quaternion rotacion, Vector3 escala, string parteDelCuerpo)
    {

        // When the slot is taken, the object is left as it is.
        if (GetObjeto(parteDelCuerpo) != null)
        {
            Debug.LogError("No se puede setear el objeto dado que la parte del cuerpo esta ocupada");
            return;
        }
        else
        {
            SetObjeto(parteDelCuerpo, objeto);
        }

        // The parent was set just above, so offset, rotation and scale are relative to the bone.
        // With an unknown slot name no parent is set, and these values apply to the object's
        // current parent instead. objeto must not be null when the slot is free.
        objeto.transform.localScale = escala;
        objeto.transform.localPosition = offset;
        objeto.transform.localRotation = rotacion;
    }


    private GameObject GetObjeto(string parteDelCuerpo)
    {
        switch (parteDelCuerpo)
        {
            case "Cabeza":
                 return (_objetoCabeza);
            case "ManoDerecha":
                return  (_objetoMano_derecha);
            case "ManoIzquierda":
                return  (_objetoMano_izquierda);
        }
        return null;
    }

    /// <summary>
    /// Passing null only empties the slot field and does not detach the object that was there.
    /// </summary>
    private void SetObjeto(string parteDelCuerpo, GameObject objeto)
    {
        switch (parteDelCuerpo)
        {
            case "Cabeza":
                _objetoCabeza = objeto;
                if (objeto != null)
                {
                    objeto.transform.parent = _cabeza.transform;
                }
                break;
            case "ManoDerecha":
                _objetoMano_derecha = objeto;
                if (objeto != null)
                {
                    objeto.transform.parent = _mano_derecha.transform;
                }
                break;
            case "ManoIzquierda":
                _objetoMano_izquierda = objeto;
                if (objeto != null)
                {
                    objeto.transform.parent = _mano_izquierda.transform;
                }
                break;
        }
    }

}
