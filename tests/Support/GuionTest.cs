using System;
using System.Collections.Generic;
using System.IO;
using Director.Manager;
using Example;
using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Tests.Support
{
    /// <summary>
    /// The Test scene as the program reaches it (room joined, the player "Director" spawned), and a
    /// guion of the given steps played through GuionLoader from a Test-prefixed file in CustomActions.
    /// </summary>
    public abstract class GuionTest : EngineTest
    {
        protected readonly List<string> Logs = new List<string>();
        protected GameObject Player;
        protected bool Ended;
        private readonly List<string> _files = new List<string>();

        protected GuionTest()
        {
            Application.logMessageReceived += OnLog;
            Scenes.Register();
            PhotonNetwork.NickName = "Director";
            PhotonNetwork.ConnectUsingSettings();
            Engine.RunFor(0.1f);
            PhotonNetwork.JoinOrCreateRoom("Sala", new Photon.Realtime.RoomOptions(), null);
            Engine.RunUntil(() => PhotonNetwork.InRoom, 5);
            SceneManager.LoadNow("Test");
            Engine.RunUntil(() => (Player = GameObject.Find("Director")) != null, 5);
            Engine.Step();
        }

        private void OnLog(string text, string stack, LogType type)
        {
            Logs.Add(text);
            Ended |= text == "Notificando Completado el guion";
        }

        protected static GuionLoader Loader => GuionLoader.Instance;

        /// <summary>Writes the steps as a guion file, deleted at the end of the test; returns its id.</summary>
        protected string Write(params string[] steps)
        {
            string id = "Test_" + Guid.NewGuid().ToString("N");
            string file = Path.Combine("Assets", "Resources", "CustomActions", id + ".json");
            File.WriteAllText(file, "[" + string.Join(",", steps) + "]");
            _files.Add(file);
            return id;
        }

        protected string Load(params string[] steps)
        {
            string id = Write(steps);
            Loader.LoadGuion(id);
            return id;
        }

        /// <summary>Loads the steps and starts playing them.</summary>
        protected void Start(params string[] steps)
        {
            Load(steps);
            Ended = false;
            Loader.PlayScript();
        }

        /// <summary>Loads and plays the steps; true when the guion ended within the time.</summary>
        protected bool Play(float maxSeconds, params string[] steps)
        {
            Start(steps);
            return Engine.RunUntil(() => Ended, maxSeconds);
        }

        protected static string Step(string key, string data) => $"{{\"key\":\"{key}\",\"data\":{data}}}";

        protected static string Wait(float seconds) => Step("Accion_Esperar", FormattableString.Invariant($"{{\"tiempo\":{seconds}}}"));

        protected static string Walk(string avatar, string place, int speed = 2, int modo = 0) => Step("Accion_MoverAvatar",
            $"{{\"avatar\":\"{avatar}\",\"ubicacion\":\"{place}\",\"velocidad\":{speed},\"distancia\":1,\"modo\":{modo}}}");

        protected static string Spawn(string name, string position)
            => Step("Accion_SpawnAvatar", $"{{\"avatar\":\"{name}\",\"genero\":\"Mujer\",\"posicion\":{position}}}");

        protected static GameObject Find(string name) => GameObject.Find(name);

        /// <summary>The director's buttons, hidden ones included.</summary>
        protected static GameObject Ui(string name) => GameObject.Find("Show_Image").transform.Find(name).gameObject;

        /// <summary>Also deletes any file named by the test (saved guiones).</summary>
        protected void Owns(string file) => _files.Add(file);

        public override void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            foreach (string f in _files) File.Delete(f);
            base.Dispose();
        }
    }
}
