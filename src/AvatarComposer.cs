/*
 * Drives the avatar editor screen. It lists saved custom avatars as buttons, creates, saves and
 * deletes them through JSONManager, and applies mesh, skin and eye choices to whichever
 * AvatarTemplate matches the current sexo. The sexo field, set by SetupAvatar or CrearAvatar,
 * picks both the asset set read from AvatarAssets and which of the two display models is shown, so
 * it must be set before ActiveDisplay or any asset lookup. Callers pass an already moved index to
 * Incrementar or Decrementar, which wrap it and return the value to keep.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

public class AvatarComposer : MonoBehaviour
{
    /// <summary>
    /// Single shared instance; Awake destroys only a duplicate component, not its GameObject.
    /// </summary>
    public static AvatarComposer composer;

    //Prefab de Boton que carga un Avatar
    public GameObject btnAvatarDataPrefab;
    
    public GameObject btnAvatarNuevo;
    //Contenedor de los botones que cargan la configuración de los avatares
    public Transform avatarDataContent;

    /// <summary>
    /// Newest button first, because CreateNewButton inserts at position 0.
    /// </summary>
    private List<AvatarDataButton> buttonsAvatarData = new List<AvatarDataButton>();

    public AvatarAvailableList avatarList;

    public AvatarTemplate avatar;

    public AvatarSettings settings;

    //Display del personaje cargado en el Avatar Composer
    public GameObject display;
    public GameObject avatarMujer;
    public GameObject avatarHombre;

    public GameObject ventanaCrear;
    public GameObject nombreNuevo;

    /// <summary>
    /// 0 selects the male assets and model and any other value the female ones; it stays 0 until an
    /// avatar is set up.
    /// </summary>
    private int sexo;

    private void Start()
    {
        SetupButtons();
    }

    private void Awake()
    {
        if (composer != null && composer != this)
        {
            Destroy(this);
        }
        else
        {
            composer = this;
        }

        // The preview starts hidden until an avatar is chosen or created; Awake runs before Start
        // builds the buttons.
        ActiveDisplay(false);
    }

    public int Incrementar(int index, string key)
    {
        if (key == "Skin")
        {
            List<Material[]> assets = AvatarAssets.GetSkinAssets(sexo);
            int count = assets.Count;
            // Only the upper end wraps: with 5 skins an index of 5 becomes 0. A negative index is
            // not handled here and throws.
            if (index >= count)
            {
                index = 0;
            }

            // Slot 1 is the face material and slot 0 the body material, matching
            // SetCustomSkin(rostro, cuerpo).
            avatar.SetCustomSkin(assets[index][1], assets[index][0]);
        }
        else if (key == "Eyes")
        {
            List<DatosMesh[]> assets = AvatarAssets.GetEyesAssets(sexo);
            int count = assets.Count;
            if (index >= count)
            {
                index = 0;
            }

            // Mesh 1 goes to the right eye and mesh 0 to the left. Both eyes take element 0's
            // material, which the loader sets the same for both elements.
            avatar.SetCustomEyes(assets[index][1].mesh, assets[index][0].mesh, assets[index][0].material);
        }
        else
        {
            List<DatosMesh> assets = AvatarAssets.GetAssets(key, sexo);
            int count = assets.Count;
            if (index >= count)
            {
                index = 0;
            }

            avatar.SetCustomModel(assets[index].mesh, assets[index].material, key);
        }

        return index;
    }

    public int Decrementar(int index, string bodyPart)
    {
        if (bodyPart == "Skin")
        {
            List<Material[]> assets = AvatarAssets.GetSkinAssets(sexo);
            int count = assets.Count;
            // Only the lower end wraps: index -1 with 5 entries becomes 4.
            if (index < 0)
            {
                index = count - 1;
            }

            avatar.SetCustomSkin(assets[index][1], assets[index][0]);
        }
        else if (bodyPart == "Eyes")
        {
            List<DatosMesh[]> assets = AvatarAssets.GetEyesAssets(sexo);
            int count = assets.Count;
            if (index < 0)
            {
                index = count - 1;
            }

            avatar.SetCustomEyes(assets[index][1].mesh, assets[index][0].mesh, assets[index][0].material);
        }
        else
        {
            var assets = AvatarAssets.GetAssets(bodyPart, sexo);
            int count = assets.Count;
            if (index < 0)
            {
                index = count - 1;
            }

            avatar.SetCustomModel(assets[index].mesh, assets[index].material, bodyPart);
        }

        return index;
    }

    public void SetModel(int index, string bodyPart)
    {
        // The preview is shown before it is changed; Skin has its own branch, and every other key
        // reads the per-part mesh lists.
        ActiveDisplay(true);

        if (bodyPart == "Skin")
        {
            var material = AvatarAssets.GetSkinAsset(index, sexo);
            avatar.SetCustomSkin(material[1], material[0]);
        }
        else
        {
            var model = AvatarAssets.GetAsset(bodyPart, index, sexo);
            avatar.SetCustomModel(model.mesh, model.material, bodyPart);
        }
    }

    public void GuardarAvatar()
    {
        var dict = JSONManager.GetDict();
        var avatarData = settings.GetAvatar();
        // Entries are keyed by name, so saving under an existing name overwrites that entry.
        dict[avatarData.name] = avatarData;
        JSONManager.SetDict(dict);
        SetupButtons();
    }

    private void SetupButtons()
    {
        //Remueve todos los botones
        foreach (Transform child in avatarDataContent)
        {
            // Destroy is deferred to the end of the frame, so the old buttons still exist while
            // the new ones are added.
            Destroy(child.gameObject);
        }

        //Carga los botones para cada avatar guardado
        var dict = JSONManager.GetDict();
        foreach (string avatarName in dict.Keys)
        {
            CreateNewButton(dict[avatarName]);
        }
        
        // The new-avatar button is added last, after one button per saved avatar. Unity gives this
        // copy a (Clone) suffix, and CrearAvatar looks it up by that name.
        Instantiate(btnAvatarNuevo, avatarDataContent);
    }

    private void CreateNewButton(AvatarCustom avatarData)
    {
        AvatarDataButton newbtn = Instantiate(btnAvatarDataPrefab, avatarDataContent).GetComponent<AvatarDataButton>();
        newbtn.SetupBtn(avatarData);
        buttonsAvatarData.Insert(0, newbtn);
    }

    public void SetupAvatar(AvatarCustom avatarChosen)
    {
        // sexo is set before ActiveDisplay so that the matching model is the one shown.
        sexo = avatarChosen.sexo;
        ActiveDisplay(true);
        settings.SetSettings(avatarChosen);

        if (sexo == 0)
        {
            avatar = avatarHombre.GetComponent<AvatarTemplate>();
        }
        else
        {
            avatar = avatarMujer.GetComponent<AvatarTemplate>();
        }

        // Loads by name; LoadModel tries the predefined avatars before the saved custom ones.
        avatar.LoadModel(avatarChosen.name);
    }

    public void EliminarAvatar()
    {
        ActiveDisplay(false);
        var dict = JSONManager.GetDict();
        var avatarData = settings.GetAvatar();
        // Removes the entry named by the current settings. A name that is not in the dictionary
        // leaves it unchanged, but it is still written back.
        if (dict.ContainsKey(avatarData.name))
        {
            dict.Remove(avatarData.name);
        }

        JSONManager.SetDict(dict);
        
        
        SetupButtons();
    }

    public void AgregarAvatar()
    {
        ventanaCrear.SetActive(true);
    }

    public void CrearAvatar(string nombre, int sexo)
    {
        this.sexo = sexo;
        // Requires the new-avatar button to be present under avatarDataContent; SetupButtons,
        // reached through GuardarAvatar, adds it again.
        Destroy(avatarDataContent.Find("ButtonNewAvatar(Clone)").gameObject);
        var avatarDataCustom = new AvatarCustom(nombre, sexo);
        CreateNewButton(avatarDataCustom);
        // The settings must hold the new avatar before GuardarAvatar runs, because it saves
        // whatever settings.GetAvatar returns.
        settings.SetSettings(avatarDataCustom);
        GuardarAvatar();
        SetupAvatar(avatarDataCustom);
        ventanaCrear.SetActive(false);
    }

    /// <summary>
    /// For the create window's Hombre (0) and Mujer (1) buttons: creates the avatar with the typed name.
    /// </summary>
    public void CrearAvatar(int sexo)
    {
        // Reads the typed name from the InputField component on nombreNuevo, which must have one.
        CrearAvatar(nombreNuevo.GetComponent<InputField>().text, sexo);
    }

    public void ActiveDisplay(bool active)
    {
        display.SetActive(active);
        // Hiding turns off both models, whatever the value of sexo.
        if (!active)
        {
            avatarHombre.SetActive(active);
            avatarMujer.SetActive(active);
            return;
        }
        
        // Showing enables only the model that matches sexo: 1 shows the female model, and any
        // other value shows the male one.
        if (sexo == 1)
        {
            avatarHombre.SetActive(!active);
            avatarMujer.SetActive(active);
        }
        else
        {
            avatarHombre.SetActive(active);
            avatarMujer.SetActive(!active);
        }
    }
}
