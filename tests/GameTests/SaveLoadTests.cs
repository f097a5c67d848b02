/*
 * Exercises the save system through the event bus and the file helper. Each test boots the game,
 * registers fake components with the common or scene savers and publishes SaveGame messages. It
 * then checks dirty flags, cached save data, files in the save folder, or the wallet read back
 * after a restart. Background writes finish on worker threads, so tests that read files wait for
 * them in real time before asserting. The SavedComponent fake counts how often its data is read,
 * which is how a save that happened is told from one that was skipped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController;
using CoreScripts.DataManagement.GameUtilitiesManagement.ShopManagement;
using CoreScripts.DataManagement.SaveLoadManagement;
using CoreScripts.DataManagement.SaveLoadManagement.SaveSystem;
using GameLogicScripts;
using UnityEngine;
using Xunit;

namespace GameTests
{
    public class SaveLoadTests : GameTestBase
    {
        /// <summary>
        /// Key for encrypted reads and writes through the file helper. A file written with any
        /// other key reads back as an empty string, as the StartReadJob test shows.
        /// </summary>
        private const string Pass = "SAVE_FILE_PASSWORD_PLACEHOLDER";

        /// <summary>
        /// A saved component as the game's managers register it; counts the saves that read it.
        /// </summary>
        private sealed class SavedComponent : ISavingCommonGameComponent, ISavingGameLocationComponent
        {
            public string Name;
            /// <summary>
            /// An empty JSON object by default; tests that compare read-back data set their own.
            /// </summary>
            public string Data = "{}";
            /// <summary>
            /// Starts dirty, so a component registered before a save is written by it; the saver
            /// clears the flag after reading.
            /// </summary>
            public bool Dirty = true;
            /// <summary>
            /// Incremented only in GetSaveData, so it counts reads by the saver, not writes to
            /// disk.
            /// </summary>
            public int Saves;

            public string GetComponentName() => Name;
            public bool IsDirty() => Dirty;
            public void SetDirty(bool dirty) => Dirty = dirty;

            public string GetSaveData()
            {
                Saves++;
                return Data;
            }
        }

        /// <summary>
        /// A module's save file is its name plus .kgs in the save folder, e.g. hard_currency gives
        /// SaveFolder/hard_currency.kgs.
        /// </summary>
        private static string FilePath(string module) => Path.Combine(SaveFolder, module + ".kgs");

        private static void Publish(string name)
        {
            // The message name selects the action. The tests use SaveGameSync, EnableAutoSave and
            // DisableAutoSave, and expect any other name to do nothing.
            EventBus.Instance.Publish(Topic.SaveGame, new BaseEventBusMessage(Topic.SaveGame, name));
        }

        /// <summary>Background saves finish on worker threads: wait in real time, frames at no game time.</summary>
        private SaveLoadManager BootIntoLevel()
        {
            Boot();
            // Four seconds of game time take the boot into the level; the wallet file appearing on
            // disk is taken as the end of the boot's background save.
            Engine.Run(4f);
            WaitFor(() => File.Exists(FilePath("hard_currency")));
            return SaveLoadManager.Instance;
        }

        [Fact]
        public void SaveGameSync_WritesDirtyComponentsAndWalletEncrypted_AndSkipsCleanOnes()
        {
            SaveLoadManager saver = BootIntoLevel();
            var player = new SavedComponent { Name = "work_controller", Data = "{\"level\":3}" };
            var skills = new SavedComponent { Name = "skills_manager", Dirty = false };
            var house = new SavedComponent { Name = "house_manager", Data = "{\"rooms\":2}" };
            saver.CommonComponentSaver.AddComponentToSaveList(player);
            saver.CommonComponentSaver.AddComponentToSaveList(skills);
            saver.SceneComponentSaver.AddComponentToSaveList(house);
            // The asserts imply a starting wallet of 1000: paying 250 leaves the 750 read from the
            // file at the end.
            Assert.True(HardCurrency.Instance.PayPrice(250));

            // The sync save reads dirty components, clears their flags and caches their data
            // before Publish returns, so the asserts below need no wait.
            Publish("SaveGameSync");

            Assert.False(player.Dirty || house.Dirty);
            Assert.Equal("{\"level\":3}", saver.CommonComponentSaver.GetCommonComponent(player));
            Assert.Equal("{\"rooms\":2}", saver.SceneComponentSaver.GetGameLocationComponent(house));
            // The scene file holds the data encrypted, so its plain text does not appear in the
            // file.
            Assert.DoesNotContain("rooms", File.ReadAllText(FilePath("home_house_manager")));
            // The clean component is never read and nothing is cached for it, so its lookup
            // returns an empty string.
            Assert.Equal(0, skills.Saves);
            Assert.Equal("", saver.CommonComponentSaver.GetCommonComponent(skills));
            // Reading with the same key decrypts the wallet module; its amount field is read as an
            // integer.
            Assert.Equal(750, new JSONObject(FileReadWriteSaveHelper.Instance.ReadSync("hard_currency", Pass))["amount"].i);
        }

        [Fact]
        public void SaveGameSync_IsNotOverwrittenByAnOlderBackgroundSaveOfTheSameModule()
        {
            BootIntoLevel();
            HardCurrency.Instance.AddAmount(40);
            // 1000 + 40 − 100 = 940 is the amount the sync save writes.
            Assert.True(HardCurrency.Instance.PayPrice(100, true));
            Publish("SaveGameSync");
            // Twenty frames 10 ms apart give any earlier background save of the wallet time to
            // finish; its older amount must not replace the sync save's.
            for (int frame = 0; frame < 20; frame++)
            {
                Thread.Sleep(10);
                Engine.Step(0f);
            }

            // Restart loads the wallet from disk, so 940 shows that the sync save's file survived.
            Restart();
            Assert.Equal(940, HardCurrency.Instance.Amount);
        }

        [Fact]
        public void StartReadJob_AnswersEachReadInTurn_AndAFileOfAnotherKeyAsNoSave()
        {
            Boot();
            FileReadWriteSaveHelper.Instance.WriteSync("work_a", "{\"a\":1}", Pass);
            FileReadWriteSaveHelper.Instance.WriteSync("work_b", "{\"b\":2}", "another key");
            var answers = new List<string>();

            // Reads run as jobs and answer through the callback; the list records the order in
            // which the answers arrive.
            FileReadWriteSaveHelper.Instance.StartReadJob("work_a", Pass, answers.Add);
            FileReadWriteSaveHelper.Instance.StartReadJob("work_b", Pass, answers.Add);
            WaitFor(() => answers.Count == 2);

            // The first read gets its JSON back. The second file was written with another key, so
            // its read gets an empty string, as if no save existed.
            Assert.Equal(new[] { "{\"a\":1}", "" }, answers);
        }

        [Fact]
        public void Autosave_SavesAtOnceThenEveryThirtySeconds_InOneLoop_UntilDisabled()
        {
            SaveLoadManager saver = BootIntoLevel();
            var player = new SavedComponent { Name = "work_controller" };
            saver.CommonComponentSaver.AddComponentToSaveList(player);

            Publish("EnableAutoSave");
            // A second enable starts neither a second loop nor a second immediate save, so the
            // count stays at 1.
            Publish("EnableAutoSave");
            Assert.Equal(1, player.Saves);
            WaitFor(() => File.Exists(FilePath("common_component_work_controller")));

            // Marked dirty again because the first save cleared the flag; a clean component would
            // be skipped, and the count could not show the next tick.
            player.Dirty = true;
            Engine.Run(29f);
            Assert.Equal(1, player.Saves);
            // No save at 29 s after enabling and one by 31 s: the loop period is 30 s.
            Engine.Run(2f);
            Assert.Equal(2, player.Saves);

            player.Dirty = true;
            // An unknown message name neither saves nor touches the loop.
            Publish("AnythingElse");
            Assert.Equal(2, player.Saves);
            Publish("DisableAutoSave");
            // 61 s is more than two periods, and no save follows the disable.
            Engine.Run(61f);
            Assert.Equal(2, player.Saves);
        }

        [Fact]
        public void Continue_ANewRunReadsBackWhatLeavingTheLevelSaved_WalletIncluded()
        {
            SaveLoadManager saver = BootIntoLevel();
            saver.CommonComponentSaver.AddComponentToSaveList(new SavedComponent { Name = "work_controller", Data = "{\"xp\":7}" });
            saver.SceneComponentSaver.AddComponentToSaveList(new SavedComponent { Name = "grass_manager", Data = "{\"cut\":1}" });
            // Paying more than the wallet holds fails without charging; 1000 − 400 then leaves
            // 600.
            Assert.False(HardCurrency.Instance.PayPrice(1001));
            Assert.True(HardCurrency.Instance.PayPrice(400));
            // Leaving the scene saves the registered components and the wallet.
            MainGameLogicManager.Instance.PrepareToLeaveScene();

            Restart();
            // A new run needs the same four seconds to load into the level before the savers hold
            // the read-back data.
            Engine.Run(4f);

            saver = SaveLoadManager.Instance;
            // A new instance with the same name finds the saved data, so lookup goes by component
            // name, not by instance.
            Assert.Equal("{\"xp\":7}", saver.CommonComponentSaver.GetCommonComponent(new SavedComponent { Name = "work_controller" }));
            Assert.Equal("{\"cut\":1}", saver.SceneComponentSaver.GetGameLocationComponent(new SavedComponent { Name = "grass_manager" }));
            // 600 remain, so 601 fails and 600 succeeds.
            Assert.False(HardCurrency.Instance.PayPrice(601));
            Assert.True(HardCurrency.Instance.PayPrice(600));
        }

        [Fact]
        public void ClearOne_DeletesOnlyThatComponentsOrThatLocationsFiles()
        {
            string[] modules = { "common_component_work_controller", "common_component_quest_manager", "home_grass_manager", "home_house_manager", "yard_house_manager" };
            foreach (string module in modules)
            {
                // Files are written before Boot so they exist when the savers start. The names
                // follow common_component_<name> and <location>_<name>.
                FileReadWriteSaveHelper.Instance.WriteSync(module, "{}", Pass);
            }
            Boot();
            SaveLoadManager saver = SaveLoadManager.Instance;

            saver.CommonComponentSaver.ClearComponentData(new SavedComponent { Name = "work_controller" });
            // Only the matching file is deleted; quest_manager and both house_manager files
            // remain, as the first array shows.
            saver.SceneComponentSaver.ClearComponentData(new SavedComponent { Name = "grass_manager" });
            Assert.Equal(new[] { false, true, false, true, true }, modules.Select(module => File.Exists(FilePath(module))));

            // Clearing the home location deletes its remaining home_ file but leaves
            // yard_house_manager.
            saver.SceneComponentSaver.ClearAllComponentsDataInLocation("home");
            Assert.Equal(new[] { false, true, false, false, true }, modules.Select(module => File.Exists(FilePath(module))));
        }

        [Fact]
        public void AddingTwiceOrRemovingAnAbsentComponent_IsRefusedWithTheLoggedError()
        {
            Boot();
            SaveLoadManager saver = SaveLoadManager.Instance;
            var player = new SavedComponent { Name = "work_controller" };
            var house = new SavedComponent { Name = "house_manager" };

            saver.CommonComponentSaver.AddComponentToSaveList(player);
            // The duplicate add and the removal of a component never added are refused, and each
            // logs one error; the scene saver logs the same with a Scene prefix.
            saver.CommonComponentSaver.AddComponentToSaveList(player);
            saver.CommonComponentSaver.RemoveComponentFromSaveList(house);
            saver.SceneComponentSaver.AddComponentToSaveList(house);
            saver.SceneComponentSaver.AddComponentToSaveList(house);
            saver.SceneComponentSaver.RemoveComponentFromSaveList(player);
            Publish("SaveGameSync");

            Assert.Equal(new[]
            {
                "Component already exists in list", "Component NOT exists in list. Cant remove it!",
                "Scene Component already exists in list", "Scene Component NOT exists in list. Cant remove it!"
            }, Log.Where(message => message.Contains("exists in list")));
            // One sync save reads each component once, so the duplicate adds left a single entry
            // each.
            Assert.Equal(1, player.Saves);
            Assert.Equal(1, house.Saves);
        }
    }
}
