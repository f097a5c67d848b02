using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using CoreScripts;
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemHolderManagement;
using GameLogicScripts.GlobalWorldManagement.LevelManagement;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.HouseObjects;
using UnityEngine;
using UnityEngine.SceneManagement;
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
            NewProcess();
            Application.logMessageReceived += OnLogMessage;
        }

        protected GameManager Boot()
        {
            return new GameObject("GameManager").AddComponent<GameManager>();
        }

        protected sealed class Recorder : ISubscriber
        {
            public readonly List<BaseEventBusMessage> Messages = new List<BaseEventBusMessage>();

            public void ReceiveMessage(BaseEventBusMessage baseMessage)
            {
                Messages.Add(baseMessage);
            }
        }

        protected GameObject Level { get; private set; }

        protected T Part<T>(string path) where T : Component => Level.transform.Find(path).GetComponent<T>();

        /// <summary>
        /// Boots into the home level with the test house put into the scene as it loads, and the
        /// test yard beside it if asked; rename gives a room another id on this visit.
        /// </summary>
        protected HouseManager BootIntoHouse(string renameBathroomTo = null, bool withYard = false)
        {
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                Level = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Levels/HomeLevel"), null, true);
                if (withYard)
                {
                    UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Levels/Yard"), null, true);
                }
                if (renameBathroomTo != null)
                {
                    Level.transform.Find("Bathroom").GetComponent<RoomController>().UniqueId = renameBathroomTo;
                }
            };
            Boot();
            Engine.Run(4f);
            return LevelManager.Instance.GameplayManager.HouseManager;
        }

        protected static PlayerViewController Player => LevelManager.Instance.GameplayManager.Player;

        /// <summary>
        /// Turns the camera at the target and gives the item in hand time to look.
        /// </summary>
        protected static void Aim(Vector3 eye, Vector3 target)
        {
            Player.CachedTransform.position = eye - new Vector3(0f, 1.7f, 0f);
            Player.PlayerCameraFxController.PlayerCamera.transform.forward = target - eye;
            Engine.Run(0.6f);
        }

        protected static void AimDownAt(Component target)
        {
            Vector3 position = target.transform.position;
            Aim(position + new Vector3(0f, 1.5f, -0.3f), position);
        }

        /// <summary>
        /// Takes the item in hand, as the inventory does.
        /// </summary>
        protected static void Select(string item)
        {
            EventBus.Instance.Publish(Topic.InventoryEvents,
                new BaseEventBusMessage(Topic.InventoryEvents, "SelectItem", ItemHolderFactory.Instance.GetItem(item, 1)));
            Engine.Run(0.6f);
        }

        protected static void Hold(float seconds)
        {
            Player.PlayerControls.StartUse();
            Engine.Run(seconds);
            Player.PlayerControls.StopUse();
            Engine.Step();
        }

        protected GameManager Restart()
        {
            NewProcess();
            return Boot();
        }

        /// <summary>
        /// What a new process starts from: a fresh engine and a fresh event bus, so no plain
        /// subscriber of the last run hears this one.
        /// </summary>
        protected static void NewProcess()
        {
            Engine.Reset();
            typeof(EventBus).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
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
