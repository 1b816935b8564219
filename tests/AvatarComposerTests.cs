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
        private readonly string _kept = File.Exists(Saved) ? File.ReadAllText(Saved) : null;

        protected static string[] Parts => AvatarAssets.BodyParts.Append("Skin").ToArray();

        protected AvatarTest() => File.Delete(Saved);

        public override void Dispose()
        {
            base.Dispose();
            if (_kept == null) File.Delete(Saved);
            else File.WriteAllText(Saved, _kept);
        }

        protected static void BreakSavedFile() => File.WriteAllText(Saved, "{ \"Ana\": ");

        protected static AvatarTemplate Preview()
            => Object.Instantiate(Resources.Load<GameObject>("AvatarComposer/AvatarPreview")).GetComponent<AvatarTemplate>();

        /// <summary>The renderer AvatarTemplate binds to the key (the name after the last "_").</summary>
        protected static SkinnedMeshRenderer Part(Component avatar, string key)
            => avatar.GetComponentsInChildren<SkinnedMeshRenderer>(true).Single(r => r.name.Split('_').Last() == key);

        protected static void SaveCustom(string name, int sexo, int index)
        {
            var dict = JSONManager.GetDict();
            var avatar = new AvatarCustom(name, sexo);
            foreach (var p in Parts) avatar.partes[p] = index;
            dict[name] = avatar;
            JSONManager.SetDict(dict);
        }

        /// <summary>The avatar shows choice i of the part for that sex, as AvatarAssets loaded it.</summary>
        protected static void Wears(Component a, int sexo, string part, int i)
        {
            if (part == "Skin")
            {
                var skin = AvatarAssets.GetSkinAsset(i, sexo);
                Assert.Same(skin[0], Part(a, "Body").sharedMaterial);
                Assert.Same(skin[1], Part(a, "Head").sharedMaterial);
            }
            else if (part == "Eyes")
            {
                var eyes = AvatarAssets.GetEyesAsset(i, sexo);
                Assert.Same(eyes[0].mesh, Part(a, "EyeLeft").sharedMesh);
                Assert.Same(eyes[1].mesh, Part(a, "EyeRight").sharedMesh);
                Assert.Same(eyes[0].material, Part(a, "EyeRight").sharedMaterial);
            }
            else
            {
                var asset = AvatarAssets.GetAsset(part, i, sexo);
                Assert.Same(asset.mesh, Part(a, part).sharedMesh);
                if (part != "Head") Assert.Same(asset.material, Part(a, part).sharedMaterial);
            }
        }
    }

    public class AvatarComposerTests : AvatarTest
    {
        private static AvatarComposer Composer()
        {
            new GameObject("AvatarAvailableList", typeof(AvatarAvailableList));
            var composer = Object.Instantiate(Resources.Load<GameObject>("AvatarComposer/AvatarComposer")).GetComponent<AvatarComposer>();
            Engine.Step();
            return composer;
        }

        private static string[] Names(Transform content) => content.Cast<Transform>().Select(t => t.name).ToArray();

        private static void Click(Transform button)
            => ExecuteEvents.Execute(button.gameObject, new PointerEventData(null), ExecuteEvents.pointerClickHandler);

        [Fact]
        public void CreateChooseCycleSaveRestartAndDelete()
        {
            var composer = Composer();
            Transform content = composer.avatarDataContent;
            Assert.Equal(new[] {"ButtonNewAvatar(Clone)"}, Names(content));
            Assert.False(composer.display.activeSelf);

            composer.AgregarAvatar();
            Assert.True(composer.ventanaCrear.activeSelf);
            composer.CrearAvatar("Ana", 1);
            Engine.Step();
            Assert.False(composer.ventanaCrear.activeSelf);
            Assert.Equal(new[] {"ButtonAvatar(Clone)", "ButtonNewAvatar(Clone)"}, Names(content));
            Assert.Equal("Ana", content.GetChild(0).GetComponentInChildren<Text>().text);
            Assert.Equal(1, JSONManager.GetDict()["Ana"].sexo);

            Click(content.GetChild(0));
            var mujer = composer.avatarMujer.GetComponent<AvatarTemplate>();
            Assert.True(composer.display.activeSelf && composer.avatarMujer.activeSelf && !composer.avatarHombre.activeSelf);
            Assert.Equal("Ana", composer.settings.nombre.text);
            foreach (var p in Parts) Wears(mujer, 1, p, 0);
            Assert.Same(mujer.cuerpo, Part(mujer, "Body").sharedMesh);

            // Forward, forward past the end (back to the first), back below the first (to the last).
            foreach (var p in Parts)
            {
                composer.settings.Siguiente(p);
                Wears(mujer, 1, p, 1);
                composer.settings.Siguiente(p);
                Wears(mujer, 1, p, 0);
                composer.settings.Anterior(p);
                Wears(mujer, 1, p, 1);
            }
            Assert.All(JSONManager.GetDict()["Ana"].partes.Values, v => Assert.Equal(0, v));
            composer.GuardarAvatar();
            Assert.All(JSONManager.GetDict()["Ana"].partes.Values, v => Assert.Equal(1, v));

            Engine.Reset();
            composer = Composer();
            Assert.Equal(new[] {"ButtonAvatar(Clone)", "ButtonNewAvatar(Clone)"}, Names(composer.avatarDataContent));
            Click(composer.avatarDataContent.GetChild(0));
            foreach (var p in Parts) Wears(composer.avatarMujer.transform, 1, p, 1);

            composer.EliminarAvatar();
            Engine.Step();
            Assert.Empty(JSONManager.GetDict());
            Assert.Equal(new[] {"ButtonNewAvatar(Clone)"}, Names(composer.avatarDataContent));
            Assert.False(composer.display.activeSelf);
        }

        [Fact]
        public void SameNameOverwritesAPresetNameShowsThePresetAndABrokenFileListsNothing()
        {
            var composer = Composer();
            composer.CrearAvatar("Andres", 1);
            Engine.Step();
            composer.CrearAvatar("Andres", 0);
            Engine.Step();
            Assert.Equal(0, JSONManager.GetDict().Single().Value.sexo);
            Assert.Equal(new[] {"ButtonAvatar(Clone)", "ButtonNewAvatar(Clone)"}, Names(composer.avatarDataContent));

            Click(composer.avatarDataContent.GetChild(0));
            Assert.True(composer.avatarHombre.activeSelf);
            Assert.Equal("Andres", Part(composer.avatarHombre.transform, "Hair").sharedMaterial.name);

            BreakSavedFile();
            Engine.Reset();
            composer = Composer();
            Assert.Equal(new[] {"ButtonNewAvatar(Clone)"}, Names(composer.avatarDataContent));
        }
    }
}
