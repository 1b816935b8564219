/*
 * Exports avatar meshes and materials to JSON files and rebuilds them from those files. A
 * context-menu entry walks the body-part folders under Resources/AvatarAssets for both genders.
 * For each subfolder it loads every asset with Resources.LoadAll and writes each Mesh and Material
 * as JSON beside it. Materials are split by shader property type, and each texture goes to its own
 * JSON file as PNG bytes. LoadMesh and LoadMaterial only find a file when given the same folder
 * and name used when saving: the defaults, or "Mesh-n" and "Material-0"/"Material-1" for eyes and
 * skin.
 */
using System.Collections.Generic;
using System.IO;
using System;
using UnityEngine;

public class MeshLoader : MonoBehaviour
{
    /// <summary>
    /// The path resolves against the process's working directory, so it reaches the project's
    /// Resources folder only when that directory is the project root.
    /// </summary>
    private readonly string pathSave = Path.Combine(Directory.GetCurrentDirectory(), "Assets", "Resources", "AvatarAssets");
    [ContextMenu("GuardarWea")]
    private void GuardarAssets()
    {
        // Every listed part is exported for both the "Hombre" and "Mujer" folders. Skin and Eyes
        // are then exported separately because SaveAssets names their files differently.
        foreach (string p in AvatarAssets.BodyParts)
        {
            SaveAssets("Hombre", p);
            SaveAssets("Mujer", p);
        }
        SaveAssets("Hombre", "Skin");
        SaveAssets("Mujer", "Skin");
        SaveAssets("Hombre", "Eyes");
        SaveAssets("Mujer", "Eyes");
    }
    public void SaveAssets(string genero, string parte)
    {
        var dir = Path.Combine(pathSave, genero, parte);
        // Each immediate subfolder is one asset set and gets its own JSON files.
        // Directory.GetDirectories throws if the part folder does not exist.
        var subDir = Directory.GetDirectories(dir);
        if (parte.Equals("Skin"))
        {
            foreach (string p in subDir)
            {
                // Cuts the absolute path down to one relative to Resources. For example, pathSave
                // + "/Hombre/Skin/A" becomes "AvatarAssets/Hombre/Skin/A", because the cut stops
                // just before the "AvatarAssets" segment.
                UnityEngine.Object[] res = Resources.LoadAll(p.Remove(0, pathSave.Length - "AvatarAssets".Length));
                foreach (UnityEngine.Object item in res)
                {
                    // A material whose name contains "body" in any case is saved as Material-0,
                    // and any other as Material-1. A second material of the same kind writes over
                    // the same file.
                    if (item is Material mat)
                        SaveMaterial(mat, p, $"Material-{(mat.ToString().ToLower().Contains("body") ? 0 : 1)}");
                }
            }
        }
        else if (parte.Equals("Eyes"))
        {
            foreach (string p in subDir)
            {
                // Meshes are numbered in load order, giving Mesh-0, Mesh-1 and so on. All
                // materials in the folder share the name "Material", so the last one loaded is the
                // one kept.
                int count = 0;
                UnityEngine.Object[] res = Resources.LoadAll(p.Remove(0, pathSave.Length - "AvatarAssets".Length));
                foreach (UnityEngine.Object item in res)
                {
                    if (item is Mesh mesh)
                    {
                        SaveMesh(mesh, p, $"Mesh-{count}");
                        count++;
                    }
                    else if (item is Material mat)
                        SaveMaterial(mat, p, "Material");
                }
            }
        }
        else
        {
            // Other parts use the default names, so a folder keeps one Mesh.json and one
            // Material.json, and later assets of the same kind overwrite earlier ones.
            foreach (string p in subDir)
            {
                UnityEngine.Object[] res = Resources.LoadAll(p.Remove(0, pathSave.Length - "AvatarAssets".Length));
                foreach (UnityEngine.Object item in res)
                {
                    if (item is Mesh mesh)
                        SaveMesh(mesh, p);
                    else if (item is Material mat)
                        SaveMaterial(mat, p);
                }
            }
        }
    }
    public Mesh LoadMesh(string path, string nombre = "Mesh")
    {
        // A missing file yields null rather than an exception.
        if (!File.Exists(Path.Combine(path, nombre + ".json")))
            return null;

        var json = File.ReadAllText(Path.Combine(path, nombre + ".json"));
        var mesh = JsonUtility.FromJson<MeshAGuardar>(json);
        // The initializer assigns vertices before triangles, so the triangle indices are checked
        // against vertices that already exist.
        return new Mesh()
        {
            vertices = mesh.vertices,
            triangles = mesh.triangulos,
            uv = mesh.uv,
            normals = mesh.normales,
            boneWeights = mesh.weights,
            bindposes = mesh.bindposes,
            bounds = mesh.bounds,
            tangents = mesh.tangentes
        };
    }
    public void SaveMesh(Mesh mesh, string path, string nombre = "Mesh")
    {
        // Each array is copied into a serializable holder because JsonUtility writes only the
        // public fields of such classes.
        MeshAGuardar m = new MeshAGuardar();
        m.setVert(mesh.vertices);
        m.setTriangulos(mesh.triangles);
        m.setUv(mesh.uv);
        m.setNormales(mesh.normals);
        m.setBoneWeight(mesh.boneWeights);
        m.setMatrix4x4(mesh.bindposes);
        m.setBounds(mesh.bounds);
        m.setTangentes(mesh.tangents);

        var json = JsonUtility.ToJson(m);
        File.WriteAllText(Path.Combine(path, nombre + ".json"), json);
    }

