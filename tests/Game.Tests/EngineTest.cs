using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Each test starts from a reset engine and its own empty save folder.</summary>
    public abstract class EngineTest : IDisposable
    {
        private readonly string dataPath;

        protected EngineTest()
        {
            dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
            EngineHost.Reset();
        }

        public void Dispose()
        {
            EngineHost.Reset();
            if (Directory.Exists(dataPath))
                Directory.Delete(dataPath, true);
        }

        /// <summary>A new object with the component added, as a scene would hold it.</summary>
        protected static T Make<T>(string name = null) where T : Component
        {
            return new GameObject(name ?? typeof(T).Name).AddComponent<T>();
        }
    }
}
