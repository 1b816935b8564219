using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using Photon.Pun;
using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The Test scene's charlaTAN_SERVER with the cmd.exe and taskkill stand-ins on the PATH.</summary>
    public class ChatProcessTests : EngineTest
    {
        private static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(2) };

        private static bool Answers(int port)
        {
            try
            {
                var body = new StringContent("{\"sender\":\"t\",\"message\":\"/hola\"}", Encoding.UTF8, "application/json");
                return Http.PostAsync($"http://localhost:{port}/webhooks/rest/webhook/", body).Result.IsSuccessStatusCode;
            }
            catch (Exception) { return false; }
        }

        [Fact]
        public void StartsTheChatbotAndOneActionServerPerAgentThenEndsThemAtQuit()
        {
            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", Path.Combine(Root, "stubs", "windows") + Path.PathSeparator + path);
            int[] ports = { 5012, 5055, 5056 };
            string spaced = Path.Combine(Path.GetTempPath(), "room tests " + Guid.NewGuid().ToString("N"));
            try
            {
                // The program enters the room (the guion it is given does not exist).
                Assert.True(Example.Program.Run("NoExiste", 30));
                Assert.True(SpinWait.SpinUntil(() => ports.All(Answers), 30000));
                Assert.False(Answers(5057));
                // The room's scene ends them as it goes; entered again, it starts them afresh.
                MenuScene.Click("Show_Image/BtnMenu");
                Assert.True(MenuScene.BackAtTitle());
                Assert.DoesNotContain(ports, Answers);
                MenuScene.Click("titleMenu/Entrar");
                Assert.True(Engine.RunUntil(() => GameObject.Find("Director") != null, 5));
                Assert.True(SpinWait.SpinUntil(() => ports.All(Answers), 30000));
                MenuScene.Click("Show_Image/BtnSalir");
                Assert.True(SpinWait.SpinUntil(() => !ports.Any(Answers), 10000));

                // Run whole, the program ends them itself.
                Engine.Reset();
                Assert.Equal(0, Example.Program.Main(new[] { "NoExiste" }));
                Assert.False(SpinWait.SpinUntil(() => ports.Any(Answers), 3000));

                // Run from a folder whose path has a space (the project's data and stand-ins linked in it), they start too.
                Directory.CreateDirectory(spaced);
                foreach (string d in new[] { "Assets", "stubs" }) Directory.CreateSymbolicLink(Path.Combine(spaced, d), Path.Combine(Root, d));
                Directory.SetCurrentDirectory(spaced);
                Engine.Reset();
                Assert.True(Example.Program.Run("NoExiste", 30));
                Assert.True(SpinWait.SpinUntil(() => ports.All(Answers), 30000));
            }
            finally
            {
                Application.Quit();
                Directory.SetCurrentDirectory(Root);
                if (Directory.Exists(spaced)) Directory.Delete(spaced, true);
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }
    }
}