    /// <summary>
    /// Static and loaded lazily, so all MeshLoader instances share one default material, fetched on
    /// the first LoadMaterial call.
    /// </summary>
    public static Material defaultMat;

    public Material LoadMaterial(string path, string nombre = "Material")
    {
        if (defaultMat == null)
            defaultMat = Resources.Load<Material>("Default");
        if (!File.Exists(Path.Combine(path, nombre + ".json")))
            return null;

        var json = File.ReadAllText(Path.Combine(path, nombre + ".json"));
        var mat = JsonUtility.FromJson<MaterialAGuardar>(json);

        // Starting from a copy of the default keeps its shader, and every property absent from the
        // JSON keeps the default's value.
        Material m = new Material(defaultMat);


        foreach (int item in mat.textNames)
        {
            // The texture file name is rebuilt exactly as SaveMaterial writes it. For example,
            // name "Material" and property ID 42 give "Material-Textura-42.json".
            var jsonTextura = File.ReadAllText(Path.Combine(path, string.Format("{0}-Textura-{1}.json", nombre, item)));
            var t = JsonUtility.FromJson<TexturaAGuardar>(jsonTextura);

            TextureFormat tF = TextureFormat.RGB24;
            // Matches the saved enum name against every TextureFormat name and falls back to RGB24
            // when none match.
            foreach (var at in (TextureFormat[])Enum.GetValues(typeof(TextureFormat)))
            {
                if (at.ToString() == t.format)
                {
                    tF = at;
                    break;
                }
            }

            var tex = new Texture2D(t.sizeX, t.sizeY, tF, false);
            // LoadImage decodes the PNG bytes and resizes the texture to the image's size.
            tex.LoadImage(t.data);

            // Unknown wrap-mode names leave the texture's default wrap mode.
            switch (t.wrapMode)
            {
                case "Repeat":
                    tex.wrapMode = TextureWrapMode.Repeat;
                    break;
                case "Clamp":
                    tex.wrapMode = TextureWrapMode.Clamp;
                    break;
                case "Mirror":
                    tex.wrapMode = TextureWrapMode.Mirror;
                    break;
                case "MirrorOnce":
                    tex.wrapMode = TextureWrapMode.MirrorOnce;
                    break;
                default:
                    break;
            }


            tex.Apply();

            m.SetTexture(item, tex);
        }
        // Names and values are parallel arrays: index i of floatNames pairs with index i of
        // floats, and the same holds for vecNames and vectors.
        for (int i = 0; i < mat.floatNames.Length; i++)
            m.SetFloat(mat.floatNames[i], mat.floats[i]);
        for (int i = 0; i < mat.vecNames.Length; i++)
            m.SetVector(mat.vecNames[i], mat.vectors[i]);
        return m;
    }
    public void SaveMaterial(Material mat, string path, string nombre = "Material")
    {
        List<int> textNames = new List<int>();
        List<int> vecNames = new List<int>();
        List<int> floatNames = new List<int>();
        List<Vector4> vectores = new List<Vector4>();
        List<float> floats = new List<float>();
        var shad = mat.shader;
        for (int i = 0; i < shad.GetPropertyCount(); i++)
        {
            var p = shad.GetPropertyNameId(i);
            var tipo = mat.shader.GetPropertyType(i);
            // Property types other than these five are not saved.
            switch (tipo.ToString())
            {
                case "Texture":
                    var t = mat.GetTexture(p) as Texture2D;
                    // Empty slots and textures that are not Texture2D both come back null from the
                    // cast and are skipped.
                    if (t == null)
                        continue;
                    TexturaAGuardar text = new TexturaAGuardar();
                    text.format = t.format.ToString();
                    text.data = t.EncodeToPNG();
                    // The ID is recorded only after encoding succeeds, so LoadMaterial never looks
                    // for a texture file that was not written.
                    if (text.data == null)
                        continue;
                    textNames.Add(p);
                    text.sizeX = t.width;
                    text.sizeY = t.height;
                    text.wrapMode = t.wrapMode.ToString();
                    File.WriteAllText(Path.Combine(path, string.Format("{0}-Textura-{1}.json", nombre, p)), JsonUtility.ToJson(text));
                    break;
                case "Color":
                case "Vector":
                    // Colours and vectors are read as stored, through GetVector, as LoadMaterial
                    // sets them back with SetVector.
                    var v = mat.GetVector(p);
                    vecNames.Add(p);
                    vectores.Add(v);
                    break;
                case "Float":
                case "Range":
                    var f = mat.GetFloat(p);
                    floatNames.Add(p);
                    floats.Add(f);
                    break;
            }
        }
        MaterialAGuardar materialAGuardar = new MaterialAGuardar();
        materialAGuardar.textNames = textNames.ToArray();
        materialAGuardar.vecNames = vecNames.ToArray();
        materialAGuardar.vectors = vectores.ToArray();
        materialAGuardar.floatNames = floatNames.ToArray();
        materialAGuardar.floats = floats.ToArray();
        // The main file holds only property IDs and values. Texture pixels stay in the separate
        // per-texture files.
        File.WriteAllText(Path.Combine(path, nombre + ".json"), JsonUtility.ToJson(materialAGuardar));
    }


}


