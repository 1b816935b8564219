/*
 * Exercises ActivateTalkPanel chat agents against a RasaServer on port 5012 that each test owns
 * and disposes. Helpers build an agent and a tagged player, reach into the agent's ChatTemplateUI
 * clone, open the chat by moving the player onto the agent and clicking the talk panel, and send
 * messages with Say, which waits up to 1 s for an answer bubble. The facts cover reach and the
 * one-player claim, the Arquitecto agent building from commands in the networked Test scene under
 * a decimal-comma culture, stories kept in Unity answering through the last intents, and
 * AgilebotCreator turning a copied model into an agent.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using Director;
using Example;
using Photon.Pun;
using ProcessTeam.DynamicRooms.BuildingManager;
using Rasa;
using StorysUtils;
using Tests.Support;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>Chat agents talking to the Rasa stand-in, started on the port the panel posts to.</summary>
    public class ChatTests : EngineTest
    {
        /// <summary>
        /// Created with each test instance; a second server on the same port throws, as the first
        /// fact checks.
        /// </summary>
        private readonly RasaServer _rasa = new RasaServer(5012);

        public override void Dispose()
        {
            // The server is closed before the base teardown.
            _rasa.Dispose();
            base.Dispose();
        }

        private static ActivateTalkPanel Agent(string name, Vector3 at = default)
        {
            var panel = new GameObject(name).AddComponent<ActivateTalkPanel>();
            panel.transform.position = at;
            // Gives the agent the name "agileroom" for its agilebot_charlatan field.
            panel.agilebot_charlatan = "agileroom";
            return panel;
        }

        private static GameObject Player()
        {
            var player = new GameObject("Ana") { tag = "Player" };
            player.AddComponent<CapsuleCollider>();
            player.AddComponent<PhotonView>();
            // Its own Start wants the networked avatar; the panel only flags it.
            player.AddComponent<Usuario>().enabled = false;
            // Starts at x 10, out of reach of agents placed at the origin and at x 2.5.
            player.transform.position = new Vector3(10, 0, 0);
            return player;
        }

        /// <summary>
        /// The agent's UI lives under its clone of ChatTemplateUI.
        /// </summary>
        private static Transform Ui(Component agent, string path) => agent.transform.Find("ChatTemplateUI(Clone)/" + path);
        /// <summary>
        /// Shown tests whether the Canvas component is enabled, not whether its object is active.
        /// </summary>
        private static bool Shown(Component agent, string canvas) => Ui(agent, canvas).GetComponent<Canvas>().enabled;
        private static void Click(Component agent, string path) => Ui(agent, path).GetComponent<Button>().onClick.Invoke();

        /// <summary>
        /// Whitespace runs are collapsed, since Split with a null separator splits on whitespace
        /// and empty pieces are dropped; e.g. "Hola\n  Ana" becomes "Hola Ana".
        /// </summary>
        private static List<string> Bubbles(Component agent) => Ui(agent, "Canvas_Chat/ScrollView/Viewport/Content").Cast<Transform>()
            .Select(b => string.Join(" ", b.GetChild(0).GetComponent<Text>().text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)))
            .ToList();

        private static void OpenChat(Component agent, GameObject player)
        {
            // Moving the player onto the agent and stepping one frame brings it into reach before
            // the click.
            player.transform.position = agent.transform.position;
            Engine.Step();
            ExecuteEvents.Execute(Ui(agent, "Canvas_Talk_Panel/Talk_Panel").gameObject, new PointerEventData(null), ExecuteEvents.pointerClickHandler);
            Engine.Step();
        }

        /// <summary>Sends the message; the bot's answer, or null when none shows.</summary>
        private static string Say(Component agent, string message)
        {
            int before = Bubbles(agent).Count;
            Ui(agent, "Canvas_Chat/InputField").GetComponent<InputField>().text = message;
            Click(agent, "Canvas_Chat/Send");
            // The user's own message appears at once as the next bubble and the input field is
            // cleared.
            Assert.Equal(message, Bubbles(agent)[before]);
            Assert.Equal("", Ui(agent, "Canvas_Chat/InputField").GetComponent<InputField>().text);
            // Waits up to 1 s for a further bubble and returns the last one; null means no answer
            // arrived in that time.
            return Engine.RunUntil(() => Bubbles(agent).Count > before + 1, 1) ? Bubbles(agent).Last() : null;
        }

        [Fact]
        public void NearAnAgentTheChatOpensAnswersAndCloses()
        {
            var agent = Agent("Asistente");
            var other = Agent("Guia", new Vector3(2.5f, 0, 0));
            var player = Player();
            var usuario = player.GetComponent<Usuario>();
            // With the player out of reach, the talk panel stays hidden.
            Engine.Step();
            Assert.False(Shown(agent, "Canvas_Talk_Panel"));

            OpenChat(agent, player);
            Assert.True(Shown(agent, "Canvas_Chat"));
            Assert.False(Shown(agent, "Canvas_Talk_Panel"));
            // Opening the chat flags the player's Usuario as talking.
            Assert.True(usuario._isTalking);
            // A plain agent shows the reply's text as it comes; a reply without messages gets the fallback line.
            Assert.Equal("['saludo'] |;nombre|Ana|;", Say(agent, "/saludo{\"nombre\":\"Ana\"}"));
            Assert.Equal("No puedo formularte una respuesta acorde, disculpame", Say(agent, "hola"));
            // A second server cannot take the port in use.
            Assert.Throws<SocketException>(() => new RasaServer(5012));
            _rasa.Dispose();
            // With the server closed, no answer bubble arrives.
            Assert.Null(Say(agent, "/saludo"));

            // While the player is claimed, another agent in reach ignores it.
            player.transform.position = new Vector3(1.5f, 0, 0);
            Engine.Step();
            Assert.False(Shown(other, "Canvas_Talk_Panel"));

            Click(agent, "Canvas_Chat/ScrollView/ButtonClose");
            // After closing, the chat hides, the talk panel shows again, the flag clears and Send
            // is no longer clickable.
            Engine.RunFor(0.1f);
            Assert.False(Shown(agent, "Canvas_Chat"));
            Assert.True(Shown(agent, "Canvas_Talk_Panel"));
            Assert.False(usuario._isTalking);
            Assert.False(Ui(agent, "Canvas_Chat/Send").GetComponent<Button>().interactable);

            player.transform.position = new Vector3(10, 0, 0);
            Engine.Step();
            // Walking out of reach hides the first agent's talk panel; walking onto the second
            // then shows its own.
            Assert.False(Shown(agent, "Canvas_Talk_Panel"));
            player.transform.position = other.transform.position;
            Engine.Step();
            Assert.True(Shown(other, "Canvas_Talk_Panel"));
        }

        /// <summary>The Test scene's parts that GuionLoader uses, in a room.</summary>
        /// <summary>The Test scene as the program reaches it: room joined, the player "Director" spawned.</summary>
        private static TMP_Text TestScene()
        {
            // Connects as "Director", joins a room within 1 s, loads Test and waits up to 5 s for
            // the Director object; the hint text is found by its tag.
            Scenes.Register();
            PhotonNetwork.NickName = "Director";
            PhotonNetwork.ConnectUsingSettings();
            Engine.Step();
            PhotonNetwork.JoinOrCreateRoom("Sala", null, null);
            Assert.True(Engine.RunUntil(() => PhotonNetwork.InRoom, 1));
            SceneManager.LoadNow("Test");
            Assert.True(Engine.RunUntil(() => GameObject.Find("Director") != null, 5));
            return GameObject.FindGameObjectWithTag("SugerenciaGL").GetComponent<TMP_Text>();
        }

        [Fact]
        public void ArquitectoBuildsWhatEachMessageAsksAndStartsTheGuion()
        {
            TMP_Text hint = TestScene();
            var buildings = GameObject.FindGameObjectWithTag("BuildingManager").GetComponent<BuildingManager>();
            var agent = GameObject.Find("Arquitecto").GetComponent<ActivateTalkPanel>();
            // A second user's avatar, spawned by her client, stands by the agent: it claims nothing.
            var bea = PhotonServer.PlayerJoins("Bea");
            Engine.Step();
            GameObject beaAvatar = PhotonServer.InstantiateFor(bea, "PhotonPrefabs/Elegible_Avatars/Avatar Template", agent.transform.position, Quaternion.identity);
            Engine.Step();
            // Her avatar's presence shows no talk panel.
            Assert.False(Shown(agent, "Canvas_Talk_Panel"));
            GameObject director = GameObject.Find("Director");
            OpenChat(agent, director);
            Assert.True(director.GetComponent<Usuario>()._isTalking);
            // Opening the chat flags only the Director, never her avatar.
            Assert.False(beaAvatar.GetComponent<Usuario>()._isTalking);
            // Numbers are read with a point under a decimal-comma culture too.
            var culture = CultureInfo.CurrentCulture;
            // es-AR writes decimals with a comma; the culture is put back in the finally block.
            CultureInfo.CurrentCulture = new CultureInfo("es-AR");
            // Guion file written later in this test and deleted in the finally block.
            string guion = Path.Combine(Root, "Assets", "Resources", "CustomActions", "TestChatGuion.json");
            try
            {
                // Without a whole position the command is dropped, silently.
                Assert.Null(Say(agent, "/crear_building{\"id\":\"casa\",\"posicionX\":4,\"tamanio_building\":\"6x8\"}"));
                Assert.Equal("Ok, lo acabo de crear", Say(agent, "/crear_building{\"id\":\"casa\",\"posicionX\":4,\"posicionY\":0,\"posicionZ\":2,\"tipo_building\":\"Agilebots/Materiales/Ladrillo\",\"tamanio_building\":\"6x8.5\"}"));
                Transform casa = buildings.transform.Find("casa");
                // The building is placed at the message's X, Y and Z.
                Assert.Equal(new Vector3(4, 0, 2), casa.position);

                Assert.Equal("Ahi deberias poder verlo", Say(agent, "/agregar_piso{\"id\":\"casa\",\"cantidad\":1,\"tipo_room\":\"Agilebots/Materiales/Madera\"}"));
                Transform floor = casa.Find("Floor1");
                // The new floor sits at local y 3, with Wall_1 at x 6, the width from "6x8.5".
                Assert.Equal(3, floor.localPosition.y);
                Assert.Equal(new Vector3(6, 0, 0), floor.Find("Wall_1").localPosition);
                Assert.Equal("Madera", floor.Find("Ground").GetComponent<Renderer>().sharedMaterial.name);
                // The ground takes the material from tipo_room and the 8.5 depth as its z scale, a
                // decimal read with a point under es-AR.
                Assert.Equal(8.5f, floor.Find("Ground").localScale.z);

                Assert.Equal("Consideralo listo", Say(agent, "/cambiar_material{\"id\":\"casa\",\"cantidad\":1,\"tipo_objeto\":\"pared\",\"material\":\"Agilebots/Materiales/Ladrillo\"}"));
                Assert.Equal("Ladrillo", floor.Find("Wall_3/Panel_0").GetComponent<Renderer>().sharedMaterial.name);
                // Changing the walls' material leaves the ground's.
                Assert.Equal("Madera", floor.Find("Ground").GetComponent<Renderer>().sharedMaterial.name);

                Assert.StartsWith("Genial", Say(agent, "/agregar_objeto{\"id\":\"casa\",\"cantidad\":1,\"tipo_objeto\":\"Mesa\",\"nombre_objeto\":\"Agilebots/Objetos/Mesa\",\"posicionX\":2.5,\"posicionY\":90,\"posicionZ\":1.5}"));
                // The object lands at X and Z; the Y value of 90 does not become its local y,
                // which stays 0.
                Assert.Equal(new Vector3(2.5f, 0, 1.5f), floor.Find("Mesa").localPosition);

                Assert.Equal("Agregada la entrada al piso 1", Say(agent, "/agregar_puerta{\"id\":\"casa\",\"cantidad\":1,\"nombre_objeto\":\"pared0\",\"posicionX\":3.5}"));
                Assert.NotNull(floor.Find("Wall_0/Door_0"));
                // The wall opens around the door and keeps its paint.
                Assert.Equal(3f, floor.Find("Wall_0/Panel_0").localScale.x, 3);
                Assert.Equal("Ladrillo", floor.Find("Wall_0/Panel_1").GetComponent<Renderer>().sharedMaterial.name);
                // A window has no answer.
                Assert.Null(Say(agent, "/agregar_ventana{\"id\":\"casa\",\"cantidad\":1,\"nombre_objeto\":\"pared2\",\"posicionX\":2.5,\"posicionY\":1.5}"));
                Vector3 window = floor.Find("Wall_2/Window_0").localPosition;
                Assert.Equal((2.5f, 1.5f), (window.x, window.y));

                // She walks out of reach while my chat is closed: my button stays and my click opens it.
                Click(agent, "Canvas_Chat/ScrollView/ButtonClose");
                beaAvatar.transform.position = new Vector3(30, 0, 0);
                Engine.Step();
                // Her leaving the agent's reach, while the chat is closed, does not hide the
                // Director's talk panel.
                Assert.True(Shown(agent, "Canvas_Talk_Panel"));
                OpenChat(agent, director);
                Assert.True(Shown(agent, "Canvas_Chat"));
                // She leaves while I talk: closing and talking again touch my avatar only.
                PhotonServer.PlayerLeaves(bea);
                Engine.RunFor(0.1f);
                Click(agent, "Canvas_Chat/ScrollView/ButtonClose");
                // After she leaves, closing clears the Director's flag and opening sets it again.
                Assert.False(director.GetComponent<Usuario>()._isTalking);
                OpenChat(agent, director);
                Assert.True(director.GetComponent<Usuario>()._isTalking);

                Directory.CreateDirectory(Path.GetDirectoryName(guion));
                // A guion with two actions: spawn an agent and create a building.
                File.WriteAllText(guion, "[{\"key\":\"Accion_SpawnAvatar\",\"data\":{\"avatar\":\"Guia\",\"genero\":\"Mujer\",\"posicion\":{\"x\":-20,\"y\":0,\"z\":0},\"agilebot\":\"asistente\"}},"
                    + "{\"key\":\"Accion_DinamicRoom\",\"data\":{\"accion\":\"CrearBuilding\",\"nombreObjeto\":\"escuela\",\"parX\":5,\"parZ\":5,\"escalaX\":20}}]");
                Say(agent, "/comenzar_guion{\"id\":\"TestNoHay\"}");
                // An unknown guion id only writes the error to the hint text.
                Assert.Equal("Error, el guion especificado no existe", hint.text);
                Say(agent, "/comenzar_guion{\"id\":\"TestChatGuion\"}");
                Assert.True(Engine.RunUntil(() => buildings.transform.Find("escuela") != null, 5));
                // The guion's building appears within 5 s at (20, 0, 0).
                Assert.Equal(new Vector3(20, 0, 0), buildings.transform.Find("escuela").position);
                // An unknown id after it shows the error and replays nothing.
                Transform escuela = buildings.transform.Find("escuela");
                Say(agent, "/comenzar_guion{\"id\":\"NoHayTal\"}");
                Assert.Equal("Error, el guion especificado no existe", hint.text);
                // After an error the same building object remains, so nothing was run again.
                Assert.Same(escuela, buildings.transform.Find("escuela"));
                // The agent the guion spawned left my chat mine: it closes, I walk again and can talk to the new agent.
                Click(agent, "Canvas_Chat/ScrollView/ButtonClose");
                // The spawned agent did not take the Director's claim: closing clears the flag.
                Assert.False(director.GetComponent<Usuario>()._isTalking);
                director.transform.position = new Vector3(30, 0, 30);
                Engine.Step();
                var guia = GameObject.Find("Guia").GetComponent<ActivateTalkPanel>();
                // Moving away from the first agent and then onto the spawned one opens its chat.
                OpenChat(guia, director);
                Assert.True(Shown(guia, "Canvas_Chat"));
                // A scene loaded while I talk starts with no claim: its agent's chat opens.
                SceneManager.LoadNow("Test");
                Assert.True(Engine.RunUntil(() => GameObject.Find("Director") != null, 5));
                // In a freshly loaded Test scene the new Arquitecto's chat opens for the new
                // Director.
                OpenChat(agent = GameObject.Find("Arquitecto").GetComponent<ActivateTalkPanel>(), GameObject.Find("Director"));
                Assert.True(Shown(agent, "Canvas_Chat"));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
                File.Delete(guion);
            }
        }

        [Fact]
        public void StoriesAnswerFromTheLastIntentsThroughHandleAction()
        {
            var buildings = new GameObject("Buildings") { tag = "BuildingManager" }.AddComponent<BuildingManager>();
            var agent = Agent("Asistente");
            agent.areStoriesInUnity = true;
            // The stories manager is private, so it is read by reflection to add stories directly.
            var stories = (StorysManager)typeof(ActivateTalkPanel).GetField("_storysManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(agent);
            stories.createStory("saludo");
            stories.addStoryStep("saludo", "saludo", "text Hola, soy el asistente");
            stories.createStory("obra");
            // A second story with two steps, whose second step runs the building command.
            stories.addStoryStep("obra", "saludo", "text Hola");
            stories.addStoryStep("obra", "pedir_edificio", "agileroom crear_building");
            Engine.Step();
            OpenChat(agent, Player());

            // The first story in the list that begins with the intents answers.
            Assert.Equal("Hola, soy el asistente", Say(agent, "/saludo"));
            // After [saludo, pedir_edificio] the second story matches and its command builds
            // "casa" and answers.
            Assert.Equal("Ok, lo acabo de crear", Say(agent, "/pedir_edificio{\"id\":\"casa\",\"posicionX\":1,\"posicionY\":0,\"posicionZ\":1,\"tamanio_building\":\"4x4\"}"));
            Assert.NotNull(buildings.transform.Find("casa"));
            // Only the last intents count: [pedir_edificio, despedida] and [despedida] begin no story.
            Assert.Equal("No puedo formularte una respuesta acorde, disculpame", Say(agent, "/despedida"));
            // A lone /saludo matches the first story again.
            Assert.Equal("Hola, soy el asistente", Say(agent, "/saludo"));
        }

        [Fact]
        public void AgilebotCreatorMakesACopyAChatAgent()
        {
            var model = new GameObject("Robot");
            // The creator works on a copy at the given position, found by its "(Clone)" name.
            new GameObject("Creator").AddComponent<AgilebotCreator>().createAgileBot(model, new Vector3(5, 0, 0));
            GameObject bot = GameObject.Find("Robot(Clone)");
            Assert.Equal(new Vector3(5, 0, 0), bot.transform.position);
            // The copy gets a trigger sphere of radius 2 and a Rigidbody without gravity.
            Assert.True(bot.GetComponents<SphereCollider>().Single(c => c.radius == 2).isTrigger);
            Assert.False(bot.GetComponent<Rigidbody>().useGravity);
            Assert.NotNull(bot.transform.Find("ChatTemplateUI"));
            // The model itself gets no chat panel.
            Assert.Null(model.GetComponent<ActivateTalkPanel>());
            var agent = bot.GetComponent<ActivateTalkPanel>();
            Engine.Step();

            OpenChat(agent, Player());
            Assert.True(Shown(agent, "Canvas_Chat"));
            // The copy answers like any agent once the player opens its chat.
            Assert.Equal("['hola'] |;", Say(agent, "/hola"));
        }
    }
}
