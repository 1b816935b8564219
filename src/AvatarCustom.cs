using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// Avatar personalizado creado en el Avatar Composer: su nombre, su sexo y el índice elegido para cada parte.
/// JSONManager lo guarda en su archivo JSON con los campos "name", "sexo" y "partes".
/// </summary>
public class AvatarCustom
{
    /// <summary>
    /// Nombre del avatar; es también su clave en el diccionario de JSONManager.
    /// </summary>
    public string name;

    /// <summary>
    /// 0 es hombre y cualquier otro valor mujer, como en AvatarAssets.
    /// </summary>
    public int sexo;

    /// <summary>
    /// Índice elegido por parte: "Skin" y las claves de AvatarAssets.BodyParts ("Eyes" incluido). Cada índice
    /// apunta a la lista de AvatarAssets del sexo del avatar. Una parte ausente no se cambia al cargar el avatar.
    /// </summary>
    public Dictionary<string, int> partes = new Dictionary<string, int>();

    /// <summary>
    /// Usado por Json.NET al leer el archivo; los campos se llenan después.
    /// </summary>
    [JsonConstructor]
    private AvatarCustom()
    {
    }

    /// <summary>
    /// Avatar nuevo, todavía sin partes elegidas.
    /// </summary>
    public AvatarCustom(string nombre, int sexo)
    {
        name = nombre;
        this.sexo = sexo;
    }

    /// <summary>
    /// Vuelca el avatar en el diccionario que lee AvatarTemplate.LoadCustomAvatar: "Sexo" y el índice de cada parte.
    /// Devuelve siempre un diccionario nuevo, porque LoadCustomAvatar le quita "Sexo" al que recibe.
    /// "Skin" va al final: la piel pone el material de la cabeza, y la parte "Head" lo pisaría si se aplicara después.
    /// </summary>
    public Dictionary<string, int> GetData()
    {
        var data = new Dictionary<string, int> {{"Sexo", sexo}};
        foreach (var parte in partes)
        {
            if (parte.Key != "Skin")
            {
                data[parte.Key] = parte.Value;
            }
        }

        if (partes.TryGetValue("Skin", out var skin))
        {
            data["Skin"] = skin;
        }

        return data;
    }
}
