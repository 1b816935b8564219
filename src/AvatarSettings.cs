using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Panel del Avatar Composer que guarda y muestra las elecciones del avatar abierto: su nombre, su sexo y el
/// índice de cada parte. AvatarComposer no guarda esos índices (Incrementar y Decrementar reciben el índice y
/// devuelven el usado), así que se guardan aquí, y GetAvatar los entrega para guardar el avatar.
/// </summary>
public class AvatarSettings : MonoBehaviour
{
    //Texto donde se muestra el nombre del avatar abierto
    public Text nombre;

    //Texto de cada parte ("Skin" o una clave de AvatarAssets.BodyParts) donde se muestra la opción elegida
    public UDictionary<string, Text> opciones;

    private AvatarCustom _avatar;

    /// <summary>
    /// Toma una copia del avatar, así sus cambios no tocan el objeto de quien llama hasta que se guarde. Las partes
    /// que el avatar no trae empiezan en 0.
    /// </summary>
    public void SetSettings(AvatarCustom avatar)
    {
        _avatar = Copiar(avatar);
        foreach (var parte in Partes())
        {
            if (!_avatar.partes.ContainsKey(parte))
            {
                _avatar.partes[parte] = 0;
            }
        }

        Mostrar();
    }

    /// <summary>
    /// Copia de las elecciones actuales; null si todavía no se abrió ningún avatar.
    /// </summary>
    public AvatarCustom GetAvatar()
    {
        return _avatar == null ? null : Copiar(_avatar);
    }

    /// <summary>
    /// Para el botón "siguiente" de una parte: pasa el índice ya avanzado y guarda el que el compositor usó (vuelve
    /// a 0 al pasar el final).
    /// </summary>
    public void Siguiente(string parte)
    {
        if (_avatar == null) return;
        _avatar.partes[parte] = AvatarComposer.composer.Incrementar(Indice(parte) + 1, parte);
        MostrarParte(parte);
    }

    /// <summary>
    /// Para el botón "anterior" de una parte: debajo de 0 vuelve a la última opción.
    /// </summary>
    public void Anterior(string parte)
    {
        if (_avatar == null) return;
        _avatar.partes[parte] = AvatarComposer.composer.Decrementar(Indice(parte) - 1, parte);
        MostrarParte(parte);
    }

    private int Indice(string parte)
    {
        return _avatar.partes.TryGetValue(parte, out var indice) ? indice : 0;
    }

    private void Mostrar()
    {
        if (nombre != null)
        {
            nombre.text = _avatar.name;
        }

        foreach (var parte in _avatar.partes.Keys)
        {
            MostrarParte(parte);
        }
    }

    /// <summary>
    /// Muestra la opción contando desde 1: el índice 0 se ve como "1".
    /// </summary>
    private void MostrarParte(string parte)
    {
        if (opciones == null || !opciones.ContainsKey(parte) || opciones[parte] == null) return;
        opciones[parte].text = (Indice(parte) + 1).ToString();
    }

    /// <summary>
    /// Las partes de AvatarAssets.BodyParts y al final "Skin".
    /// </summary>
    private static IEnumerable<string> Partes()
    {
        foreach (var parte in AvatarAssets.BodyParts)
        {
            yield return parte;
        }

        yield return "Skin";
    }

    private static AvatarCustom Copiar(AvatarCustom avatar)
    {
        var copia = new AvatarCustom(avatar.name, avatar.sexo);
        foreach (var parte in avatar.partes)
        {
            copia.partes[parte.Key] = parte.Value;
        }

        return copia;
    }
}
