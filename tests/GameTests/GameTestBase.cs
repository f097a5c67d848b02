using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using CoreScripts;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GameTests
{
    /// <summary>
    /// Each test starts on a fresh engine over an empty save folder; Boot does what the engine
    /// does at start (creates the GameManager object), Restart is a new process over the same
    /// folder.
    /// </summary>
    public abstract class GameTestBase : IDisposable
    {
        protected static readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

        protected readonly List<string> Log = new List<string>();

        static GameTestBase()
        {
            Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH", SaveFolder);
        }

        protected GameTestBase()
        {
            if (Directory.Exists(SaveFolder))
            {
                Directory.Delete(SaveFolder, true);
            }

            Directory.CreateDirectory(SaveFolder);
            Engine.Reset();
            Application.logMessageReceived += OnLogMessage;
        }

        protected GameManager Boot()
        {
            return new GameObject("GameManager").AddComponent<GameManager>();
        }

        protected GameManager Restart()
        {
            Engine.Reset();
            return Boot();
        }

        /// <summary>
        /// Steps frames without game time until the condition holds (saves are written on other
        /// threads), failing after ten seconds.
        /// </summary>
        protected static void WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition() && watch.Elapsed.TotalSeconds < 10)
            {
                Thread.Sleep(1);
                Engine.Step(0f);
            }

            Assert.True(condition());
        }

        public void Dispose()
        {
            Application.logMessageReceived -= OnLogMessage;
            Assert.Empty(Engine.Exceptions);
            Engine.Reset();
        }

        private void OnLogMessage(string condition, string stackTrace, LogType type)
        {
            Log.Add(condition);
        }
    }
}
