/*
 * Keeps the custom-avatar JSON file out of each test's way: AvatarTest reads the file's text,
 * deletes the file, and in Dispose writes the text back or deletes whatever the test wrote. It
 * also gives helpers that instantiate the preview prefab, find a renderer by the last segment of
 * its name, store an avatar through JSONManager, and check that a part shows the mesh and material
 * AvatarAssets returns. AvatarComposerTests drives the avatar menu: it creates two avatars, cycles
 * every part, saves, restarts, deletes one, and finally corrupts the file.
 */
using System.IO;
using System.Linq;
using Tests.Support;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// JSONManager keeps custom avatars in Assets/Resources/AvatarAssets: each test starts without
    /// that file and puts back whatever was there.
    /// </summary>
    public abstract class AvatarTest : EngineTest
    {
        private static readonly string Saved = Path.Combine(Root, "Assets/Resources/AvatarAssets/AvatarsCustom.json");
        /// <summary>
        /// Field initializers run before the constructor body, so the old text is captured before
        /// the constructor deletes the file.
        /// </summary>
        private readonly string _kept = File.Exists(Saved) ? File.ReadAllText(Saved) : null;

        /// <summary>
        /// Every body part plus "Skin", which is handled apart from the meshes.
        /// </summary>
        protected static string[] Parts => AvatarAssets.BodyParts.Append("Skin").ToArray();

        protected AvatarTest() => File.Delete(Saved);

        /// <summary>
        /// The base is disposed first; then the file is put back, or removed when none existed
        /// before the test.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            if (_kept == null) File.Delete(Saved);
            else File.WriteAllText(Saved, _kept);
        }

        /// <summary>
        /// Writes JSON cut off mid-object; after a restart the composer then lists no saved
        /// avatars.
        /// </summary>
        protected static void BreakSavedFile() => File.WriteAllText(Saved, "{ \"Ana\": ");

        protected static AvatarTemplate Preview()
            => Object.Instantiate(Resources.Load<GameObject>("AvatarComposer/AvatarPreview")).GetComponent<AvatarTemplate>();

        /// <summary>The renderer AvatarTemplate binds to the key (the name after the last "_").</summary>
        protected static SkinnedMeshRenderer Part(Component avatar, string key)
            => avatar.GetComponentsInChildren<SkinnedMeshRenderer>(true).Single(r => r.name.Split('_').Last() == key);

        protected static void SaveCustom(string name, int sexo, int index)
        {
            // Read, change, write back: other avatars in the file are kept, and an existing avatar
            // of the same name is replaced.
            var dict = JSONManager.GetDict();
            var avatar = new AvatarCustom(name, sexo);
            // Every part, Skin included, gets the same choice index.
            foreach (var p in Parts) avatar.partes[p] = index;
            dict[name] = avatar;
            JSONManager.SetDict(dict);
        }

        /// <summary>The avatar shows choice i of the part for that sex, as AvatarAssets loaded it.</summary>
        protected static void Wears(Component a, int sexo, string part, int i)
        {
            // Skin is two materials: element 0 on Body and element 1 on Head.
            if (part == "Skin")
            {
                var skin = AvatarAssets.GetSkinAsset(i, sexo);
                Assert.Same(skin[0], Part(a, "Body").sharedMaterial);
                Assert.Same(skin[1], Part(a, "Head").sharedMaterial);
            }
            else if (part == "Eyes")
            {
                // Eyes give one mesh per eye, while only element 0's material is checked, on the
                // right eye.
                var eyes = AvatarAssets.GetEyesAsset(i, sexo);
                Assert.Same(eyes[0].mesh, Part(a, "EyeLeft").sharedMesh);
                Assert.Same(eyes[1].mesh, Part(a, "EyeRight").sharedMesh);
                Assert.Same(eyes[0].material, Part(a, "EyeRight").sharedMaterial);
            }
            else
            {
                var asset = AvatarAssets.GetAsset(part, i, sexo);
                Assert.Same(asset.mesh, Part(a, part).sharedMesh);
                // Head's mesh is checked but not its material, which the skin check covers.
                if (part != "Head") Assert.Same(asset.material, Part(a, part).sharedMaterial);
            }
        }
    }

    public class AvatarComposerTests : AvatarTest
    {
        private AvatarComposer _composer;

        private void Composer()
        {
            MenuScene.Open();
            MenuScene.Click("titleMenu/Avatares");
            // Looked up by its scene path each time, so after Engine.Reset the field points at the
            // new instance.
            _composer = GameObject.Find("avatarMenu/AvatarComposer").GetComponent<AvatarComposer>();
        }

        /// <summary>
        /// Child object names in order; avatar buttons come before the single new-avatar button.
        /// </summary>
        private string[] Names() => _composer.avatarDataContent.Cast<Transform>().Select(t => t.name).ToArray();

        private static void Click(Transform button)
            => Assert.True(ExecuteEvents.Execute(button.gameObject, new PointerEventData(null), ExecuteEvents.pointerClickHandler));

        private void Click(string path) => Click(_composer.transform.Find(path));

        /// <summary>The new-avatar button, the typed name and the sex button of the create window.</summary>
        private void Create(string name, string sexo)
        {
            // Opens the create window through the new-avatar button's clone path.
            Click("Lista/Content/ButtonNewAvatar(Clone)");
            Assert.True(_composer.ventanaCrear.activeSelf);
            _composer.nombreNuevo.GetComponent<InputField>().text = name;
            // The sex button is the child named "Mujer" or "Hombre" in the create window.
            Click("VentanaCrear/" + sexo);
            // One frame lets the window close before that is checked.
            Engine.Step();
            Assert.False(_composer.ventanaCrear.activeSelf);
        }

        [Fact]
        public void CreateAManWhileAWomanIsOpenCycleSaveRestartAndDelete()
        {
            Composer();
            // With no saved file, the list holds only the new-avatar button and no avatar is
            // displayed.
            Assert.Equal(new[] {"ButtonNewAvatar(Clone)"}, Names());
            Assert.False(_composer.display.activeSelf);

            Create("Lucia", "Mujer");
            Assert.Equal(new[] {"ButtonAvatar(Clone)", "ButtonNewAvatar(Clone)"}, Names());
            Assert.Equal("Lucia", _composer.avatarDataContent.GetChild(0).GetComponentInChildren<Text>().text);
            // A woman is stored with sexo 1; a man, below, with 0.
            Assert.Equal(1, JSONManager.GetDict()["Lucia"].sexo);
            var mujer = _composer.avatarMujer.GetComponent<AvatarTemplate>();
            Assert.True(_composer.display.activeSelf && _composer.avatarMujer.activeSelf && !_composer.avatarHombre.activeSelf);
            Assert.Equal("Lucia", _composer.settings.nombre.text);
            // A new avatar wears choice 0 of every part.
            foreach (var p in Parts) Wears(mujer, 1, p, 0);
            // The Body renderer keeps the template's `cuerpo` mesh.
            Assert.Same(mujer.cuerpo, Part(mujer, "Body").sharedMesh);

            // The new man is the preview shown and edited; the woman's stays as it was.
            Create("Mateo", "Hombre");
            Assert.Equal(0, JSONManager.GetDict()["Mateo"].sexo);
            Assert.True(_composer.avatarHombre.activeSelf && !_composer.avatarMujer.activeSelf);
            Assert.Equal("Mateo", _composer.settings.nombre.text);
            // Forward, forward past the end (back to the first), back below the first (to the last).
            foreach (var p in Parts)
            {
                Click($"Settings/{p}/Siguiente");
                Wears(_composer.avatarHombre.transform, 0, p, 1);
                Click($"Settings/{p}/Siguiente");
                // Two clicks forward return to choice 0, so the man's parts are expected to have
                // two choices each.
                Wears(_composer.avatarHombre.transform, 0, p, 0);
                Click($"Settings/{p}/Anterior");
                Wears(_composer.avatarHombre.transform, 0, p, 1);
                // Editing the man's preview leaves the woman's preview on choice 0.
                Wears(mujer, 1, p, 0);
            }
            // Cycling changes the preview only; the stored choices stay 0 until Guardar.
            Assert.All(JSONManager.GetDict()["Mateo"].partes.Values, v => Assert.Equal(0, v));
            Click("Settings/Guardar");
            Assert.All(JSONManager.GetDict()["Mateo"].partes.Values, v => Assert.Equal(1, v));

            Engine.Reset();
            Composer();
            // After Engine.Reset both saved avatars come back as buttons.
            Assert.Equal(new[] {"ButtonAvatar(Clone)", "ButtonAvatar(Clone)", "ButtonNewAvatar(Clone)"}, Names());
            Click(_composer.avatarDataContent.GetChild(1));
            // Opening the second button shows the man's saved choice 1 on every part.
            foreach (var p in Parts) Wears(_composer.avatarHombre.transform, 0, p, 1);

            Click("Settings/Eliminar");
            Engine.Step();
            // Eliminar removes only the open avatar from the file.
            Assert.Equal(new[] {"Lucia"}, JSONManager.GetDict().Keys);
            Assert.Equal(new[] {"ButtonAvatar(Clone)", "ButtonNewAvatar(Clone)"}, Names());
            // After deleting, its button is gone and the display is hidden.
            Assert.False(_composer.display.activeSelf);

            BreakSavedFile();
            Engine.Reset();
            Composer();
            // A file that cannot be parsed leaves the list with the new-avatar button only.
            Assert.Equal(new[] {"ButtonNewAvatar(Clone)"}, Names());
        }
    }
}
