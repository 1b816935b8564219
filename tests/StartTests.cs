/*
 * Drives the program from the Menu scene into the shared room of the Test scene. The tests cover a
 * guion played from Program.Run, the Launcher's name check and its rejoin of a listed room, each
 * title-menu tool and the way back, and the removal of a player who leaves. Guion files are
 * written into Resources/CustomActions and deleted inside finally blocks or right after loading,
 * so a failing run leaves none behind.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using ExitGames.Client.Photon;
using Menu;
using Photon.Pun;
using Photon.Realtime;
using TMPro;
using Tests.Support;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>Jobs 1 and 3: the menu's launcher, the room and the player in the Test scene.</summary>
    public class StartTests : EngineTest
    {
        /// <summary>
        /// Resolves a guion id to its JSON file in Resources/CustomActions, under the project root
        /// found by EngineTest.
        /// </summary>
        private static string Guion(string id) => Path.Combine(Root, "Assets", "Resources", "CustomActions", id + ".json");

        [Fact]
        public void StartGoesFromTheMenuToTheRoomAndPlaysTheGuionToItsEnd()
        {
            // Two steps: the Director says one line in a man's voice, then waits one second.
            File.WriteAllText(Guion("TestStart"), "[{\"key\":\"Accion_Hablar\",\"data\":{\"avatar\":\"Director\",\"texto\":\"Hola a todos\",\"genero\":\"Hombre\",\"modo\":0}},"
                                                 + "{\"key\":\"Accion_Esperar\",\"data\":{\"tiempo\":1}}]");
            var subtitles = new List<string>();
            // Runs every frame and records each subtitle shown on the SugerenciaGL object,
            // skipping a repeat of the last one, so a line visible for only a few frames is still
            // caught.
            Engine.frameHooks.Add(() =>
            {
                var text = GameObject.FindGameObjectWithTag("SugerenciaGL")?.GetComponent<TextMeshProUGUI>().text;
                if (!string.IsNullOrEmpty(text) && (subtitles.Count == 0 || subtitles[^1] != text)) subtitles.Add(text);
            });
            try
            {
                Assert.True(Program.Run("TestStart"));
            }
            finally
            {
                File.Delete(Guion("TestStart"));
                // Removes the hook added above, which is assumed to still be the last one in the
                // list.
                Engine.frameHooks.RemoveAt(Engine.frameHooks.Count - 1);
            }
            Assert.Equal("Test", SceneManager.GetActiveScene().name);
            // Running the guion leaves "Director Escena" saved as the full name the Launcher
            // needs.
            Assert.Equal("Director Escena", PlayerPrefs.GetString("nombreapellido"));
            GameObject player = GameObject.Find("Director");
            Assert.True(player.CompareTag("Player") && player.GetComponent<PhotonView>().IsMine);
            Assert.Contains("Director: Hola a todos", subtitles);
            // One spoken line gives exactly one clip.
            Assert.Equal(1, GameObject.FindGameObjectWithTag("AudioClipManager").GetComponent<Director.AudioClipManager>().GetAmountClips());
            // The guion ended: the load controls are back.
            Assert.True(GameObject.Find("InputGuion").activeSelf);

            // A guion that does not exist shows the code's own error and the program goes on.
            Engine.Reset();
            // A missing guion still lets Run return true within its limit of 30. The error text
            // appears in the Sugerencia object.
            Assert.True(Program.Run("NoExiste", 30));
            Assert.Contains("el guion especificado no existe", GameObject.Find("Sugerencia").GetComponent<TextMeshProUGUI>().text);
        }

        [Fact]
        public void LauncherNeedsASavedNameAndRejoinsTheRememberedRoomAndSavesOnQuit()
        {
            // The room carries Launcher.RealtimeRoom under "Gamemode", and that property is
            // exposed in the lobby so the room shows as a Realtime room in the list.
            var realtime = new RoomOptions { CustomRoomProperties = new Hashtable { { "Gamemode", Launcher.RealtimeRoom } }, CustomRoomPropertiesForLobby = new[] { "Gamemode" } };
            // Ana is already inside SalaKanban, so joining it brings the player count to 2.
            PhotonServer.AddRoom("SalaKanban", realtime, "Ana");
            MenuScene.Open();

            // Without a saved name the error container shows and no room is joined.
            MenuScene.Click("titleMenu/Entrar");
            Engine.RunFor(0.2f);
            // The error container is looked up through the Canvas transform because
            // GameObject.Find cannot reach it while it is inactive.
            Assert.True(GameObject.Find("Canvas").transform.Find("ErrorMessageContainer").gameObject.activeSelf);
            Assert.False(PhotonNetwork.InRoom);

            // A create that fails because the room exists joins the Realtime room from the list.
            PhotonNetwork.CreateRoom("SalaKanban");
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Test", 5));
            Assert.Equal("SalaKanban", PhotonNetwork.CurrentRoom.Name);
            Assert.Equal(2, PhotonNetwork.CurrentRoom.PlayerCount);

            // Back in the Menu the room is left; Quit saves the settings before ending.
            MenuScene.Click("Show_Image/BtnMenu");
            Assert.True(MenuScene.BackAtTitle());
            // A nickname set after the last Aplicar has to be written by Salir itself for the
            // check below to pass.
            OptionsManager.nickname = "Bruno";
            MenuScene.Click("titleMenu/Salir");
            Assert.Equal("Bruno", PlayerPrefs.GetString("nickname"));
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void TitleMenuLeadsToEachToolAndBackAndIntoTheRoom()
        {
            MenuScene.Open();
            MenuScene.Click("titleMenu/Opciones");
            GameObject.Find("optionsMenu/nombreapellido_input").GetComponent<InputField>().text = "Ana Pérez";
            MenuScene.Click("optionsMenu/Aplicar");
            MenuScene.Click("optionsMenu/Volver");

            // The director interface is in the room; back in the Menu the room is left.
            MenuScene.Click("titleMenu/Director");
            // The director interface joins a room on its way in, and leaving to the Menu must take
            // the client out of it again.
            Assert.True(Engine.RunUntil(() => GameObject.Find("Canvas/Controlador") != null, 5));
            Assert.True(PhotonNetwork.InRoom);
            MenuScene.Click("Canvas/Menu");
            Assert.True(MenuScene.BackAtTitle());
            Assert.False(PhotonNetwork.InRoom);

            // The animation composer needs no room: back in the Menu the client is still in the lobby.
            MenuScene.Click("titleMenu/Compositor");
            Assert.NotNull(GameObject.Find("Canvas/Animaciones"));
            MenuScene.Click("Canvas/Menu");
            Assert.True(MenuScene.BackAtTitle());

            MenuScene.Click("titleMenu/Avatares");
            Assert.NotNull(GameObject.Find("avatarMenu/AvatarComposer"));
            MenuScene.Click("avatarMenu/Volver");
            MenuScene.Click("titleMenu/Entrar");
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Test" && GameObject.FindGameObjectWithTag("Player") != null, 5));

            // After the director interface's visit a typed guion loads and plays in the room; the interface still loads from its gallery.
            int thrown = 0;
            // Counts exceptions logged while a guion loads and runs, since a failure there would
            // otherwise go unnoticed.
            Application.LogCallback log = (t, s, type) => thrown += type == LogType.Exception ? 1 : 0;
            Application.logMessageReceived += log;
            File.WriteAllText(Guion("TestMenu"), "[{\"key\":\"Accion_Esperar\",\"data\":{\"tiempo\":1}}]");
            GameObject input = GameObject.Find("InputGuion");
            input.GetComponent<InputField>().text = "TestMenu";
            MenuScene.Click("Show_Image/BtnCargar");
            // The file is deleted right after Cargar, so the guion must already be held in memory
            // when it plays.
            File.Delete(Guion("TestMenu"));
            MenuScene.Click("Show_Image/Btn_Pausar");
            Assert.False(input.activeSelf);
            // The load field stays hidden while the guion is on and must show again within two
            // seconds, once the one-second wait is over.
            Assert.True(Engine.RunUntil(() => input.activeSelf, 2));
            Application.logMessageReceived -= log;
            Assert.Equal(0, thrown);
            MenuScene.Click("Show_Image/BtnMenu");
            Assert.True(MenuScene.BackAtTitle());
            MenuScene.Click("titleMenu/Director");
            Assert.True(Engine.RunUntil(() => GameObject.Find("Canvas/Controlador") != null, 5));
            MenuScene.Click("Canvas/Cargar");
            // Execute returns true only if some handler took the click, so this also fails when
            // the gallery has no clickable Woo_Abogada item.
            Assert.True(ExecuteEvents.Execute(GameObject.Find("Canvas/Galeria/Contenido").GetComponentsInChildren<DirectorInterfaz.ItemUI>()
                .Single(i => i.nameObject.text == "Woo_Abogada").gameObject, new PointerEventData(null), ExecuteEvents.pointerClickHandler));
            // Loading Woo_Abogada from the gallery fills the root panel with 32 actions.
            Assert.Equal(32, GameObject.Find("Canvas/Acciones/PanelRaiz").GetComponent<DirectorInterfaz.PanelActions>().ConvertAction().Count);
            MenuScene.Click("Canvas/Menu");
            Assert.True(MenuScene.BackAtTitle());
            MenuScene.Click("titleMenu/Entrar");
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Test" && GameObject.FindGameObjectWithTag("Player") != null, 5));
            OptionsManager.nickname = "Bruno";
            // BtnSalir in the room saves the settings the same way Salir does in the menu.
            MenuScene.Click("Show_Image/BtnSalir");
            Assert.Equal("Bruno", PlayerPrefs.GetString("nickname"));
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void ALeavingPlayerIsRemovedAndItsAvatarDestroyed()
        {
            // The room is joined by hand and the Test scene loaded directly, skipping the Menu.
            // The local avatar then appears under the NickName Director.
            PhotonNetwork.NickName = "Director";
            PhotonNetwork.ConnectUsingSettings();
            Engine.RunFor(0.1f);
            PhotonNetwork.JoinOrCreateRoom("Sala", new RoomOptions(), TypedLobby.Default);
            Assert.True(Engine.RunUntil(() => PhotonNetwork.InRoom, 2));
            Scenes.Register();
            SceneManager.LoadNow("Test");
            Assert.True(Engine.RunUntil(() => GameObject.Find("Director") != null, 2));

            Player ana = PhotonServer.PlayerJoins("Ana");
            Engine.RunFor(0.1f);
            // Ana's avatar is instantiated as hers and shows up under her name, making two Player
            // objects.
            PhotonServer.InstantiateFor(ana, "PhotonPrefabs/Elegible_Avatars/Avatar Template", Vector3.one, Quaternion.identity);
            Assert.True(Engine.RunUntil(() => GameObject.Find("Ana") != null, 2));
            Assert.Equal(2, GameObject.FindGameObjectsWithTag("Player").Length);

            // Her leaving must destroy her avatar and drop the room to one player, while the
            // Director's avatar stays.
            PhotonServer.PlayerLeaves(ana);
            Assert.True(Engine.RunUntil(() => GameObject.Find("Ana") == null, 2));
            Assert.NotNull(GameObject.Find("Director"));
            Assert.Equal(1, PhotonNetwork.CurrentRoom.PlayerCount);
        }
    }
}
