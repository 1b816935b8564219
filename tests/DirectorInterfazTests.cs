/*
 * Drives the director scene's UI end to end with simulated pointer events and checks the guion
 * data, the saved files and the scene state that result. Each test first joins a Photon room and
 * loads the EscenaDirector prefab through OpenScene. It then finds widgets by path under that
 * instance with Go and Get, and acts on them through Click, Add, Write and Fill. The constructor
 * records which files the CustomActions folder already holds and subscribes to Unity's log.
 * Dispose can then delete only the files a test created, and each test can assert that nothing
 * logged an error or exception. The tests cover building, saving, loading and playing a guion,
 * nested group panels, parameter widgets, drag reordering, and the camera and arm controls.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Director;
using Director.Scripts;
using DirectorInterfaz;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Photon.Pun;
using Photon.Realtime;
using Tests.Support;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class DirectorInterfazTests : EngineTest
    {
        /// <summary>
        /// Folder under Root where Guardar writes guiones and whose files the Cargar gallery lists,
        /// as the round trip in the first test shows.
        /// </summary>
        private static readonly string Guiones = Path.Combine(Root, "Assets", "Resources", "CustomActions");
        /// <summary>
        /// Snapshot of full paths taken before the test; Dispose deletes only paths missing from
        /// it, so a file that already existed and was overwritten keeps its new contents.
        /// </summary>
        private readonly string[] _before;
        /// <summary>
        /// Filled by Log; every test ends with Assert.Empty on it, so any error or exception logged
        /// during a test fails that test.
        /// </summary>
        private readonly List<string> _errors = new List<string>();
        /// <summary>
        /// Assigned inside the scene factory registered in OpenScene, so it stays null and every
        /// path helper throws until OpenScene has run.
        /// </summary>
        private GameObject _scene;

        public DirectorInterfazTests()
        {
            // Creating the folder first keeps GetFiles from throwing when the folder does not
            // exist yet.
            Directory.CreateDirectory(Guiones);
            _before = Directory.GetFiles(Guiones);
            // Dispose removes this handler; a handler left attached would keep collecting into a
            // finished test's list.
            Application.logMessageReceived += Log;
        }

        public override void Dispose()
        {
            Application.logMessageReceived -= Log;
            // Except compares full path strings, so the unnamed Guion_ file and GuionPrueba.json
            // are both removed here.
            foreach (string f in Directory.GetFiles(Guiones).Except(_before)) File.Delete(f);
            base.Dispose();
        }

        private void Log(string text, string stack, LogType type)
        {
            // Warnings and ordinary messages are ignored; only Error and Exception count as
            // failures.
            if (type == LogType.Error || type == LogType.Exception) _errors.Add(text);
        }

        /// <summary>The director's scene (not "Test"), loaded once the client is in a room, as the menu does.</summary>
        private void OpenScene()
        {
            PhotonNetwork.ConnectUsingSettings();
            Engine.Step();
            // The scene is loaded only after the client is in a room, because the director scene
            // expects a joined room, as the menu provides.
            PhotonNetwork.JoinOrCreateRoom("Sala", new RoomOptions(), TypedLobby.Default);
            // Fails the test if the client is not in the room within the RunUntil limit of 1.
            Assert.True(Engine.RunUntil(() => PhotonNetwork.InRoom, 1));
            // The factory stores the instantiated prefab in _scene, so all later lookups are
            // relative to that instance.
            SceneManager.RegisterScene("Director", () =>
                _scene = Object.Instantiate(Resources.Load<GameObject>("Prefabs/DirectorInterfaz/EscenaDirector")));
            SceneManager.LoadNow("Director");
            // One step lets the scene's components run before the first click.
            Engine.Step();
        }

        /// <summary>
        /// Transform.Find returns null for a wrong path, so a bad path shows up as a
        /// NullReferenceException rather than a failed assertion.
        /// </summary>
        private GameObject Go(string path) => _scene.transform.Find(path).gameObject;
        private T Get<T>(string path) => Go(path).GetComponent<T>();
        /// <summary>
        /// Asserting Execute's result makes a click on an object with no click handler fail the
        /// test instead of doing nothing.
        /// </summary>
        private static void Click(GameObject go) => Assert.True(ExecuteEvents.Execute(go, new PointerEventData(null), ExecuteEvents.pointerClickHandler));
        private void Click(string path) => Click(Go(path));
        private PanelActions Raiz => Get<PanelActions>("Canvas/Acciones/PanelRaiz");
        private DirectorInterfazController Controller => Get<DirectorInterfazController>("Canvas/Controlador");

        /// <summary>Opens the action list if closed and clicks the action of that name.</summary>
        private void Add(string name)
        {
            // Agregar is clicked only while the selection list is hidden, so successive Add calls
            // work whether or not the list stayed open.
            if (!Go("Canvas/Seleccion").activeSelf) Click("Canvas/Agregar");
            // Matches the row's Nombre label exactly; First throws if no action has that display
            // name, and the first row wins if two do.
            Click(Go("Canvas/Seleccion/Contenido").transform.Cast<Transform>()
                .First(t => t.Find("Nombre").GetComponent<TextMeshProUGUI>().text == name).gameObject);
        }

        /// <summary>
        /// Content children in sibling order, which is the order ConvertAction returns in the
        /// assertions.
        /// </summary>
        private static ButtonAction[] Buttons(PanelActions panel) =>
            panel.GetContent().Cast<Transform>().Select(t => t.GetComponent<ButtonAction>()).ToArray();

        /// <summary>
        /// Rows that are inactive are left out, so indexes run over the selected action's
        /// parameters only.
        /// </summary>
        private ParameterUI[] Shown() => Go("Canvas/Parametros/Contenido").transform.Cast<Transform>()
            .Where(t => t.gameObject.activeSelf).Select(t => t.GetComponent<ParameterUI>()).ToArray();

        /// <summary>Opens the text panel of a text parameter and types into it.</summary>
        private void Write(ParameterUI p, string text)
        {
            // Abrir opens the shared PanelTexto; the text is typed there, not into the parameter
            // row.
            Click(p.transform.Find("Abrir").gameObject);
            Get<TMP_InputField>("Canvas/PanelTexto/Entrada").text = text;
        }

        /// <summary>
        /// Sets an input field that belongs to the row itself, such as X, Y or Entrada.
        /// </summary>
        private static void Fill(ParameterUI p, string child, string text) => p.transform.Find(child).GetComponent<TMP_InputField>().text = text;

        [Fact]
        public void BuildsSavesLoadsFromTheGalleryAndPlaysAGuion()
        {
            OpenScene();
            // Gives the Avatar parameter "Abogada" a scene object; its loop flag is checked after
            // the guion plays.
            var avatar = new GameObject("Abogada").AddComponent<AudioSource>();
            avatar.loop = true;
            Add("Acción Hablar");
            Add("Acción Secuencial");
            // Root order after the two adds: Hablar at index 0 and Secuencial at index 1.
            ButtonAction[] b = Buttons(Raiz);
            b[0].transform.Find("Nombre").GetComponent<TMP_InputField>().text = "Saludo";
            Click(b[0].gameObject);
            ParameterUI[] p = Shown();
            Assert.Equal(new[] { "Avatar", "Texto", "Genero", "Modo" }, p.Select(x => x.transform.Find("Nombre").GetComponent<TextMeshProUGUI>().text));
            Write(p[0], "Abogada");
            Write(p[1], "Buenos días");
            // Picks the Genero widget's second option; it is saved as "Mujer" and reloads as
            // option 1 labelled "M".
            Click(p[2].transform.Find("Segunda").gameObject);
            // Clicking a group action opens its own panel and hides the root, so the next two Adds
            // go into the group.
            Click(b[1].gameObject);
            Assert.False(Go("Canvas/Acciones/PanelRaiz").activeSelf);
            Add("Acción Esperar");
            Add("Acción Esperar");
            // The newest panel is the last PanelActions under the canvas, which here is the
            // Secuencial's panel.
            PanelActions group = Controller.GetComponentInParent<Canvas>().GetComponentsInChildren<PanelActions>().Last();
            // Each Esperar shows a single parameter. Tiempo values 1 and 2 add up to the 3 seconds
            // that the play check expects.
            foreach (var (esperar, t) in Buttons(group).Zip(new[] { "1", "2" }))
            {
                Click(esperar.gameObject);
                Fill(Shown().Single(), "Entrada", t);
            }
            Click(group.transform.Find("Volver").gameObject);
            Assert.True(Go("Canvas/Acciones/PanelRaiz").activeSelf);

            // The root panel's Nombre sets the file name, so Guardar writes GuionPrueba.json.
            Get<TMP_InputField>("Canvas/Acciones/PanelRaiz/Nombre").text = "GuionPrueba";
            Click("Canvas/Guardar");
            JToken saved = JToken.Parse(File.ReadAllText(Path.Combine(Guiones, "GuionPrueba.json")));
            Assert.Equal("Saludo", (string)saved[0]["description"]);
            Assert.Equal(("Buenos días", "Mujer"), ((string)saved[0]["data"]["texto"], (string)saved[0]["data"]["genero"]));
            // A group's data is the array of its children, each holding its own data.tiempo.
            Assert.Equal(new[] { 1f, 2f }, saved[1]["data"].Select(a => (float)a["data"]["tiempo"]));

            Click("Canvas/Acciones/PanelRaiz/Limpiar");
            Get<TMP_InputField>("Canvas/Acciones/PanelRaiz/Nombre").text = "";
            // The step lets the cleared root and the emptied name take effect before the panel is
            // read.
            Engine.Step();
            Assert.Empty(Buttons(Raiz));
            Click("Canvas/Cargar");
            Click(Go("Canvas/Galeria/Contenido").transform.Cast<Transform>()
                .Single(t => t.GetComponent<ItemUI>().nameObject.text == "GuionPrueba").gameObject);
            Assert.Equal("GuionPrueba", Get<TMP_InputField>("Canvas/Acciones/PanelRaiz/Nombre").text);
            Click(Buttons(Raiz)[0].gameObject);
            Assert.Equal("Buenos días", ((ParameterTextUI)Shown()[1]).GetMessage());
            Assert.Equal(("M", 1), (Shown()[2].transform.Find("Segunda").GetComponent<TextMeshProUGUI>().text, ((ParameterTwoOptionUI)Shown()[2]).GetOptionSelected()));
            // The loaded guion serializes back to JSON identical to the saved file, so every field
            // survives the round trip.
            Assert.True(JToken.DeepEquals(saved, JToken.Parse(JsonConvert.SerializeObject(Raiz.ConvertAction()))));

            float start = Time.time;
            Click("Canvas/Jugar");
            // Play has finished once Canvas/Sonido is hidden again.
            Assert.True(Engine.RunUntil(() => !Go("Canvas/Sonido").activeSelf, 10));
            // Elapsed time must match the two waits, 1 + 2 = 3 seconds, within 2.95 to 3.2.
            Assert.InRange(Time.time - start, 2.95f, 3.2f);
            Assert.False(avatar.loop);
            Assert.Equal("", Get<TextMeshProUGUI>("Sugerencia").text);

            Get<TMP_InputField>("Canvas/Acciones/PanelRaiz/Nombre").text = "";
            Click("Canvas/Guardar");
            // Saving with an empty name creates a second file besides GuionPrueba.json, and this
            // picks it out.
            string unnamed = Path.GetFileName(Directory.GetFiles(Guiones).Except(_before).Single(f => !f.EndsWith("GuionPrueba.json")));
            // Guion_ followed by a lowercase hyphenated GUID.
            Assert.Matches("^Guion_[0-9a-f]{8}-([0-9a-f]{4}-){3}[0-9a-f]{12}\\.json$", unnamed);

            // A guion whose file went after the gallery listed it shows the loader's error.
            Click("Canvas/Cargar");
            // The file is removed after the gallery has listed it but before its item is clicked.
            File.Delete(Path.Combine(Guiones, unnamed));
            Click(Go("Canvas/Galeria/Contenido").transform.Cast<Transform>().Single(t => t.GetComponent<ItemUI>().nameObject.text + ".json" == unnamed).gameObject);
            Assert.Equal("Error, el guion especificado no existe", Get<TextMeshProUGUI>("Sugerencia").text);
            Assert.Empty(_errors);
        }

        [Fact]
        public void ListsEveryActionAndNestsGroupPanels()
        {
            OpenScene();
            Click("Canvas/Agregar");
            Assert.True(Go("Canvas/CerrarAgregar").activeSelf);
            var names = Go("Canvas/Seleccion/Contenido").GetComponentsInChildren<ButtonActionSelection>()
                .Select(s => s.transform.Find("Nombre").GetComponent<TextMeshProUGUI>().text).ToList();
            // The selection list shows 21 distinct display names.
            Assert.Equal(21, names.Distinct().Count());
            Assert.Contains("Acción Animación En Objeto", names);
            Click("Canvas/CerrarAgregar");
            Assert.False(Go("Canvas/Seleccion").activeSelf);

            // The root holds Conjunta at index 0 and Esperar at index 1.
            Add("Acción Conjunta");
            Add("Acción Esperar");
            // Opening Conjunta's panel hides the root; further Adds go into the open panel.
            Click(Buttons(Raiz)[0].gameObject);
            PanelActions outer = Controller.GetComponentInParent<Canvas>().GetComponentsInChildren<PanelActions>().Last();
            Assert.True(outer.gameObject.activeSelf);
            Assert.False(Raiz.gameObject.activeSelf);
            Add("Acción Esperar");
            Add("Acción Secuencial");
            // outer[1] is the Secuencial just added; clicking it nests a third panel and hides
            // outer.
            Click(Buttons(outer)[1].gameObject);
            PanelActions inner = Controller.GetComponentInParent<Canvas>().GetComponentsInChildren<PanelActions>().Last();
            Assert.False(outer.gameObject.activeSelf);
            Add("Acción Musica");
            // Each Volver goes back one level: inner to outer, then outer to the root.
            Click(inner.transform.Find("Volver").gameObject);
            Assert.True(outer.gameObject.activeSelf);
            Click(outer.transform.Find("Volver").gameObject);
            Assert.True(Raiz.gameObject.activeSelf);
            Add("Acción Cajero");
            // ConvertAction reports the Accion_ keys, not the display names shown in the list.
            Assert.Equal(new[] { "Accion_Conjunta", "Accion_Esperar", "Accion_Cajero" }, Raiz.ConvertAction().Select(a => a.Key));
            // A group's Data is an InfoAccion array of its children, nested as deeply as the
            // panels.
            var nested = (InfoAccion[])Raiz.ConvertAction()[0].Data;
            Assert.Equal(new[] { "Accion_Esperar", "Accion_Secuencial" }, nested.Select(a => a.Key));
            Assert.Equal("Accion_Musica", ((InfoAccion[])nested[1].Data).Single().Key);

            ButtonAction esperar = Buttons(Raiz)[1];
            Click(esperar.gameObject);
            Assert.Equal(esperar, Controller.actualActionSelected);
            Assert.True(Go("Canvas/Parametros").activeSelf);
            Assert.IsType<ParameterFloatUI>(Shown().Single());
            // Clicking the selected action again deselects it, then hides and empties the
            // parameter panel.
            Click(esperar.gameObject);
            Assert.Null(Controller.actualActionSelected);
            Assert.False(Go("Canvas/Parametros").activeSelf);
            Assert.Empty(Shown());

            Click(esperar.gameObject);
            Click("Canvas/Acciones/PanelRaiz/Quitar");
            // Quitar removes the selected action; the step lets the removal take effect before
            // ConvertAction reads the panel.
            Engine.Step();
            Assert.Equal(new[] { "Accion_Conjunta", "Accion_Cajero" }, Raiz.ConvertAction().Select(a => a.Key));

            Click("Canvas/Acciones/PanelRaiz/Limpiar");
            // Its first step has a key no action handles. Loading keeps only the Esperar step with
            // tiempo 4, and no error is logged.
            File.WriteAllText(Path.Combine(Guiones, "GuionAjeno.json"), "[{'key':'Accion_Volar','data':{}},{'key':'Accion_Esperar','data':{'tiempo':4}}]");
            Engine.Step();
            Click("Canvas/Cargar");
            Click(Go("Canvas/Galeria/Contenido").transform.Cast<Transform>()
                .Single(t => t.GetComponent<ItemUI>().nameObject.text == "GuionAjeno").gameObject);
            Assert.Equal(4f, ((Accion_Esperar.AccionEsperarData)Raiz.ConvertAction().Single().Data).Tiempo);
            Assert.Empty(_errors);

            // An empty Menu scene gives the Menu button something to load.
            SceneManager.RegisterScene("Menu", () => { });
            Click("Canvas/Menu");
            Engine.Step();
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void ParameterWidgetsFillTheActionData()
        {
            OpenScene();
            // Spawn's rows: p[0] is the name, p[1] the gallery-picked object, p[2] the X/Y
            // position.
            Add("Acción Spawn Objecto");
            ButtonAction spawn = Buttons(Raiz)[0];
            Click(spawn.gameObject);
            ParameterUI[] p = Shown();
            Click(p[1].transform.Find("Abrir").gameObject);
            Assert.True(Go("Canvas/Galeria").activeSelf);
            Click(Go("Canvas/Galeria/Contenido").transform.Cast<Transform>()
                .Single(t => t.GetComponent<ItemUI>().nameObject.text == "Celular").gameObject);
            Fill(p[2], "X", "3");
            // The lone "-" is typed before "-2", as a user would; the data still ends with -2.
            Fill(p[2], "Y", "-");
            Fill(p[2], "Y", "-2");
            Write(p[0], "Telefono");
            var data = (Accion_SpawnObjeto.AccionSpawnObjetoData)spawn.GetInfoAction().Data;
            Assert.Equal("Prefabs/Avatar/Celular", data.Path);
            // Z is never filled, so it stays 0.
            Assert.Equal(new Vector3(3, -2, 0), data.Posicion);
            Assert.Equal("Telefono", data.Nombre);

            Add("Acción Animación");
            ButtonAction anim = Buttons(Raiz)[1];
            Click(anim.gameObject);
            p = Shown();
            // Marca on p[2] sets Loopear.
            Click(p[2].transform.Find("Marca").gameObject);
            Fill(p[5], "Entrada", "2");
            Fill(p[3], "Entrada", "4");
            // Clearing the Loops entry keeps its last value, so Loops is still 4.
            Fill(p[3], "Entrada", "");
            var a = (Accion_ReproducirAnimacion.AccionReproducirAnimacionData)anim.GetInfoAction().Data;
            Assert.True(a.Loopear);
            Assert.False(a.Lock);
            Assert.Equal(2f, a.Aceleracion);
            Assert.Equal(4, a.Loops);

            Engine.Step();
            // Hovering a parameter row fades its Info group in to 0.9 within 1.5 seconds; leaving
            // fades it out to 0 within 0.5 seconds.
            ExecuteEvents.Execute(p[0].gameObject, new PointerEventData(null), ExecuteEvents.pointerEnterHandler);
            var info = p[0].transform.Find("Info").GetComponent<CanvasGroup>();
            Engine.RunFor(1.5f);
            Assert.Equal(0.9f, info.alpha, 3);
            ExecuteEvents.Execute(p[0].gameObject, new PointerEventData(null), ExecuteEvents.pointerExitHandler);
            Engine.RunFor(0.5f);
            Assert.Equal(0f, info.alpha, 3);
            Assert.Empty(_errors);
        }

        [Fact]
        public void DraggingAnActionByItsHandleReordersThePanel()
        {
            OpenScene();
            Add("Acción Esperar");
            Engine.Step();
            ButtonAction a = Buttons(Raiz)[0];
            GameObject handle = a.transform.Find("Arrastrar").gameObject;
            var layout = Get<UnityEngine.UI.VerticalLayoutGroup>("Canvas/Acciones/PanelRaiz/Contenido");
            Vector3 home = a.transform.position;
            // Moving the handle moves its parent action row, and the layout group is off for the
            // whole drag. A click during the drag selects nothing, and ending the drag turns the
            // layout back on.
            void Drag(GameObject h, float y)
            {
                ExecuteEvents.Execute(h, new PointerEventData(null), ExecuteEvents.beginDragHandler);
                Input.mousePosition = new Vector3(0, y);
                ExecuteEvents.Execute(h, new PointerEventData(null), ExecuteEvents.dragHandler);
                Assert.Equal(y, h.transform.parent.position.y);
                Assert.False(layout.enabled);
                Click(h.transform.parent.gameObject);
                Assert.Null(Controller.actualActionSelected);
                ExecuteEvents.Execute(h, new PointerEventData(null), ExecuteEvents.endDragHandler);
                Assert.True(layout.enabled);
            }
            Drag(handle, 100);
            // With a single action, the drop puts the row back where it started.
            Assert.Equal(home, a.transform.position);

            Add("Acción Esperar");
            Add("Acción Esperar");
            ButtonAction[] b = Buttons(Raiz);
            for (int i = 0; i < 3; i++) b[i].transform.Find("Nombre").GetComponent<TMP_InputField>().text = "ABC"[i].ToString();
            Engine.Step();
            // Rows sit 60 apart: A at 470, B at 410, C at 350.
            Assert.Equal(new[] { 470f, 410f, 350f }, b.Select(x => x.transform.position.y));
            // Dropping A at y 380 moves it to the end, giving BCA with A at 350.
            Drag(handle, 380);
            Engine.Step();
            Assert.Equal("BCA", string.Concat(Raiz.ConvertAction().Select(x => x.Description)));
            Assert.Equal(350f, a.transform.position.y);
            // Dropping C, the last row, at 470 makes it first, giving CBA.
            Drag(b[2].transform.Find("Arrastrar").gameObject, 470);
            Engine.Step();
            Assert.Equal("CBA", string.Concat(Raiz.ConvertAction().Select(x => x.Description)));
            Assert.Empty(_errors);
        }

        [Fact]
        public void TheViewOrbitsPansAndZoomsWhilePressedResetsAndMovesTheSelectedArm()
        {
            OpenScene();
            Transform cam = Go("Camara").transform;
            var camera = cam.GetComponent<Camera>();
            GameObject view = Go("Canvas/Vista3D");
            // Button, axis and scroll are set, but without a pointer down on Vista3D the camera
            // keeps (0, 0, -10) and FOV 60.
            Input.SetMouseButton(0, true);
            Input.SetAxis("Mouse X", 1);
            Input.mouseScrollDelta = new Vector2(0, 1);
            Engine.RunFor(0.2f);
            Assert.Equal(new Vector3(0, 0, -10), cam.position);
            Assert.Equal(60f, camera.fieldOfView);

            // After pointer down, Mouse X 1 turns yaw by 5 degrees, distance stays 10 while
            // orbiting, and scroll 1 lowers FOV from 60 to 57.5.
            ExecuteEvents.Execute(view, new PointerEventData(null), ExecuteEvents.pointerDownHandler);
            Engine.Step();
            Assert.Equal(5f, cam.eulerAngles.y, 3);
            Assert.Equal(10f, cam.position.magnitude, 3);
            Assert.Equal(57.5f, camera.fieldOfView, 3);
            Input.SetAxis("Mouse X", 0);
            Input.SetAxis("Mouse Y", -10);
            Input.mouseScrollDelta = new Vector2(0, 10);
            Engine.RunFor(0.2f);
            // Mouse Y -10 held for 0.2 seconds leaves pitch at 80, and scroll 10 leaves FOV at 30.
            Assert.Equal(80f, cam.eulerAngles.x, 3);
            Assert.Equal(30f, camera.fieldOfView);
            Input.SetMouseButton(0, false);
            Input.SetMouseButton(1, true);
            Input.SetAxis("Mouse X", 1);
            Input.SetAxis("Mouse Y", 2);
            Input.mouseScrollDelta = new Vector2(0, -100);
            Vector3 before = cam.position;
            Engine.Step();
            // With the right button, one step pans by (-1, 2, 0) for Mouse X 1 and Y 2, while
            // scroll -100 leaves FOV at 80.
            Assert.Equal(before + new Vector3(-1, 2, 0), cam.position);
            Assert.Equal(80f, camera.fieldOfView);

            ExecuteEvents.Execute(view, new PointerEventData(null), ExecuteEvents.pointerUpHandler);
            // The reset animates: the camera is not home after 0.2 seconds but is back at
            // position, rotation and FOV 60 by 0.4 seconds.
            Click("Canvas/ReiniciarVista");
            Engine.RunFor(0.2f);
            Assert.NotEqual(new Vector3(0, 0, -10), cam.position);
            Engine.RunFor(0.2f);
            Assert.Equal(new Vector3(0, 0, -10), cam.position);
            Assert.Equal(Quaternion.identity, cam.rotation);
            Assert.Equal(60f, camera.fieldOfView, 3);

            // The arm follows a left drag on the ground only between its move and release buttons.
            Transform arm = Go("Sala/Brazo").transform;
            Input.SetMouseButton(1, false);
            Input.mousePosition = new Vector3(100, 100);
            Input.SetMouseButton(0, true);
            Engine.Step();
            Input.mousePosition = new Vector3(150, 150);
            Engine.Step();
            // A left drag before MoverBrazo leaves the arm at the origin.
            Assert.Equal(Vector3.zero, arm.position);

            Click("Canvas/MoverBrazo");
            // The button is released and pressed again after MoverBrazo so that a new press starts
            // the arm drag.
            Input.SetMouseButton(0, false);
            Engine.Step();
            Input.SetMouseButton(0, true);
            Engine.Step();
            Input.mousePosition = new Vector3(160, 155);
            Engine.Step();
            Assert.Equal(new Vector3(2, 0, 1), arm.position);
            Click("Canvas/SoltarBrazo");
            Input.mousePosition = new Vector3(0, 0);
            Engine.Step();
            // After SoltarBrazo, further mouse movement leaves the arm where it was dropped.
            Assert.Equal(new Vector3(2, 0, 1), arm.position);
            Assert.Empty(_errors);
        }
    }
}
