using System.Linq;
using System.Reflection;
using Menu;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class OptionsManagerTests : AvatarTest
    {
        private static readonly string[] Inputs =
            {"nickname_input", "nombreapellido_input", "photonRoom_input", "agoraChannel_input", "agoraAppId_input", "agoraToken_input"};

        private static object Field(OptionsManager o, string name)
            => typeof(OptionsManager).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

        /// <summary>The options panel as the Menu scene holds it, with its two preview templates.</summary>
        private static OptionsManager Options()
        {
            var go = new GameObject("Options");
            go.SetActive(false);
            var options = go.AddComponent<OptionsManager>();
            var dropdown = go.AddComponent<Dropdown>();
            dropdown.captionText = new GameObject("Label").AddComponent<Text>();
            void Set(string name, object value) => typeof(OptionsManager).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(options, value);
            Set("avatarList", dropdown);
            Set("avatarTemplateHombre", Preview().gameObject);
            Set("avatarTemplateMujer", Preview().gameObject);
            foreach (var input in Inputs) Set(input, new GameObject(input).AddComponent<InputField>());
            go.SetActive(true);
            Engine.Step();
            return options;
        }

        private static Dropdown List(OptionsManager o) => (Dropdown) Field(o, "avatarList");

        [Fact]
        public void LoadSettingsGivesDefaultsAndApplySavesEveryField()
        {
            OptionsManager.LoadSettings();
            Assert.Matches("^TeamMember[0-9]{4}$", OptionsManager.nickname);
            Assert.Equal(new[] {"ProyectoElnevio", "DefaultChannel", ""},
                new[] {OptionsManager.photonRoom, OptionsManager.agoraChannelName, OptionsManager.agoraAppId});

            new GameObject("AvatarAvailableList", typeof(AvatarAvailableList));
            var options = Options();
            Assert.Equal(OptionsManager.nickname, ((InputField) Field(options, "nickname_input")).text);
            var values = new[] {"Ana", "Ana Pérez", "Sala 1", "Canal 1", "app-1", "token-1"};
            for (int i = 0; i < Inputs.Length; i++) ((InputField) Field(options, Inputs[i])).text = values[i];
            List(options).value = 3;
            options.Apply();

            var keys = new[] {"nickname", "nombreapellido", "photonRoom", "channelName", "agoraAppId", "agoraToken"};
            Assert.Equal(values, keys.Select(k => PlayerPrefs.GetString(k)));
            Assert.Equal((3, "Diana", "Ana"), (PlayerPrefs.GetInt("avatar"), PlayerPrefs.GetString("avatarName"), PhotonNetwork.NickName));

            OptionsManager.nickname = OptionsManager.photonRoom = OptionsManager.avatarListName = null;
            OptionsManager.avatarListValue = 0;
            OptionsManager.LoadSettings();
            Assert.Equal(("Ana", "Sala 1", 3, "Diana"),
                (OptionsManager.nickname, OptionsManager.photonRoom, OptionsManager.avatarListValue, OptionsManager.avatarListName));
        }

        [Fact]
        public void DropdownListsMenWomenThenCustomAndShowsEachOnItsTemplate()
        {
            SaveCustom("Eva", 1, 1);
            SaveCustom("Leo", 0, 0);
            new GameObject("AvatarAvailableList", typeof(AvatarAvailableList));
            var options = Options();
            var hombre = (GameObject) Field(options, "avatarTemplateHombre");
            var mujer = (GameObject) Field(options, "avatarTemplateMujer");
            var names = new[] {"Andres", "Bruno", "Carla", "Diana", "Eva", "Leo"};
            Assert.Equal(names, List(options).options.Select(o => o.text));

            foreach (int i in new[] {0, 1, 2, 3, 4, 5, 1})
            {
                List(options).value = i;
                var shown = i < 2 || i == 5 ? hombre : mujer;
                Assert.True(shown.activeSelf && !(shown == hombre ? mujer : hombre).activeSelf);
                if (i < 4) Assert.Equal(names[i], Part(shown.transform, "Hair").sharedMaterial.name);
                else foreach (var p in Parts) Wears(shown.transform, i == 4 ? 1 : 0, p, i == 4 ? 1 : 0);
            }

            // Back in the menu (the avatar list kept from the first visit, the new copy goes):
            // the same six entries, and a woman still shows on the woman's template.
            Object.Destroy(options.gameObject);
            var copy = new GameObject("AvatarAvailableList", typeof(AvatarAvailableList));
            Engine.Step();
            Assert.False(copy);
            options = Options();
            Assert.Equal(names, List(options).options.Select(o => o.text));
            List(options).value = 3;
            Assert.True(((GameObject) Field(options, "avatarTemplateMujer")).activeSelf);
        }

        [Fact]
        public void PlayerAvatarWearsTheAvatarChosenInOptions()
        {
            SaveCustom("Eva", 1, 1);
            new GameObject("AvatarAvailableList", typeof(AvatarAvailableList));
            var options = Options();
            PhotonNetwork.ConnectUsingSettings();
            Engine.Step();
            PhotonNetwork.JoinOrCreateRoom("Sala", new RoomOptions(), TypedLobby.Default);
            Assert.True(Engine.RunUntil(() => PhotonNetwork.InRoom, 1));
            const string path = "PhotonPrefabs/Elegible_Avatars/Avatar Template";

            List(options).value = 2;
            options.Apply();
            var player = PhotonNetwork.Instantiate(path, Vector3.zero, Quaternion.identity);
            Assert.All(new[] {"Body", "Head", "Hair", "Top", "Bottom", "Footwear", "EyeLeft"},
                k => Assert.Equal("Carla", Part(player.transform, k).sharedMaterial.name));

            List(options).value = 4;
            options.Apply();
            player = PhotonNetwork.Instantiate(path, Vector3.zero, Quaternion.identity);
            foreach (var p in Parts) Wears(player.transform, 1, p, 1);

            // Another player's avatar is dressed by that player's own buffered RPC, never from here.
            var other = PhotonServer.PlayerJoins("Otro");
            Engine.Step();
            var remote = PhotonServer.InstantiateFor(other, path, Vector3.zero, Quaternion.identity);
            Assert.Null(Part(remote.transform, "Body").sharedMaterial);
        }
    }
}
