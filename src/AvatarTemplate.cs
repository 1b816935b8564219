using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Newtonsoft.Json;
using Photon.Pun;
using UnityEngine;

/// <summary>
/// Esta clase determina la estructura de un avatar. Sirve como plantilla para adaptar cada avatar.
/// </summary>
public class AvatarTemplate : MonoBehaviour
{
    /// <summary>
    /// Este diccionario muestra la estructura del avatar que sirve como modelo, el primer parámetro es el identificador de una pieza del avatar y el
    /// el Skinned Mesh Renderer es quien contiene la malla y animaciones del modelo. Debe haber un espacio en la clave del avatar (ej. "Hombre_Body")
    /// Ejemplo:
    /// Skinned Mesh Renderer
    /// </summary>
    [SerializeField] private UDictionary<string, SkinnedMeshRenderer> avatarStructure;

    /// <summary>
    /// Sólo cuerpo
    /// </summary>
    public Mesh cuerpo;

    /// <summary>
    /// Parámetro para acceder a la malla del modelo externo que se debe inicializar con anterioridad
    /// </summary>
    public UDictionary<string, SkinnedMeshRenderer> avatarModelMesh;

    /// <summary>
    /// Explica la estructura de las claves en el diccionario
    /// </summary>
    public char structureKeySeparator = '_';

    /// <summary>
    /// Dejar post "_" para indicar partes que no se van a cambiar de un modelo a otro.
    /// </summary>
    public string exclusiveSkinnedName = "Armature";

    private PhotonView _pv;

    /// <summary>
    /// Only the owning client picks the look. A predefined name wins over a saved custom avatar
    /// with the same name. If neither matches, no RPC is sent and the prefab keeps its own parts.
    /// </summary>
    private void Awake()
    {
        _pv = gameObject.GetComponent<PhotonView>();
        if (!_pv.IsMine) return;
        
        var avatarToLoad = "";
        if (PlayerPrefs.HasKey("avatarName"))
        {
            avatarToLoad = PlayerPrefs.GetString("avatarName");
        }

        if (AvatarAvailableList.avatarAvailableList.GetAvatar(avatarToLoad) != null)
        {
            // AllBuffered also runs on this client and is replayed to players who join later. The
            // ViewID lets each receiver find this same object.
            _pv.RPC("LoadPredefinedAvatarRPC", RpcTarget.AllBuffered, _pv.ViewID, avatarToLoad);
            return;
        }

        var avatarToLoadCustom = GetCustomAvatar(avatarToLoad);
        if (avatarToLoadCustom != null)
        {
            _pv.RPC("LoadCustomAvatarRPC", RpcTarget.AllBuffered, _pv.ViewID, avatarToLoadCustom.GetData());
        }
        
    }


    /// <summary>
    /// Carga un modelo de avatar con "chosenAvatar", que debe tener la misma estructura del modelo inicial.
    /// </summary>
    /// <param name="chosenAvatar">Transform del avatar escogido.</param>
    public void LoadPredefinedAvatar(Transform chosenAvatar)
    {
        // Own renderers are bound first, then the source model. SetAvatarModel copies mesh and
        // material per key, and clears any key the model lacks.
        BindAvatarModel(ref avatarStructure, gameObject.transform);
        BindAvatarModel(ref avatarModelMesh, chosenAvatar);
        SetAvatarModel();
    }
    
    
    
    /// <summary>
    /// Carga un modelo de avatar con "chosenAvatar", que debe tener la misma estructura del modelo inicial.
    /// </summary>
    /// <param name="chosenAvatar">Identificador del avatar escogido.</param>
    public void LoadPredefinedAvatar(string chosenAvatar)
    {
        BindAvatarModel(ref avatarStructure, gameObject.transform);
        // The name must exist. A null Transform here would make the child loop in BindAvatarModel
        // throw, so the RPC handler checks first.
        var chosen = AvatarAvailableList.avatarAvailableList.GetAvatar(chosenAvatar);
        BindAvatarModel(ref avatarModelMesh, chosen);
        SetAvatarModel();
    }


    /// <summary>
    /// Carga un modelo de avatar a través de los atributos volcados en un diccionario
    /// </summary>
    /// <param name="modelValues"></param>
    public void LoadCustomAvatar(Dictionary<string, int> modelValues)
    {
        BindAvatarModel(ref avatarStructure, gameObject.transform);
        // For custom avatars the source dictionary is this object's own renderers (see
        // BindCustomAvatarModel), so assets are written in place and SetAvatarModel copies each
        // entry onto itself.
        BindCustomAvatarModel(modelValues);
        SetAvatarModel();
    }

