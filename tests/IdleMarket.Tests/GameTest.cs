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
            // The debug editor's menus live for the whole application: a test is a new one.
            foreach (Type menu in new[] { typeof(zaltanix.game.ui.PlayerInfoGameEditorMenu), typeof(zaltanix.game.ui.TestUIGameEditorMenu) })
            {
                menu.GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            }
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "IdleMarketTests", Guid.NewGuid().ToString("N"));
        }

        public void Dispose()
        {
            Engine.Reset();
            if (Directory.Exists(Application.persistentDataPath)) Directory.Delete(Application.persistentDataPath, true);
        }
    }
}
