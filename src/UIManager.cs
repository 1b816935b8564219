/*
 * Singleton created on the first GetInstance call and reused afterwards; mostrarMensaje only
 * writes its text to the Unity log.
 */
using UnityEngine;

public class UIManager
{
    private static UIManager _instance;
    private UIManager() { }

    public static UIManager GetInstance()
    {
        if (_instance == null) 
        {
            _instance = new UIManager();
        }
        return _instance;
    }

    public void mostrarMensaje(string mensaje)
    {
        Debug.Log(mensaje);
    }
}
