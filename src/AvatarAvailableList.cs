using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;


/// <summary>
/// Nos da la capacidad de administrar y acceder a los avatares predefinidos al iniciar el programa, así como ningún otro método necesaria para su funcionamiento. Persiste durante la ejecución
/// </summary>
public class AvatarAvailableList : MonoBehaviour
{
    private List<Transform> _avatarListH = new List<Transform>();
    private List<Transform> _avatarListM = new List<Transform>();

    private List<Transform> _avatarList = new List<Transform>();
    public static AvatarAvailableList avatarAvailableList;
    public AvatarTemplate avatarTemplate;


    /// <summary>
    /// The first instance survives scene loads. A later copy destroys its GameObject, which happens
    /// at frame end.
    /// </summary>
    private void Awake()
    {
        if (avatarAvailableList != null && avatarAvailableList != this)
        {
            Destroy(this.gameObject);
        }
        else
        {
            avatarAvailableList = this;
        }

        DontDestroyOnLoad(this.gameObject);
        CargarAvatares();
    }

    /// <summary>
    /// Carga el modelo en la lista de avatares
    /// </summary>
    private void CargarAvatares()
    {
        //Carga los avatares predefinidos de hombres
        foreach (GameObject go in Resources.LoadAll<GameObject>("Avatars/Hombres"))
        {
            _avatarListH.Add(go.transform);
        }

        //Carga los avatares predefinidos de mujeres
        foreach (GameObject go in Resources.LoadAll<GameObject>("Avatars/Mujeres"))
        {
            _avatarListM.Add(go.transform);
        }

        // The order is male first, then female. GetAvatar(int) and the custom-index offset in
        // AvatarTemplate depend on this order and count.
        _avatarList = new List<Transform>(_avatarListH);
        _avatarList.AddRange(_avatarListM);
    }
    
    /// <summary>
    /// Retorna un avatar a través de un índice
    /// </summary>
    /// <param name="avatarIndex">Índice de los avatares disponibles</param>
    /// <returns>Avatar</returns>
    public Transform GetAvatar(int avatarIndex)
    {
        // Returns null outside the range rather than throwing.
        if (avatarIndex < 0 || avatarIndex >= _avatarList.Count) return null;
        return _avatarList[avatarIndex];
    }
    
    /// <summary>
    /// Retorna un avatar a través del nombre de su transform
    /// </summary>
    /// <param name="avatarName">Nombre</param>
    public Transform GetAvatar(string avatarName)
    {
        // The first match wins, so if names repeat, the male one is found. Returns null if no
        // avatar has that name.
        return _avatarList.FirstOrDefault(avatar => avatar.name == avatarName);
    }
    
    /// <summary>
    /// Avatares masculinos
    /// </summary>
    /// <returns>Transform de avatares</returns>
    public List<Transform> GetAvatarListH()
    {
        // Returns the live list. Changes made by callers affect this object.
        return _avatarListH;
    }
    
    /// <summary>
    /// Avatares femeninos
    /// </summary>
    /// <returns>Transform de avatares</returns>
    public List<Transform> GetAvatarListM()
    {
        return _avatarListM;
    }
    
    /// <summary>
    /// Retorna la lista de todos los avatares predefinidos
    /// </summary>
    /// <returns>Transform de avatares</returns>
    public List<Transform> GetAvatarList()
    {
        return _avatarList;
    }
}
