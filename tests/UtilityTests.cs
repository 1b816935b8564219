/*
 * Tests the shared utilities one by one. These are SyntheticLogger's list of creation messages as
 * rooms, objects, kanbans, columns, tasks and materials change or go; the JSON strings MessageUtil
 * builds and reads; and HttpUtil's POST to a local listener. Also covered are PhotonUtil's lookups
 * and destroys by view id, the Singleton base, UIManager and GoToScene. A log handler added in the
 * constructor and removed in Dispose records each message as type and text, so tests can assert
 * exactly what was logged.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Core.Singletons;
using Eventos;
using Photon.Pun;
using Tests.Support;
using UnityEngine;
using UnityEngine.SceneManagement;
using Utils;
using Xunit;
using M = Utils.MessageUtil;

namespace Tests
{
    public class UtilityTests : EngineTest
    {
        /// <summary>
        /// An empty subclass, so only Singleton's own way of finding or making an instance is
        /// exercised.
        /// </summary>
        public class Gestor : Singleton<Gestor> { }

        /// <summary>
        /// Lets expected JSON be written with single quotes; every single quote becomes a double
        /// one.
        /// </summary>
        static string J(string s) => s.Replace('\'', '"');

        readonly List<string> logs = new List<string>();
        /// <summary>
        /// Kept so Dispose can unsubscribe the same delegate the constructor added.
        /// </summary>
        readonly Application.LogCallback onLog;

        public UtilityTests() => Application.logMessageReceived += onLog = (m, _, t) => logs.Add(t + ":" + m);

        public override void Dispose()
        {
            Application.logMessageReceived -= onLog;
            base.Dispose();
        }

        [Fact]
        public void LoggerKeepsCreationLogConsistentAsThingsGo()
        {
            var log = new GameObject("Logger").AddComponent<SyntheticLogger>();
            string s1 = M.CreateRoomMethod("CrearRoom", "S1", 10, 8), s2 = M.CreateRoomMethod("CrearRoom", "S2", 6, 6),
                m1 = M.CreateSpawnObject("S1", "M1", "Mesa", 1, 2, 90, "Mesa"), k1 = M.CreateSpawnKanban("S1", "K1"),
                c1 = M.CreateColumnMethod("AgregarColumna", "K1", "add_columna", "C1", "Todo"),
                t1 = M.CreateTaskMethod("AgregarTarea", "K1", "add_tarea", "C1", "T1", "a", "b"),
                c2 = M.CreateColumnMethod("AgregarColumna", "K1", "add_columna", "C2", "Ya"),
                t2 = M.CreateTaskMethod("AgregarTarea", "K1", "add_tarea", "C2", "T2", "a", "b"),
                t3 = M.CreateTaskMethod("AgregarTarea", "K1", "add_tarea", "C1", "T3", "a", "b"),
                k2 = M.CreateSpawnKanban("S2", "K2"), c3 = M.CreateColumnMethod("AgregarColumna", "K2", "add_columna", "C3", "X"),
                t4 = M.CreateTaskMethod("AgregarTarea", "K2", "add_tarea", "C3", "T4", "a", "b"),
                m2 = M.CreateSpawnObject("S2", "M2", "Silla", 0, 0, 0, "Silla"), s3 = M.CreateRoomMethod("CrearRoom", "S3", 1, 1),
                pisoA = M.CreateChangeMaterial("S1", "Piso", "Madera"), pisoB = M.CreateChangeMaterial("S1", "Piso", "Marmol"),
                pared = M.CreateChangeMaterial("S1", "Pared", "Ladrillo"), piso2 = M.CreateChangeMaterial("S2", "Piso", "Cesped");
            // pisoB, pared and piso2 are left out here; they enter the log only through
            // ChangeObjectMaterialLog below.
            foreach (string l in new[] { s1, s2, m1, k1, c1, t1, c2, t2, t3, k2, c3, t4, m2, s3, pisoA }) log.AddLog(l);
            string[] All() => Enumerable.Range(0, log.AmountLogs()).Select(log.GetLog).ToArray();

            // A material change for a room and object type already logged replaces that entry in
            // place, so pisoB takes pisoA's position. Pared and S2's Piso have no earlier entry
            // and are appended.
            log.ChangeObjectMaterialLog(pisoB, "S1", "Piso");
            log.ChangeObjectMaterialLog(pared, "S1", "Pared");
            log.ChangeObjectMaterialLog(piso2, "S2", "Piso");
            // Two renames of one column leave a single update_columna entry with the last title,
            // at the end. The original add_columna entry c1 stays where it was.
            log.ChangeTitleColumnLog("K1", "C1", "Hecho");
            log.ChangeTitleColumnLog("K1", "C1", "Listo");
            string title = M.CreateColumnMethod("AgregarColumna", "K1", "update_columna", "C1", "Listo");
            Assert.Equal(new[] { s1, s2, m1, k1, c1, t1, c2, t2, t3, k2, c3, t4, m2, s3, pisoB, pared, piso2, title }, All());

            // Removing task T3 drops only t3, and removing column C2 drops c2 together with its
            // task t2. A room or object that is not logged, such as S9 or M1 under S2, changes
            // nothing.
            log.RemoveTaskLog("K1", "C1", "T3");
            log.RemoveColumnLog("K1", "C2");
            log.RemoveRoomLog("S9");
            log.RemoveObjectLog("S2", "M1");
            Assert.Equal(new[] { s1, s2, m1, k1, c1, t1, k2, c3, t4, m2, s3, pisoB, pared, piso2, title }, All());

            // Removing kanban K1 drops k1 with its columns, tasks and the rename entry. Removing
            // room S2 drops s2 with k2, c3, t4 and m2, yet its material entry piso2 stays.
            log.RemoveObjectLog("S1", "K1");
            log.RemoveRoomLog("S2");
            Assert.Equal(new[] { s1, m1, s3, pisoB, pared, piso2 }, All());
            // Drops m1, the one object left in S1; the room entry and S1's material entries
            // remain.
            log.RemoveAllObjectLogs("S1");
            Assert.Equal(new[] { s1, s3, pisoB, pared, piso2 }, All());
        }

        [Fact]
        public void MessagesHaveTheirShapeAndAttributesAreRead()
        {
            var culture = CultureInfo.CurrentCulture;
            // Under German culture the decimal separator is a comma, so the expected "2.5", "-1.5"
            // and "90.25" show the numbers are written with a point regardless of culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // Every message starts with the same agilebotId field followed by its method; only
                // the part after it differs.
                const string A = "{'agilebotId':'Gianluca','method':";
                Assert.Equal(J(A + "'EliminarObjeto','parameters':{'room_id':'S','parameters':{'method':'remove_object','parameters':{'name':'Mesa'}}}}"), M.CreateRemoveObject("S", "Mesa"));
                // Sizes are written as strings, and a whole number such as 10 appears without a
                // decimal part.
                Assert.Equal(J(A + "'CrearRoom','parameters':{'room_id':'S','tamanio_x':'2.5','tamanio_z':'10'}}"), M.CreateRoomMethod("CrearRoom", "S", 2.5f, 10));
                Assert.Equal(J(A + "'CambiarMaterial','parameters':{'room_id':'S','parameters':{'method':'cambiar_material','parameters':{'tipoObjeto':'Piso','material':'Madera'}}}}"), M.CreateChangeMaterial("S", "Piso", "Madera"));
                Assert.Equal(J(A + "'VaciarRoom','parameters':{'room_id':'S','parameters':{'method':'empty_objects'}}}"), M.CreateEmptyRoom("S"));
                Assert.Equal(J(A + "'CrearKanban','parameters':{'room_id':'S','kanban_id':'K'}}"), M.CreateSpawnKanban("S", "K"));
                Assert.Equal(J(A + "'AgregarColumna','parameters':{'artifact':'K','parameters':{'method':'add_columna','parameters':{'column_id':'C','name':'Todo'}}}}"),
                    M.CreateColumnMethod("AgregarColumna", "K", "add_columna", "C", "Todo"));
                string task = M.CreateTaskMethod("AgregarTarea", "K", "add_tarea", "C", "T", "Leer", "Todo");
                Assert.Equal(J(A + "'AgregarTarea','parameters':{'artifact':'K','parameters':{'method':'add_tarea','parameters':{'new_column':'C','task_id':'T','name':'Leer','description':'Todo'}}}}"), task);
                string obj = M.CreateSpawnObject("S", "O", "Mesa", -1.5f, 3, 90.25f, "Mi mesa");
                Assert.Equal(J(A + "'CrearObjeto','parameters':{'room_id':'S','parameters':{'method':'add_objects','parameters':{'object_id':'O','prefab':'Mesa','pos_x':'-1.5','pos_z':'3','angle':'90.25','name':'Mi mesa'}}}}"), obj);

                // The value is read from the nested parameters object, where the key sits deepest.
                Assert.Equal("Mi mesa", M.GetAttributeValue(obj, "name"));
                Assert.Equal("-1.5", M.GetAttributeValue(obj, "pos_x"));
                Assert.Equal("T", M.GetAttributeValue(task, "task_id"));
                // A space after the colon does not stop the value being found.
                Assert.Equal("Mesa", M.GetAttributeValue(J("{'name': 'Mesa'}"), "name"));
                // An absent key gives an empty string. Present keys "method" and "parameters" give
                // an empty string as well.
                Assert.Equal("", M.GetAttributeValue(obj, "kanban_id"));
                Assert.Equal("", M.GetAttributeValue(obj, "method"));
                Assert.Equal("", M.GetAttributeValue(obj, "parameters"));
            }
            finally { CultureInfo.CurrentCulture = culture; }
        }

        [Fact]
        public async Task PostSendsTheJsonAndTheCallerReadsTheReply()
        {
            // Binding to port 0 lets the system pick a free port. The probe is stopped so the
            // HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using var server = new HttpListener();
            server.Prefixes.Add($"http://127.0.0.1:{port}/");
            server.Start();
            // Serves exactly one request on another task: it reads the body, answers with a small
            // JSON holding a non-ASCII character, and reports method, path, content type and body
            // as one string.
            var got = Task.Run(() =>
            {
                HttpListenerContext ctx = server.GetContext();
                string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                using (var w = new StreamWriter(ctx.Response.OutputStream)) w.Write("{\"ok\":\"sí\"}");
                return $"{ctx.Request.HttpMethod} {ctx.Request.Url.AbsolutePath} {ctx.Request.ContentType} {body}";
            });

            // The room id is non-ASCII, so the body must reach the server unchanged.
            string msg = M.CreateSpawnKanban("Ñandú", "K");
            var op = HttpUtil.SendPostMessage($"http://127.0.0.1:{port}/dispatcher/send-message", msg);
            // The request completes through the engine loop, so frames are stepped until it is
            // done. The server task is then awaited with its own five-second limit.
            Assert.True(Engine.RunUntil(() => op.isDone, 5));
            Assert.Equal("POST /dispatcher/send-message application/json " + msg, await got.WaitAsync(System.TimeSpan.FromSeconds(5)));
            Assert.Equal(200, op.webRequest.responseCode);
            Assert.Equal("{\"ok\":\"sí\"}", op.webRequest.downloadHandler.text);
        }

        [Fact]
        public void PhotonUtilFindsDirectChildrenAndDestroysOnlyOwnObjects()
        {
            PhotonNetwork.ConnectUsingSettings();
            Engine.Step();
            PhotonNetwork.JoinOrCreateRoom("Sala", null, null);
            Engine.Step();
            Photon.Realtime.Player ana = PhotonServer.PlayerJoins("Ana");
            Engine.Step();

            var sala = new GameObject("Sala").transform;
            // Mesa is instantiated by this client and Lampara on Ana's behalf. Silla and Nieta
            // carry PhotonViews created locally, and Nieta is parented under Mesa, so she is
            // Sala's grandchild.
            GameObject mesa = PhotonNetwork.Instantiate("UtilTests/NetObject", Vector3.zero, Quaternion.identity);
            GameObject lampara = PhotonServer.InstantiateFor(ana, "UtilTests/NetObject", Vector3.zero, Quaternion.identity);
            var silla = new GameObject("Silla");
            silla.AddComponent<PhotonView>();
            var nieta = new GameObject("Nieta");
            nieta.AddComponent<PhotonView>();
            mesa.name = "Mesa";
            lampara.name = "Lampara";
            mesa.transform.SetParent(sala);
            lampara.transform.SetParent(sala);
            silla.transform.SetParent(sala);
            nieta.transform.SetParent(mesa.transform);

            int lamparaId = lampara.GetComponent<PhotonView>().ViewID;
            Assert.Equal(mesa.GetComponent<PhotonView>().ViewID, PhotonUtil.SearchObjectViewId(sala, "Mesa"));
            Assert.Equal(lamparaId, PhotonUtil.SearchObjectViewId(sala, "Lampara"));
            // Only direct children of Sala are searched, so Nieta yields -1.
            Assert.Equal(-1, PhotonUtil.SearchObjectViewId(sala, "Nieta"));

            // Destroying Ana's object by id and destroying an id that matches nothing both leave
            // everything in place.
            PhotonUtil.DestroyPhotonGameObject(lamparaId);
            PhotonUtil.DestroyPhotonGameObject(987654);
            PhotonUtil.DestroyPhotonChildGameObjects(sala);
            Engine.Step();
            // The child sweep removed Mesa, Nieta with it, and Silla, but kept Ana's Lampara under
            // Sala.
            Assert.True(!mesa && !silla && !nieta && lampara && sala);
            Assert.Same(lampara, PhotonView.Find(lamparaId).gameObject);
            Assert.Equal(new[] { "Lampara" }, sala.Cast<Transform>().Select(t => t.name));
        }

        [Fact]
        public void SingletonFindsOrMakesItsInstance()
        {
            var first = new GameObject("A").AddComponent<Gestor>();
            // An instance already in the scene is found and returned.
            Assert.Same(first, Gestor.Instance);

            Object.Destroy(first.gameObject);
            Engine.Step();
            Gestor made = Gestor.Instance;
            // With none left, Instance makes one on a new GameObject named _Gestor and returns
            // that same one afterwards, logging nothing.
            Assert.True(made && made != first && made.name == "_Gestor");
            Assert.Same(made, Gestor.Instance);
            Assert.Empty(logs);

            var b = new GameObject("B").AddComponent<Gestor>();
            var c = new GameObject("C").AddComponent<Gestor>();
            Object.Destroy(made.gameObject);
            Engine.Step();
            // With B and C present and the cached instance gone, Instance returns one of the two
            // and logs a single error naming the duplicate.
            Assert.Contains(Gestor.Instance, new[] { b, c });
            Assert.Equal(new[] { "Error:There is more than one Gestor in the scene." }, logs);
        }

        [Fact]
        public void UIManagerIsOneAndLogsMessages()
        {
            Assert.Same(UIManager.GetInstance(), UIManager.GetInstance());
            UIManager.GetInstance().mostrarMensaje("Hola");
            // mostrarMensaje writes its text as an ordinary log message.
            Assert.Equal(new[] { "Log:Hola" }, logs);
        }

        [Fact]
        public void GoToSceneLoadsTheNamedScene()
        {
            // Two scenes are registered in order. Sala, registered second, reports build index 1
            // once loaded.
            SceneManager.RegisterScene("Menu", () => new GameObject("Boton").AddComponent<GoToScene>());
            SceneManager.RegisterScene("Sala", () => new GameObject("Mesa"));
            SceneManager.LoadNow("Menu");
            Object.FindObjectOfType<GoToScene>().LoadScene("Sala");
            // The load takes effect after a step: the Menu's Boton is gone and Sala's Mesa exists.
            Engine.Step();
            Assert.Equal(("Sala", 1), (SceneManager.GetActiveScene().name, SceneManager.GetActiveScene().buildIndex));
            Assert.Null(GameObject.Find("Boton"));
            Assert.NotNull(GameObject.Find("Mesa"));
        }
    }
}
