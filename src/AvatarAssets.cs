/*
 * Builds, once per program run, static caches of avatar meshes and materials read from numbered
 * folders under Assets/Resources/AvatarAssets, one set for Hombre (sexo 0) and one for Mujer (any
 * other sexo). All loading happens in static field initializers, so the first access to any member
 * runs every loader, and a missing folder or a bad folder name surfaces as a
 * TypeInitializationException. The getters only pick the male or female cache and index into it;
 * they never reload or copy, so callers receive the cached lists themselves.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Value type that pairs a mesh with its material; copies are independent, so a change must go
/// through an array element or a fresh value, not through a list indexer.
/// </summary>
public struct DatosMesh
{
    public Mesh mesh { get; set; }
    public Material material { get; set; }
}

/// <summary>
/// Maneja y carga una variedad de assets al iniciar el compositor
/// </summary>
public static class AvatarAssets
{
    /// <summary>
    /// Static initializers run in textual order, so this array and mshldr must stay above the asset
    /// fields whose loaders read them; placed below, the loaders would find them still null.
    /// </summary>
    public static readonly string[] BodyParts = new[]
        {"Bottom", "Hair", "Head", "Footwear", "Top", "Eyes", "Glasses", "Facewear", "Teeth"};

    private static MeshLoader mshldr = new MeshLoader();

    //Diccionario que contiene las mallas de cada parte del avatar
    //Siendo la clave el nombre de la parte del avatar y los valores la lista de mallas en orden ascendente
    private static UDictionary<string, List<DatosMesh>> _assetsHombre = LoadAssets(0);
    private static UDictionary<string, List<DatosMesh>> _assetsMujer = LoadAssets(1);

    //Lista de materiales para cada color de piel
    private static readonly List<Material[]> SkinAssetsHombre = LoadSkinAssets(0);
    private static readonly List<Material[]> SkinAssetsMujer = LoadSkinAssets(1);

    //Lista de mallas y materiales para los ojos
    private static readonly List<DatosMesh[]> eyesAssetsHombre = LoadEyesAssets(0);
    private static readonly List<DatosMesh[]> eyesAssetsMujer = LoadEyesAssets(1);

    //Métodos para acceder a los datos
    public static List<Material[]> GetSkinAssets(int sexo)
    {
        if (sexo == 0)
        {
            return SkinAssetsHombre;
        }
        else
        {
            return SkinAssetsMujer;
        }
    }

    /// <summary>
    /// value is not range checked here; an index past the list throws ArgumentOutOfRangeException,
    /// so callers wrap or clamp it first.
    /// </summary>
    public static Material[] GetSkinAsset(int value, int sexo)
    {
        if (sexo == 0)
        {
            return SkinAssetsHombre[value];
        }
        else
        {
            return SkinAssetsMujer[value];
        }
    }

    public static List<DatosMesh> GetAssets(string bodyPart, int sexo)
    {
        if (sexo == 0)
        {
            return _assetsHombre[bodyPart];
        }
        else
        {
            return _assetsMujer[bodyPart];
        }
    }

    public static DatosMesh GetAsset(string bodyPart, int value, int sexo)
    {
        if (sexo == 0)
        {
            return _assetsHombre[bodyPart][value];
        }
        else
        {
            return _assetsMujer[bodyPart][value];
        }
    }

    public static List<DatosMesh[]> GetEyesAssets(int sexo)
    {
        if (sexo == 0)
        {
            return eyesAssetsHombre;
        }
        else
        {
            return eyesAssetsMujer;
        }
    }

    public static DatosMesh[] GetEyesAsset(int value, int sexo)
    {
        if (sexo == 0)
        {
            return eyesAssetsHombre[value];
        }
        else
        {
            return eyesAssetsMujer[value];
        }
    }

    // Métodos Cargadores:

    private static UDictionary<string, List<DatosMesh>> LoadAssets(int sexo)
    {
        if (sexo == 0)
        {
            // The field is assigned here and then again by its initializer with this same
            // dictionary; the else branch does the same for _assetsMujer.
            _assetsHombre = new UDictionary<string, List<DatosMesh>>();
            foreach (var key in BodyParts)
            {
                _assetsHombre.Add(key, LoadAssets(key, sexo));
            }

            return _assetsHombre;
        }
        else
        {
            _assetsMujer = new UDictionary<string, List<DatosMesh>>();
            foreach (var key in BodyParts)
            {
                _assetsMujer.Add(key, LoadAssets(key, sexo));
            }
        }

        return _assetsMujer;
    }

    private static List<DatosMesh> LoadAssets(string key, int sexo)
    {
        // A relative path resolves against the process working directory, which must be the
        // project root for these folders to be found.
        var subDirectories = Directory.GetDirectories(sexo == 0
            ? "Assets/Resources/AvatarAssets/Hombre/" + key
            : "Assets/Resources/AvatarAssets/Mujer/" + key);
        Dictionary<int, DatosMesh> assets = new Dictionary<int, DatosMesh>();
        foreach (var dir in subDirectories)
        {
            DatosMesh datos = new DatosMesh
            {
                material = mshldr.LoadMaterial(dir, "Material"),
                mesh = mshldr.LoadMesh(dir, "Mesh")
            };
            // Folder names must be plain integers: int.Parse throws on anything else, and two
            // names that parse to the same number (such as 1 and 01) make Add throw.
            assets.Add(int.Parse(Path.GetFileName(dir)), datos);
        }

        List<DatosMesh> bodyParts = new List<DatosMesh>();
        // The list is rebuilt by index 0 to count-1, so folders must be numbered contiguously from
        // 0. With folders 0, 1 and 3, count is 3 and assets[2] throws KeyNotFoundException. The
        // order returned by GetDirectories does not matter.
        for (int i = 0; i < assets.Keys.Count; i++)
        {
            bodyParts.Add(assets[i]);
        }

        return bodyParts;
    }

    private static List<Material[]> LoadSkinAssets(int sexo)
    {
        var subDirectories = Directory.GetDirectories(sexo == 0
            ? "Assets/Resources/AvatarAssets/Hombre/Skin"
            : "Assets/Resources/AvatarAssets/Mujer/Skin");
        Dictionary<int, Material[]> assets = new Dictionary<int, Material[]>();
        foreach (var dir in subDirectories)
        {
            // Each skin folder yields two materials; callers use slot 1 for the head (face) and
            // slot 0 for the body.
            Material[] material =
            {
                mshldr.LoadMaterial(dir, "Material-0"),
                mshldr.LoadMaterial(dir, "Material-1")
            };
            assets.Add(int.Parse(Path.GetFileName(dir)), material);
        }

        List<Material[]> bodyParts = new List<Material[]>();
        for (int i = 0; i < assets.Keys.Count; i++)
        {
            bodyParts.Add(assets[i]);
        }

        return bodyParts;
    }

    private static List<DatosMesh[]> LoadEyesAssets(int sexo)
    {
        var subDirectories = Directory.GetDirectories(sexo == 0
            ? "Assets/Resources/AvatarAssets/Hombre/Eyes"
            : "Assets/Resources/AvatarAssets/Mujer/Eyes");
        Dictionary<int, DatosMesh[]> assets = new Dictionary<int, DatosMesh[]>();
        foreach (var dir in subDirectories)
        {
            // Each eye folder gives two meshes, slot 0 and slot 1, which then get one shared
            // material.
            DatosMesh[] datos =
            {
                new DatosMesh {mesh = mshldr.LoadMesh(dir, "Mesh-0")},
                new DatosMesh {mesh = mshldr.LoadMesh(dir, "Mesh-1")}
            };
            Material material = mshldr.LoadMaterial(dir, "Material");
            // Assigning through the array element changes the stored struct in place; the same
            // line on a List element would not compile.
            datos[0].material = material;
            datos[1].material = material;
            assets.Add(int.Parse(Path.GetFileName(dir)), datos);
        }

        List<DatosMesh[]> bodyParts = new List<DatosMesh[]>();
        for (int i = 0; i < assets.Keys.Count; i++)
        {
            bodyParts.Add(assets[i]);
        }

        return bodyParts;
    }
}
