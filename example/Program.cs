// The host's part: registers the scenes, runs the loop from the Menu scene, creates the room as
// the menu's buttons would, then loads and plays the guion given by id in the Test scene,
// printing the subtitles as they change.
using System;
using System.IO;
using Director.Manager;
using Menu;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: dotnet run --project example -- <guion id>");
                return 2;
            }
            Directory.CreateDirectory(Path.Combine("Assets", "Resources", "TTS_Files"));
            // Quitting ends the chatbot servers that the Test scene started, however the run ends.
            try
            {
                return Run(args[0]) ? 0 : 1;
            }
            finally
            {
                Application.Quit();
            }
        }

        /// <summary>Menu -> connect -> room -> Test -> load and play the guion until it ends.</summary>
        public static bool Run(string guionId, float maxSeconds = 3600)
        {
            Scenes.Register();
            SceneManager.LoadNow("Menu");
            var launcher = UnityEngine.Object.FindObjectOfType<Launcher>();
            if (!Engine.RunUntil(() => GameObject.Find("titleMenu") != null, 10)) return Fail("no connection to the lobby");

            // What the options screen saves, then the create-room button.
            OptionsManager.nickname = "Director";
            OptionsManager.nombreapellido = "Director Escena";
            OptionsManager.SaveSettings();
            launcher.CreateRoom(1);
            if (!Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Test" && GameObject.Find("Director") != null, 10))
                return Fail("the room's scene did not load");

            var ended = false;
            Application.logMessageReceived += (text, stack, type) => ended |= text == "Notificando Completado el guion";
            var subtitle = GameObject.FindGameObjectWithTag("SugerenciaGL").GetComponent<TextMeshProUGUI>();
            string shown = "";
            int step = -1;
            Engine.frameHooks.Add(() =>
            {
                if (subtitle && subtitle.text != shown && subtitle.text != "") Console.WriteLine($"[{Time.time,7:F1}s] {subtitle.text}");
                if (subtitle) shown = subtitle.text;
                // The step the director plays, as its panel would show it.
                var loader = GuionLoader.Instance;
                if (!loader || !Field<bool>(loader, "_executing") || Field<bool>(loader, "preloading")) return;
                // Steps that end at once are passed in the same frame: each one between is shown.
                var actions = Field<System.Collections.Generic.List<Director.InfoAccion>>(loader, "_actions");
                for (int counter = Field<int>(loader, "_counter"); step < counter;)
                {
                    step++;
                    Console.WriteLine($"[{Time.time,7:F1}s] paso {step + 1}/{actions.Count}: {actions[step].Key} {actions[step].Description}");
                }
            });

            GuionLoader.Instance.LoadGuion(guionId);
            if (!File.Exists(Path.Combine("Assets", "Resources", "CustomActions", guionId + ".json")))
            {
                Engine.Step();
                return true;
            }
            GuionLoader.Instance.PlayScript();
            bool done = Engine.RunUntil(() => ended, maxSeconds);
            Engine.Step();
            return done || Fail("the guion did not end");
        }

        private static T Field<T>(object target, string name)
            => (T)typeof(GuionLoader).GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(target);

        private static bool Fail(string why)
        {
            Console.Error.WriteLine(why);
            return false;
        }
    }
}
