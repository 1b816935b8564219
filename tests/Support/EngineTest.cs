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

        public virtual void Dispose() => Engine.Reset();

        private static string FindRoot()
        {
            string dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Room.slnx"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }
    }
}