/// <summary>
/// Holds one texture: its pixel size, its wrap mode and format as enum names, and its PNG-encoded
/// data.
/// </summary>
[Serializable]
public class TexturaAGuardar
{
    public int sizeX, sizeY;
    public string wrapMode, format;
    public byte[] data;

}

/// <summary>
/// The name arrays hold shader property IDs from GetPropertyNameId, not property name strings.
/// </summary>
[Serializable]
public class MaterialAGuardar
{
    public int[] textNames;
    public int[] vecNames;
    public int[] floatNames;
    public Vector4[] vectors;
    public float[] floats;

}
/// <summary>
/// Fields mirror the Mesh properties that LoadMesh restores. Each setter assigns the given array
/// reference as is.
/// </summary>
[Serializable]
public class MeshAGuardar
{
    public int[] triangulos;
    public Vector3[] vertices;
    public Vector2[] uv;
    public Vector3[] normales;
    public BoneWeight[] weights;
    public Matrix4x4[] bindposes;
    public Bounds bounds;
    public Vector4[] tangentes;
    public void setTriangulos(int[] t)
    {
        triangulos = t; return;
    }
    public void setVert(Vector3[] v)
    {
        vertices = v; return;
    }
    public void setUv(Vector2[] uvs)
    {
        uv = uvs; return;
    }
    public void setNormales(Vector3[] nor)
    {
        normales = nor; return;
    }
    public void setBoneWeight(BoneWeight[] b)
    {
        weights = b; return;
    }
    public void setMatrix4x4(Matrix4x4[] m)
    {
        bindposes = m; return;
    }
    public void setBounds(Bounds b)
    {
        bounds = b; return;
    }
    public void setTangentes(Vector4[] t)
    {
        tangentes = t; return;
    }
}
