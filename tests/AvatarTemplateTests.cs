/*
 * Checks AvatarTemplate and MeshLoader directly, without a menu: preset models replace every
 * part's material, clear parts the preset lacks, and ignore unknown names, both through LoadModel
 * and through the LoadPredefinedAvatarRPC sent on another object's PhotonView. Custom dictionaries
 * apply only with a "Sexo" entry and skip unknown parts and bad indexes. MeshLoader's saved meshes
 * and materials are read back in a temporary project under PersistentDataPath.
 */
using System.Collections.Generic;
using System.IO;
using Photon.Pun;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class AvatarTemplateTests : AvatarTest
    {
        [Fact]
        public void PresetsReplaceEveryPartClearWhatTheyLackAndRpcsFindTheirView()
        {
            // An AvatarAvailableList object is created before the previews load any model.
            new GameObject("AvatarAvailableList", typeof(AvatarAvailableList));
            AvatarTemplate a = Preview(), b = Preview();
            a.LoadModel("Andres");
            // The preset gives every skinned renderer a material named after it.
            Assert.All(a.GetComponentsInChildren<SkinnedMeshRenderer>(), r => Assert.Equal("Andres", r.sharedMaterial.name));

            a.LoadModel("Bruno");
            Assert.Equal("Bruno", Part(a, "Body").sharedMaterial.name);
            // A preset without glasses or facewear leaves those renderers with no material.
            Assert.Null(Part(a, "Glasses").sharedMaterial);
            Assert.Null(Part(a, "Facewear").sharedMaterial);
            a.LoadModel("Nadie");
            // An unknown preset name changes nothing.
            Assert.Equal("Bruno", Part(a, "Body").sharedMaterial.name);

            // Sent through b's view, the RPC dresses the view named by its id.
            var pv = b.GetComponent<PhotonView>();
            // The RPC goes out on b's view but carries a's ViewID, so it must dress a.
            int id = a.GetComponent<PhotonView>().ViewID;
            pv.RPC("LoadPredefinedAvatarRPC", RpcTarget.All, id, "Carla");
            pv.RPC("LoadPredefinedAvatarRPC", RpcTarget.All, id, "Nadie");
            pv.RPC("LoadPredefinedAvatarRPC", RpcTarget.All, id + 999, "Diana");
            // Of the three calls only the first shows: an unknown preset and an unknown view id
            // change nothing.
            Assert.Equal("Carla", Part(a, "Body").sharedMaterial.name);
            // b itself is never dressed, so its body still has no material.
            Assert.Null(Part(b, "Body").sharedMaterial);
        }

        [Fact]
        public void CustomDataNeedsSexoAndSkipsUnknownPartsAndIndexesOutOfRange()
        {
            new GameObject("AvatarAvailableList", typeof(AvatarAvailableList));
            var a = Preview();
            a.LoadModel("Andres");
            a.LoadCustomAvatar(new Dictionary<string, int> {{"Hair", 1}});
            // Without "Sexo" the dictionary is ignored and hair keeps the preset.
            Assert.Equal("Andres", Part(a, "Hair").sharedMaterial.name);

            var data = new Dictionary<string, int>
                {{"Sexo", 1}, {"Hair", 1}, {"Top", 2}, {"Glasses", -1}, {"Eyes", 2}, {"Armature", 0}, {"Skin", 1}};
            a.LoadCustomAvatar(data);
            // "Sexo" is removed from the caller's own dictionary.
            Assert.False(data.ContainsKey("Sexo"));
            Wears(a, 1, "Hair", 1);
            Wears(a, 1, "Skin", 1);
            // The Body renderer keeps the template's `cuerpo` mesh after the skin changes.
            Assert.Same(a.cuerpo, Part(a, "Body").sharedMesh);
            // Top and Eyes at index 2, Glasses at -1, and Teeth, which the data does not name, all
            // keep the preset material.
            foreach (var kept in new[] {"Top", "Glasses", "EyeLeft", "Teeth"})
                Assert.Equal("Andres", Part(a, kept).sharedMaterial.name);
        }

        [Fact]
        public void MeshLoaderWritesWhatItReadsBack()
        {
            // A throwaway project under PersistentDataPath holding Assets/Resources.
            string project = Path.Combine(Engine.PersistentDataPath, "project"), res = Path.Combine(project, "Assets/Resources");
            // Folder for choice 0 of a part of the "Hombre" set.
            string Dir(string part) => Path.Combine(res, "AvatarAssets/Hombre", part, "0");
            void Write(string file, string text)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(res, file)));
                File.WriteAllText(Path.Combine(res, file), text);
            }
            // One triangle with vertices (0,0,0), (1,0,0) and (0,1,0); the second eye mesh moves
            // the third vertex to y 2.
            const string tri = "{\"$type\":\"UnityEngine.Mesh\",\"vertices\":[[0,0,0],[1,0,0],[0,1,0]],\"triangles\":[0,1,2]}";
            Write("AvatarAssets/Hombre/Skin/0/Wolf3D_Skin.mat", "{\"_color\":[0,1,0,1]}");
            Write("AvatarAssets/Hombre/Skin/0/Wolf3D_Body.mat", "{\"_color\":[1,0,0,1]}");
            Write("AvatarAssets/Hombre/Eyes/0/A.asset", tri);
            Write("AvatarAssets/Hombre/Eyes/0/B.asset", tri.Replace("[0,1,0]", "[0,2,0]"));
            Write("AvatarAssets/Hombre/Eyes/0/Ojos.mat", "{\"_color\":[1,0,1,1]}");
            Write("AvatarAssets/Hombre/Hair/0/Pelo.asset", tri);
            Write("AvatarAssets/Hombre/Hair/0/Pelo.mat", "{\"_color\":[0,0,1,1]}");
            // Default.mat is copied from the real project into the throwaway one.
            File.Copy(Path.Combine(Root, "Assets/Resources/Default.mat"), Path.Combine(res, "Default.mat"));
            // The loader runs with the throwaway project as current directory.
            Directory.SetCurrentDirectory(project);

            var loader = new MeshLoader();
            foreach (var part in new[] {"Skin", "Eyes", "Hair"}) loader.SaveAssets("Hombre", part);
            // Material-0 comes back red, the body file, and Material-1 green, the skin file.
            Assert.Equal(Color.red, loader.LoadMaterial(Dir("Skin"), "Material-0").color);
            Assert.Equal(Color.green, loader.LoadMaterial(Dir("Skin"), "Material-1").color);
            // Mesh-0 is A's triangle (third vertex y 1) and Mesh-1 is B's (y 2).
            Assert.Equal(1, loader.LoadMesh(Dir("Eyes"), "Mesh-0").vertices[2].y);
            Assert.Equal(2, loader.LoadMesh(Dir("Eyes"), "Mesh-1").vertices[2].y);
            // A part with one material loads it without a name.
            Assert.Equal(Color.magenta, loader.LoadMaterial(Dir("Eyes")).color);
            Assert.Equal(new[] {0, 1, 2}, loader.LoadMesh(Dir("Hair")).triangles);
            Assert.Equal(Color.blue, loader.LoadMaterial(Dir("Hair")).color);
            // An unknown name gives null for both mesh and material.
            Assert.Null(loader.LoadMesh(Dir("Hair"), "Nada"));
            Assert.Null(loader.LoadMaterial(Dir("Hair"), "Nada"));

            var mesh = new Mesh
            {
                vertices = new[] {Vector3.zero, Vector3.up}, triangles = new[] {0, 1, 1}, uv = new[] {Vector2.one, Vector2.zero},
                normals = new[] {Vector3.back, Vector3.back}, tangents = new[] {new Vector4(1, 0, 0, -1), new Vector4(0, 1, 0, 1)},
                boneWeights = new[] {new BoneWeight {boneIndex1 = 2, weight0 = 0.25f}, new BoneWeight()},
                bindposes = new[] {Matrix4x4.TRS(Vector3.up, Quaternion.identity, Vector3.one)}, bounds = new Bounds(Vector3.up, Vector3.one)
            };
            loader.SaveMesh(mesh, Dir("Hair"), "Otro");
            var back = loader.LoadMesh(Dir("Hair"), "Otro");
            // Every listed array and the bounds must come back equal after SaveMesh and LoadMesh.
            Assert.Equal(new object[] {mesh.vertices, mesh.triangles, mesh.uv, mesh.normals, mesh.tangents, mesh.boneWeights, mesh.bindposes, mesh.bounds},
                new object[] {back.vertices, back.triangles, back.uv, back.normals, back.tangents, back.boneWeights, back.bindposes, back.bounds});

            var tex = new Texture2D(2, 1) {wrapMode = TextureWrapMode.Clamp};
            tex.SetPixels(new[] {Color.red, Color.blue});
            var mat = new Material {mainTexture = tex, color = Color.cyan};
            mat.SetFloat("_Metallic", 0.5f);
            loader.SaveMaterial(mat, Dir("Hair"), "Con");
            var read = loader.LoadMaterial(Dir("Hair"), "Con");
            var t = (Texture2D) read.mainTexture;
            // The texture's wrap mode and both pixels survive, along with the color and the
            // _Metallic float.
            Assert.Equal((TextureWrapMode.Clamp, Color.red, Color.blue), (t.wrapMode, t.GetPixel(0, 0), t.GetPixel(1, 0)));
            Assert.Equal((Color.cyan, 0.5f), (read.color, read.GetFloat("_Metallic")));
        }
    }
}
