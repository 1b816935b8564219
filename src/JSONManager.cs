using System.IO;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Guarda los avatares personalizados del Avatar Composer en un archivo JSON, con el nombre de cada avatar como
/// clave, para que sigan ahí al volver a abrir el programa. Como los assets de los avatares, el archivo está bajo
/// Assets/Resources/AvatarAssets, relativo al directorio de trabajo (la raíz del proyecto en el editor).
/// </summary>
public static class JSONManager
{
    private const string NombreArchivo = "AvatarsCustom.json";

    /// <summary>
    /// Se calcula en cada uso, así sigue al directorio de trabajo actual.
    /// </summary>
    private static string RutaArchivo =>
        Path.Combine(Directory.GetCurrentDirectory(), "Assets", "Resources", "AvatarAssets", NombreArchivo);

    /// <summary>
    /// Lee el archivo en cada llamada y devuelve una copia nueva: los cambios en ella sólo quedan guardados con
    /// SetDict. Sin archivo, vacío o ilegible, devuelve un diccionario vacío.
    /// </summary>
    public static UDictionary<string, AvatarCustom> GetDict()
    {
        var ruta = RutaArchivo;
        if (!File.Exists(ruta))
        {
            return new UDictionary<string, AvatarCustom>();
        }

        try
        {
            var dict = JsonConvert.DeserializeObject<UDictionary<string, AvatarCustom>>(File.ReadAllText(ruta));
            return dict ?? new UDictionary<string, AvatarCustom>();
        }
        catch (JsonException e)
        {
            Debug.LogError("No se pudo leer " + ruta + ": " + e.Message);
            return new UDictionary<string, AvatarCustom>();
        }
    }

    /// <summary>
    /// Reemplaza el contenido del archivo por el diccionario dado, creando la carpeta si falta.
    /// </summary>
    public static void SetDict(UDictionary<string, AvatarCustom> dict)
    {
        var ruta = RutaArchivo;
        Directory.CreateDirectory(Path.GetDirectoryName(ruta));
        File.WriteAllText(ruta, JsonConvert.SerializeObject(dict ?? new UDictionary<string, AvatarCustom>(), Formatting.Indented));
    }
}