    [PunRPC]
    public void LoadPredefinedAvatarRPC(int avatarId, string chosenAvatar)
    {
        // The target is looked up by view id, not taken as this. The call does nothing if the view
        // or component is missing, or the name is not a predefined avatar on this client.
        var view = PhotonView.Find(avatarId);
        if (view == null) return;
        var template = view.GetComponent<AvatarTemplate>();
        if (template == null || AvatarAvailableList.avatarAvailableList.GetAvatar(chosenAvatar) == null) return;
        template.LoadPredefinedAvatar(chosenAvatar);
    }
    
    [PunRPC]
    public void LoadCustomAvatarRPC(int avatarId, Dictionary<string, int> modelValues)
    {
        // Same lookup as above. The dictionary is applied as received.
        var view = PhotonView.Find(avatarId);
        if (view == null) return;
        var template = view.GetComponent<AvatarTemplate>();
        if (template == null) return;
        template.LoadCustomAvatar(modelValues);
    }

    /// <summary>
    /// Carga un modelo de avatar determinado para actualizar en la escena.
    /// </summary>
    /// <param name="chosenAvatar">Identificador del avatar escogido</param>
    public void LoadModel(string chosenAvatar)
    {
        Transform avatarChosen = AvatarAvailableList.avatarAvailableList.GetAvatar(chosenAvatar);
        if (avatarChosen != null)
        {
            LoadPredefinedAvatar(avatarChosen);
        }
        else
        {
            AvatarCustom avatarChosenCustom = GetCustomAvatar(chosenAvatar);
            if (avatarChosenCustom != null)
            {
                LoadCustomAvatar(avatarChosenCustom.GetData());
            }
        }
    }

    /// <summary>
    /// Este método agarra las partes del avatar en orden y en caso de existir rescata el SkinnedMeshRenderer corrspondiente y e introduce en un diccionario.
    /// </summary>
    /// <param name="dict">Diccionario con la estructura del avatar a adaptar</param>
    /// <param name="avatarModel">El identificador del avatar del cual se va a leer la estructura</param>
    private void BindAvatarModel([NotNull] ref UDictionary<string, SkinnedMeshRenderer> dict, Transform avatarModel)
    {
        // Rebuilt from scratch on every call, and only direct children are read. The key is the
        // text after the last separator, e.g. "Hombre_Body" gives "Body". A name without a
        // separator is used whole.
        dict = new UDictionary<string, SkinnedMeshRenderer>();
        foreach (Transform child in avatarModel)
        {
            var childName = child.name.Split(structureKeySeparator);
            var childKey = childName[childName.Length - 1];
            // Children whose key equals exclusiveSkinnedName (e.g. "Hombre_Armature") are never
            // swapped.
            if (childKey != exclusiveSkinnedName)
            {
                if (child.GetComponent<SkinnedMeshRenderer>() != null)
                {
                    dict.Add(childKey, child.GetComponent<SkinnedMeshRenderer>());
                }
            }
        }
    }

    /// <summary>
    /// Dado la estructura de un avatar predefinido representada por un diccionario, inserta los datos del modelo base
    /// </summary>
    /// <param name="modelValues"></param>
    private void BindCustomAvatarModel(Dictionary<string, int> modelValues)
    {
        // This is an alias, not a copy. Every assignment below changes the renderers bound from
        // this object.
        avatarModelMesh = avatarStructure;
        // Without "Sexo" nothing is changed, and the current parts stay as they are.
        if (modelValues == null || !modelValues.TryGetValue("Sexo", out var sexo)) return;
        // Removes "Sexo" from the caller's dictionary, so the loop only sees part keys.
        modelValues.Remove("Sexo");
        foreach (var modelKey in modelValues.Keys)
        {
            var value = modelValues[modelKey];
            if (modelKey == "Skin")
            {
                // Out-of-range indexes are skipped and leave that part unchanged.
                if (value < 0 || value >= AvatarAssets.GetSkinAssets(sexo).Count) continue;
                if (!avatarModelMesh.ContainsKey("Head") || !avatarModelMesh.ContainsKey("Body")) continue;
                // Skin material 1 goes to the head and 0 to the body. The body mesh is also reset
                // to the base one.
                var skinMaterials = AvatarAssets.GetSkinAsset(value, sexo);
                avatarModelMesh["Head"].sharedMaterial = skinMaterials[1];
                avatarModelMesh["Body"].sharedMaterial = skinMaterials[0];
                avatarModelMesh["Body"].sharedMesh = cuerpo;
            }
            else if (modelKey == "Eyes")
            {
                if (value < 0 || value >= AvatarAssets.GetEyesAssets(sexo).Count) continue;
                if (!avatarModelMesh.ContainsKey("EyeLeft") || !avatarModelMesh.ContainsKey("EyeRight")) continue;
                var eyesMeshMaterial = AvatarAssets.GetEyesAsset(value, sexo);
                // Pair element 0 is the left eye and 1 is the right eye.
                avatarModelMesh["EyeLeft"].sharedMesh = eyesMeshMaterial[0].mesh;
                avatarModelMesh["EyeLeft"].sharedMaterial = eyesMeshMaterial[0].material;
                avatarModelMesh["EyeRight"].sharedMesh = eyesMeshMaterial[1].mesh;
                avatarModelMesh["EyeRight"].sharedMaterial = eyesMeshMaterial[1].material;
            }
            else
            {
                // Only keys listed in AvatarAssets.BodyParts that also exist as renderers on this
                // avatar are applied.
                if (Array.IndexOf(AvatarAssets.BodyParts, modelKey) < 0 || !avatarModelMesh.ContainsKey(modelKey)) continue;
                if (value < 0 || value >= AvatarAssets.GetAssets(modelKey, sexo).Count) continue;
                var meshMaterial = AvatarAssets.GetAsset(modelKey, value, sexo);
                avatarModelMesh[modelKey].sharedMesh = meshMaterial.mesh;
                avatarModelMesh[modelKey].sharedMaterial = meshMaterial.material;
            }
        }
    }

