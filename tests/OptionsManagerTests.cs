/*
 * Tests the options menu of the Menu scene. It checks the defaults OptionsManager's static fields
 * hold when the scene opens, and the values Aplicar writes to PlayerPrefs. It also checks the
 * avatar dropdown with its man and woman preview templates and drag-to-turn, and how the chosen
 * avatar reaches the player spawned in the Test scene. After Engine.Reset the tests clear the
 * relevant static fields themselves before reopening the menu, so whatever the menu shows
 * afterwards has to come from what was saved.
 */
using System.Linq;
using Menu;
using Photon.Pun;
using Tests.Support;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>Job 2: the options menu of the Menu scene.</summary>
    public class OptionsManagerTests : AvatarTest
    {
        /// <summary>
        /// The six input fields under optionsMenu, in the same order as the typed values and
        /// PlayerPrefs keys used in the first test.
        /// </summary>
        private static readonly string[] Inputs =
            {"nickname_input", "nombreapellido_input", "photonRoom_input", "agoraChannel_input", "agoraAppId_input", "agoraToken_input"};

        /// <summary>Opens the options from the title menu.</summary>
        private static Transform Options()
        {
            // Waits up to five engine seconds for the title menu, so Options can be called right
            // after a scene load or a return from another tool.
            Assert.True(Engine.RunUntil(() => GameObject.Find("titleMenu") != null, 5));
            MenuScene.Click("titleMenu/Opciones");
            return GameObject.Find("optionsMenu").transform;
        }

        private static InputField Field(Transform o, string name) => o.Find(name).GetComponent<InputField>();
        /// <summary>
        /// The dropdown's index is what Aplicar stores under the "avatar" key.
        /// </summary>
        private static Dropdown List(Transform o) => o.Find("avatarList").GetComponent<Dropdown>();

        [Fact]
        public void LoadSettingsGivesDefaultsAndApplySavesEveryField()
        {
            MenuScene.Open();
            // The default nickname carries four digits that are not fixed, so only its shape is
            // checked.
            Assert.Matches("^TeamMember[0-9]{4}$", OptionsManager.nickname);
            Assert.Equal(new[] {"ProyectoElnevio", "DefaultChannel", ""},
                new[] {OptionsManager.photonRoom, OptionsManager.agoraChannelName, OptionsManager.agoraAppId});

            var options = Options();
            Assert.Equal(OptionsManager.nickname, Field(options, "nickname_input").text);
            var values = new[] {"Ana", "Ana Pérez", "Sala 1", "Canal 1", "app-1", "token-1"};
            for (int i = 0; i < Inputs.Length; i++) Field(options, Inputs[i]).text = values[i];
            // Index 3 is Diana in the built-in list of Andres, Bruno, Carla and Diana, which is
            // why avatarName is saved as Diana below.
            List(options).value = 3;
            MenuScene.Click("optionsMenu/Aplicar");

            // The Agora channel field is saved under "channelName", not under a key named after
            // the field.
            var keys = new[] {"nickname", "nombreapellido", "photonRoom", "channelName", "agoraAppId", "agoraToken"};
            Assert.Equal(values, keys.Select(k => PlayerPrefs.GetString(k)));
            // Besides PlayerPrefs, Aplicar sets PhotonNetwork.NickName from the nickname field.
            Assert.Equal((3, "Diana", "Ana"), (PlayerPrefs.GetInt("avatar"), PlayerPrefs.GetString("avatarName"), PhotonNetwork.NickName));

            // Started again, the options show the saved values and avatar, and Apply with no change keeps them.
            Engine.Reset();
            // With these statics nulled, reopening the menu has to load nickname, room and avatar
            // name back from PlayerPrefs.
            OptionsManager.nickname = OptionsManager.photonRoom = OptionsManager.avatarListName = null;
            OptionsManager.avatarListValue = 0;
            MenuScene.Open();
            options = Options();
            // The fields are filled again from what the first Aplicar saved, in the same order.
            Assert.Equal(values, Inputs.Select(i => Field(options, i).text));
            MenuScene.Click("optionsMenu/Aplicar");
            Assert.Equal((3, "Diana"), (PlayerPrefs.GetInt("avatar"), PlayerPrefs.GetString("avatarName")));
        }

        [Fact]
        public void DropdownListsMenWomenThenCustomAndShowsEachOnItsTemplate()
        {
            // Two custom avatars are saved before the menu opens. They follow the four built-in
            // ones in the list, Eva before Leo.
            SaveCustom("Eva", 1, 1);
            SaveCustom("Leo", 0, 0);
            MenuScene.Open();
            var options = Options();
            var hombre = options.Find("avatarTemplateHombre").gameObject;
            var mujer = options.Find("avatarTemplateMujer").gameObject;
            var names = new[] {"Andres", "Bruno", "Carla", "Diana", "Eva", "Leo"};
            Assert.Equal(names, List(options).options.Select(o => o.text));

            // Index 1 is visited once more at the end, so the templates must switch back from a
            // woman to a man.
            foreach (int i in new[] {0, 1, 2, 3, 4, 5, 1})
            {
                List(options).value = i;
                // Indices 0, 1 and 5 (Andres, Bruno, Leo) use the man's template; 2, 3 and 4
                // (Carla, Diana, Eva) use the woman's. Exactly one template is active at a time.
                var shown = i < 2 || i == 5 ? hombre : mujer;
                Assert.True(shown.activeSelf && !(shown == hombre ? mujer : hombre).activeSelf);
                // A built-in avatar is told apart by a Hair material named after it. A custom one
                // is checked part by part with the values it was saved with: 1 for Eva, 0 for Leo.
                if (i < 4) Assert.Equal(names[i], Part(shown.transform, "Hair").sharedMaterial.name);
                else foreach (var p in Parts) Wears(shown.transform, i == 4 ? 1 : 0, p, i == 4 ? 1 : 0);
            }

            // Dragging over the shown avatar turns it; not without the button, nor off the avatar.
            Input.mousePosition = new Vector3(Screen.width / 2, Screen.height / 2);
            Engine.RunFor(0.2f);
            // With the pointer on the avatar but no button held, 0.2 seconds leave it unturned.
            Assert.Equal(0, hombre.transform.eulerAngles.y);
            Input.SetMouseButton(0, true);
            Engine.RunFor(1);
            // Held down for one second over the avatar, it turns to about 20 degrees, checked to
            // one decimal place.
            Assert.Equal(20, hombre.transform.eulerAngles.y, 1);
            Input.mousePosition = new Vector3(10, 10);
            Engine.RunFor(0.2f);
            Input.SetMouseButton(0, false);
            // Moving the pointer off the avatar before release adds no turn, so the angle stays at
            // 20.
            Assert.Equal(20, hombre.transform.eulerAngles.y, 1);

            // Back in the menu from a tool (the avatar list kept from the first visit, the new copy goes):
            // the same six entries, and a woman still shows on the woman's template.
            MenuScene.Click("optionsMenu/Volver");
            MenuScene.Click("titleMenu/Compositor");
            MenuScene.Click("Canvas/Menu");
            options = Options();
            // After the trip through the Compositor only one AvatarAvailableList remains, and it
            // still lists the same six names.
            Assert.Single(Object.FindObjectsOfType<AvatarAvailableList>());
            Assert.Equal(names, List(options).options.Select(o => o.text));
            List(options).value = 3;
            Assert.True(options.Find("avatarTemplateMujer").gameObject.activeSelf);

            // A woman made in the same visit is listed once, shows on her template, is applied and is still chosen after a restart.
            MenuScene.Click("optionsMenu/Volver");
            MenuScene.Click("titleMenu/Avatares");
            // ButtonNewAvatar(Clone) is the entry the composer's list adds for starting a new
            // avatar.
            MenuScene.Click("avatarMenu/AvatarComposer/Lista/Content/ButtonNewAvatar(Clone)");
            GameObject.Find("avatarMenu/AvatarComposer").GetComponent<AvatarComposer>().nombreNuevo.GetComponent<InputField>().text = "Lucia";
            MenuScene.Click("avatarMenu/AvatarComposer/VentanaCrear/Mujer");
            MenuScene.Click("avatarMenu/AvatarComposer/Settings/Guardar");
            MenuScene.Click("avatarMenu/Volver");
            options = Options();
            // Lucia is appended once, at index 6, after the six known avatars.
            Assert.Equal(names.Append("Lucia"), List(options).options.Select(o => o.text));
            List(options).value = 6;
            // Every part of the woman's template shows Lucia's choices, passed to Wears as 1 and
            // 0.
            foreach (var p in Parts) Wears(options.Find("avatarTemplateMujer"), 1, p, 0);
            MenuScene.Click("optionsMenu/Aplicar");
            Assert.Equal((6, "Lucia"), (PlayerPrefs.GetInt("avatar"), PlayerPrefs.GetString("avatarName")));
            Engine.Reset();
            // Only the dropdown's static index is cleared, so the restart must find Lucia through
            // PlayerPrefs.
            OptionsManager.avatarListValue = 0;
            MenuScene.Open();
            options = Options();
            Assert.Equal((6, "Lucia"), (List(options).value, List(options).captionText.text));
            Assert.True(options.Find("avatarTemplateMujer").gameObject.activeSelf && !options.Find("avatarTemplateHombre").gameObject.activeSelf);
        }

        [Fact]
        public void PlayerAvatarWearsTheAvatarChosenInOptions()
        {
            SaveCustom("Eva", 1, 1);
            // Enter fills the full name first, because the Launcher refuses to enter without one.
            // It then applies the avatar index, enters the room and returns the first object
            // tagged Player.
            GameObject Enter(int avatar)
            {
                MenuScene.Open();
                var options = Options();
                Field(options, "nombreapellido_input").text = "Ana Pérez";
                List(options).value = avatar;
                MenuScene.Click("optionsMenu/Aplicar");
                MenuScene.Click("optionsMenu/Volver");
                MenuScene.Click("titleMenu/Entrar");
                GameObject player = null;
                Assert.True(Engine.RunUntil(() => (player = GameObject.FindGameObjectWithTag("Player")) != null, 5));
                return player;
            }

            var player = Enter(2);
            // For built-in Carla, all seven listed parts carry a material named Carla.
            Assert.All(new[] {"Body", "Head", "Hair", "Top", "Bottom", "Footwear", "EyeLeft"},
                k => Assert.Equal("Carla", Part(player.transform, k).sharedMaterial.name));

            // Started again with a custom avatar.
            Engine.Reset();
            player = Enter(4);
            foreach (var p in Parts) Wears(player.transform, 1, p, 1);

            // Another player's avatar is dressed by that player's own buffered RPC, never from here.
            var other = PhotonServer.PlayerJoins("Otro");
            Engine.Step();
            var remote = PhotonServer.InstantiateFor(other, "PhotonPrefabs/Elegible_Avatars/Avatar Template", Vector3.zero, Quaternion.identity);
            Assert.Null(Part(remote.transform, "Body").sharedMaterial);
        }
    }
}
