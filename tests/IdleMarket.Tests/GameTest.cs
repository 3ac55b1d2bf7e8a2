using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IdleMarket.Tests
{
    /// <summary>Each test starts on a reset engine with its own save folder.</summary>
    public abstract class GameTest : IDisposable
    {
        protected GameTest()
        {
            Engine.LogToConsole = false;
            Engine.Reset();
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "IdleMarketTests", Guid.NewGuid().ToString("N"));
        }

        public void Dispose()
        {
            Engine.Reset();
            if (Directory.Exists(Application.persistentDataPath)) Directory.Delete(Application.persistentDataPath, true);
        }
    }
}