    /// <summary>
    /// Método para actualizar los componentes del avatar.
    /// </summary>
    private void SetAvatarModel()
    {
        // A part missing from the model has its mesh and material cleared, so it disappears.
        foreach (var key in avatarStructure.Keys)
        {
            if (avatarModelMesh.ContainsKey(key))
            {
                avatarStructure[key].sharedMesh = avatarModelMesh[key].sharedMesh;
                avatarStructure[key].sharedMaterial = avatarModelMesh[key].sharedMaterial;
            }
            else
            {
                avatarStructure[key].sharedMesh = null;
                avatarStructure[key].sharedMaterial = null;
            }
        }
    }

    /// <summary>
    /// Cambia la estructura del avatar en una zona determinada por un nuevo modelo
    /// </summary>
    /// <param name="mesh">Mesh nuevo</param>
    /// <param name="material">Material nuevo</param>
    /// <param name="key">Parte del avatar a reemplazar</param>
    public void SetCustomModel(Mesh mesh, Material material, String key)
    {
        // The key must exist in avatarStructure. The head keeps its material because that comes
        // from the skin.
        avatarStructure[key].sharedMesh = mesh;
        if (key == "Head") return;
        avatarStructure[key].sharedMaterial = material;
    }
    
    /// <summary>
    /// Le da una nueva piel al avatar
    /// </summary>
    /// <param name="rostro">Material cara</param>
    /// <param name="cuerpo">Material cuerpo</param>
    public void SetCustomSkin(Material rostro, Material cuerpo)
    {
        // Requires the "Head" and "Body" keys.
        avatarStructure["Head"].sharedMaterial = rostro;
        avatarStructure["Body"].sharedMaterial = cuerpo;
    }
    
    /// <summary>
    /// Cambia los ojos del Avatar
    /// </summary>
    /// <param name="der">Mesh derecho</param>
    /// <param name="izq">Mesh izquierdo</param>
    /// <param name="color">Material</param>
    public void SetCustomEyes(Mesh der, Mesh izq, Material color)
    {
        // Note the parameter order: der goes to the right eye and izq to the left. Both eyes share
        // one material.
        avatarStructure["EyeLeft"].sharedMesh = izq;
        avatarStructure["EyeRight"].sharedMesh = der;
        avatarStructure["EyeLeft"].sharedMaterial = color;
        avatarStructure["EyeRight"].sharedMaterial = color;
    }
    
    /// <summary>
    /// Vuelve a cargar el cuerpo base
    /// </summary>
    public void SetDefaultBody()
    {
        avatarStructure["Body"].sharedMesh = cuerpo;
    }
    
    /// <summary>
    /// This is a combined index: predefined avatars come first, then saved ones. With 6 predefined,
    /// index 8 gives the third saved key.
    /// </summary>
    private static AvatarCustom GetCustomAvatar(int index)
    {
        var data = JSONManager.GetDict();
        return data[data.Keys[index - AvatarAvailableList.avatarAvailableList.GetAvatarList().Count]];
    }

    /// <summary>
    /// Returns null when no avatar is saved under that name.
    /// </summary>
    private static AvatarCustom GetCustomAvatar(string avatarName)
    {
        var data = JSONManager.GetDict();
        if (data.ContainsKey(avatarName))
        {
            return data[avatarName];
        }

        return null;
    }
}
