using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests.Support
{
    /// <summary>
    /// Each test starts from an empty engine: the working directory is the project root (as in the
    /// editor), saved data goes to a fresh folder, and every object, queue and clock is reset.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        public static readonly string Root = FindRoot();

        protected EngineTest()
        {
            Directory.SetCurrentDirectory(Root);
            Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), "room-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Root, "Assets", "Resources", "TTS_Files"));
            Engine.Reset();
        }

        public virtual void Dispose()
        {
            Engine.Reset();
            if (Directory.Exists(Engine.PersistentDataPath)) Directory.Delete(Engine.PersistentDataPath, true);
        }

        /// <summary>Runs frames until the condition holds, for up to the real seconds given: speech
        /// clips come from a real process, however many frames it takes.</summary>
        protected static bool RunUntilReal(Func<bool> condition, double seconds = 30)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.Elapsed.TotalSeconds > seconds) return false;
                Engine.Step();
            }
            return true;
        }

        private static string FindRoot()
        {
            string dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Room.slnx"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }
    }
}
