/*
 * Drives the backyard of the test level: garbage spawned on the first visit, the trimmer and rake
 * tools, grass shown near the player, paid clean-ups, and saving and restoring all of these. The
 * lawn is a private array of 100 tile states read by reflection. Its tiles are numbered in rows of
 * ten from the lawn's corner, and Tile and TileCenter convert between world points and these
 * indexes. Tests enter the yard, act through the player's aim and held use, and let frames run so
 * the lawn's sliced updates finish. They then compare tile states, garbage and dirty flags. Leave
 * saves the yard and waits for its files before a new process starts.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using CoreScripts.DataManagement.SaveLoadManagement;
using GameLogicScripts.GlobalWorldManagement;
using GameLogicScripts.GlobalWorldManagement.LevelManagement;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.HouseObjects;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.BackyardItems;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.WorldInteractive;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.OutsideSpace;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace GameTests
{
    /// <summary>
    /// The test yard (Levels/Yard): a 4 × 4 m placement zone at (40, 0, 0) whose lawn is 10 × 10
    /// tiles of 0.4 m from its corner (38, 0, -2).
    /// </summary>
    public class YardTests : GameTestBase
    {
        /// <summary>
        /// Tile states as stored in the lawn array; their order matters, since the display test
        /// counts any state above Bare as grown.
        /// </summary>
        private const byte Blocked = 0, Bare = 1, Normal = 2, Overgrown = 3;

        private static EnvironmentManager Yard => LevelManager.Instance.GameplayManager.EnvironmentManager;

        /// <summary>
        /// Reads the manager's private array directly, so tests see the same bytes it saves.
        /// </summary>
        private static byte[] GrassStates =>
            (byte[]) typeof(GrassManager).GetField("_grassStates", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Yard.GrassManager);

        /// <summary>
        /// Keeps only garbage whose room is the backyard, so pieces inside the house are not
        /// counted.
        /// </summary>
        private static GarbageInteractive[] YardGarbage =>
            Object.FindObjectsOfType<GarbageInteractive>().Where(garbage => garbage.GetParentRoomId() == "backyard").ToArray();

        /// <summary>
        /// Row is the x offset from 38 in 0.4 m steps and column the z offset from −2; e.g. (39.0,
        /// 0, −0.6) gives row 2, column 3, tile 23. The int casts truncate, so points must lie on
        /// the lawn.
        /// </summary>
        private static int Tile(Vector3 point) => (int) ((point.x - 38f) / 0.4f) * 10 + (int) ((point.z + 2f) / 0.4f);

        /// <summary>
        /// Inverse of Tile at a tile's middle: tile 23 gives (39.0, 0, −0.6), which Tile maps back
        /// to 23.
        /// </summary>
        private static Vector3 TileCenter(int tile) => new Vector3(38.2f + tile / 10 * 0.4f, 0f, -1.8f + tile % 10 * 0.4f);

        /// <summary>
        /// The first visit, and the yard's grass update three seconds after its garbage is spawned.
        /// </summary>
        private void BootIntoYard()
        {
            BootIntoHouse(withYard: true);
            // Three seconds let the delayed grass update mark the lawn.
            Engine.Run(3f);
        }

        private static void Leave()
        {
            // Unloading saves the yard modules in the background; waiting for both files keeps
            // NewProcess from starting before they exist.
            GlobalWorldController.Instance.OnLocalLevelUnload();
            WaitFor(() => File.Exists(Path.Combine(SaveFolder, "home_grass_manager.kgs")) &&
                          File.Exists(Path.Combine(SaveFolder, "home_outside_space_manager.kgs")));
            NewProcess();
        }

        /// <summary>
        /// Puts the player where the yard tools' ray (2 m, low in the view) meets the point.
        /// </summary>
        private static void AimLow(Vector3 point)
        {
            Camera camera = Player.PlayerCameraFxController.PlayerCamera.GetCamera();
            // Looking 45° down, the view point at 15 % of the height is the tools' low ray.
            camera.transform.forward = new Vector3(0f, -1f, 1f);
            Vector3 ray = camera.ViewportPointToRay(new Vector3(0.5f, 0.15f, 0f)).direction;
            // The point lies 1.5 m along the ray, inside the 2 m reach; the 1.7 m drop places the
            // player below the camera point.
            Player.CachedTransform.position = point - ray * 1.5f - new Vector3(0f, 1.7f, 0f);
            Engine.Run(0.6f);
        }

        [Fact]
        public void FirstVisit_GarbageLiesOnFreeYardTiles_TheLawnIsOvergrownAroundIt_AndBothAreSaved()
        {
            BootIntoHouse(withYard: true);
            GarbageInteractive[] garbage = YardGarbage;
            // Three pieces, each inside the 4 × 4 m zone around (40, 0, 0).
            Assert.Equal(3, garbage.Length);
            foreach (GarbageInteractive piece in garbage)
            {
                Vector3 position = piece.transform.position;
                Assert.InRange(position.x, 38f, 42f);
                Assert.InRange(position.z, -2f, 2f);
                // Scaling by (1, 0, 1) drops height, so any two pieces stand at least 0.49 m apart
                // on the ground.
                Assert.All(garbage.Where(other => other != piece), other =>
                    Assert.True(Vector3.Scale(other.transform.position - position, new Vector3(1f, 0f, 1f)).magnitude >= 0.49f));
            }

            // After the grass update each piece's tile is blocked, and every other tile is
            // overgrown or blocked.
            Engine.Run(3f);
            Assert.All(garbage, piece => Assert.Equal(Blocked, GrassStates[Tile(piece.transform.position)]));
            Assert.All(GrassStates, state => Assert.True(state == Blocked || state == Overgrown));
            // Both yard modules are dirty, so leaving writes the two files Leave waits for.
            Assert.True(Yard.GrassManager.IsDirty() && Yard.OutsideSpaceManager.IsDirty());
            Leave();
        }

        [Fact]
        public void AtWork_TheLawnStartsMowed_AndTheYardGetsNoGarbage()
        {
            BootIntoHouse(withYard: true);
            // Going to the first work location changes the player's location; seven seconds let it
            // load.
            GlobalWorldController.Instance.EntityManager.PlayerController.CurrentLocationManager.PlayerWorkController.GetAllWorkLocations()[0].GoToWorkLocation();
            Engine.Run(7f);
            Assert.Equal("old_flat", GlobalWorldController.Instance.GetCurrentPlayerLocation().Name);
            // There the lawn starts fully Normal and no garbage is spawned in the backyard.
            Assert.All(GrassStates, state => Assert.Equal(Normal, state));
            Assert.Empty(YardGarbage);
        }

        [Fact]
        public void SaveAndRestore_TheLawnGarbageAndBackyardItemsComeBack_AndALawnSaveOfAnotherSizeFallsBackToTheDefault()
        {
            BootIntoYard();
            Select("garden_bench");
            Aim(new Vector3(20f, 1.7f, -1f), new Vector3(20f, 0f, 0f));
            Player.PlayerControls.StartUse();
            // One frame of use places the selected bench where the aim meets the ground.
            Engine.Step();
            Player.PlayerControls.StopUse();
            Vector3 bench = Object.FindObjectOfType<BackyardItemPlacedController>().transform.position;
            byte[] states = GrassStates.ToArray();
            // Garbage is compared as sorted name-and-position strings, so spawn order does not
            // matter.
            string garbage = string.Join(";", YardGarbage.Select(piece => piece.name + piece.transform.position).OrderBy(piece => piece));
            Leave();

            BootIntoHouse(withYard: true);
            // A second visit restores the saved lawn, garbage and bench instead of regenerating
            // them.
            Assert.Equal(states, GrassStates);
            Assert.Equal(garbage, string.Join(";", YardGarbage.Select(piece => piece.name + piece.transform.position).OrderBy(piece => piece)));
            Assert.Equal(bench, Object.FindObjectOfType<BackyardItemPlacedController>().transform.position);
            Leave();

            // 64 mowed tiles.
            FileReadWriteSaveHelper.Instance.WriteSync("home_grass_manager", "{\"BytesCount\":64,\"GrassStates\":\"EKo=\"}", "SAVE_FILE_PASSWORD_PLACEHOLDER");
            // The saved byte count does not match the lawn's 100 tiles, so the load falls back to
            // the default lawn, which the states captured earlier match.
            BootIntoHouse(withYard: true);
            // The default lawn: overgrown, and blocked under the garbage.
            Assert.Equal(states, GrassStates);
        }

        [Fact]
        public void Garbage_PickingItUpRemovesItFromTheSave_AndLeavesBareGroundThere()
        {
            BootIntoYard();
            // The piece farthest from the others, so that some lawn is blocked by it alone.
            GarbageInteractive garbage = YardGarbage.OrderBy(piece => YardGarbage.Where(other => other != piece)
                .Min(other => (other.transform.position - piece.transform.position).magnitude)).Last();
            byte[] before = GrassStates.ToArray();
            // Cleared so that only the pickup can set it again.
            Yard.OutsideSpaceManager.SetDirty(false);
            AimDownAt(garbage);
            // Holding use for 2.5 s on the aimed garbage picks it up.
            Hold(2.5f);
            // The lawn's update runs in slices of a few milliseconds over the next frames.
            Engine.Run(1f);

            // Unity's equality reports the destroyed piece as null.
            Assert.True(garbage == null);
            Assert.Equal(2, Yard.OutsideSpaceManager.GetGarbageCount());
            // Counts occurrences of prefab_name in the save JSON: n occurrences split the text
            // into n + 1 parts.
            Assert.Equal(2, Yard.OutsideSpaceManager.GetSaveData().Split("prefab_name").Length - 1);
            Assert.True(Yard.OutsideSpaceManager.IsDirty());
            int[] changed = Enumerable.Range(0, 100).Where(tile => GrassStates[tile] != before[tile]).ToArray();
            Assert.NotEmpty(changed);
            // Every changed tile went from Blocked to Bare; tiles still under another piece, and
            // tiles that were never blocked, keep their state.
            Assert.All(changed, tile => Assert.Equal((Blocked, Bare), (before[tile], GrassStates[tile])));
        }

        [Fact]
        public void GrassTrimmer_HoldingUseOnOvergrownGrassMowsTheThreeByThreeTilesAroundTheAimedPoint_NoFurtherThanTheRowsEnd()
        {
            BootIntoYard();
            // Finds the first interior tile whose 3 × 3 block is all overgrown. Centres 11 to 88
            // in columns 1 to 8 keep all eight neighbours on the grid, e.g. centre 11 covers tiles
            // 0–2, 10–12 and 20–22.
            int tile = Enumerable.Range(11, 78).First(center => center % 10 > 0 && center % 10 < 9 &&
                new[] { -11, -10, -9, -1, 0, 1, 9, 10, 11 }.All(offset => GrassStates[center + offset] == Overgrown));
            byte[] before = GrassStates.ToArray();
            // Cleared so that only the trim can mark it dirty.
            Yard.GrassManager.SetDirty(false);
            Select("grass_trimmer");
            AimLow(TileCenter(tile));
            Hold(1f);

            int[] block = { tile - 11, tile - 10, tile - 9, tile - 1, tile, tile + 1, tile + 9, tile + 10, tile + 11 };
            for (int i = 0; i < 100; i++)
            {
                // Exactly the nine block tiles turn Normal; every other tile keeps its earlier
                // state.
                Assert.Equal(block.Contains(i) ? Normal : before[i], GrassStates[i]);
            }
            Assert.True(Yard.GrassManager.IsDirty());

            // At the far end of a row the block stops, rather than going on at the next row's start.
            int row = Enumerable.Range(1, 7).First(x => GrassStates[(x + 1) * 10] == Overgrown);
            Yard.GrassManager.TryTrimGrass(TileCenter(row * 10 + 9));
            Assert.Equal(Overgrown, GrassStates[(row + 1) * 10]);
        }

        [Fact]
        public void Rake_HoldingUseOnBareGroundGrowsGrassThere()
        {
            BootIntoYard();
            // The piece's ground position with height dropped, so Tile maps it to its lawn tile.
            Vector3 spot = Vector3.Scale(YardGarbage[0].transform.position, new Vector3(1f, 0f, 1f));
            // Removing all garbage and letting the lawn update leaves the first piece's tile Bare.
            Array.ForEach(YardGarbage, garbage => garbage.FinishInteract());
            Engine.Run(1f);
            Assert.Equal(Bare, GrassStates[Tile(spot)]);
            Yard.GrassManager.SetDirty(false);

            Select("rake");
            AimLow(spot);
            Hold(1f);
            // The rake turns the bare tile Normal and marks the manager dirty.
            Assert.Equal(Normal, GrassStates[Tile(spot)]);
            Assert.True(Yard.GrassManager.IsDirty());
        }

        [Fact]
        public void GrassDisplay_GrassIsShownNearThePlayerAndPooled_AndTheDrawDistanceLevelSetsTheDistanceAndModel()
        {
            BootIntoYard();
            // GetComponentsInChildren skips inactive objects by default, so pooled hidden grass is
            // not counted.
            Transform[] Shown() => Yard.GrassManager.GetComponentsInChildren<Transform>().Where(grass => grass != Yard.GrassManager.transform).ToArray();
            // Grown means Normal or Overgrown, within the given distance of the corner where the
            // player will stand.
            int GrownWithin(float distance) => Enumerable.Range(0, 100).Count(tile =>
                GrassStates[tile] > Bare && (TileCenter(tile) - new Vector3(38f, 0f, -2f)).magnitude <= distance);
            Assert.Empty(Shown());

            Player.CachedTransform.position = new Vector3(38f, 0f, -2f);
            Engine.Run(0.3f);
            // At the default draw distance of 7 m, every grown tile in range shows the full prefab
            // with the overgrown material.
            Assert.Equal(GrownWithin(7f), Shown().Length);
            Assert.All(Shown(), grass => Assert.Equal("GrassPrefab(Clone)", grass.name));
            Assert.All(Shown(), grass => Assert.Equal("OvergrownGrass", grass.GetComponent<Renderer>().sharedMaterial.name));

            // Level 0 shortens the distance to 3 m and switches to the low model.
            Yard.GrassManager.SetDrawDistanceLevel(0);
            Engine.Run(0.3f);
            Assert.Equal(GrownWithin(3f), Shown().Length);
            Assert.All(Shown(), grass => Assert.Equal("GrassLowPrefab(Clone)", grass.name));

            int spawned = Yard.GrassManager.transform.childCount;
            // Far from the lawn nothing is shown. Back near it, the same count shows again without
            // the child count growing, so hidden grass objects are reused.
            Player.CachedTransform.position = new Vector3(0f, 0f, -5f);
            Engine.Run(0.3f);
            Assert.Empty(Shown());
            Player.CachedTransform.position = new Vector3(38f, 0f, -2f);
            Engine.Run(0.3f);
            Assert.Equal(GrownWithin(3f), Shown().Length);
            Assert.Equal(spawned, Yard.GrassManager.transform.childCount);
        }

        [Fact]
        public void PaidCleanUps_EachPriceFollowsItsCounts_AndEachRemovesWhatItSays()
        {
            BootIntoYard();
            Assert.True(PlayerRealtyHelper.CanRemoveGarbageOnBackyard());
            Assert.False(PlayerRealtyHelper.CanTrimGrassOnBackyard());
            // ceil(3 × 2.6)
            Assert.Equal(8, PlayerRealtyHelper.GetPriceToRemoveGarbageOnBackyard());
            // The three pieces cost ceil(3 × 2.6) = 8, and paying removes them all.
            PlayerRealtyHelper.RemoveGarbageOnBackyard();
            Engine.Run(1f);
            Assert.Empty(YardGarbage);
            Assert.False(PlayerRealtyHelper.CanRemoveGarbageOnBackyard());

            // Trimming costs 0.22 per overgrown or bare tile, rounded up: 40 such tiles cost
            // ceil(8.8) = 9.
            int untrimmed = GrassStates.Count(state => state == Overgrown || state == Bare);
            Assert.True(PlayerRealtyHelper.CanTrimGrassOnBackyard());
            Assert.Equal(Mathf.CeilToInt(untrimmed * 0.22f), PlayerRealtyHelper.GetPriceToTrimGrassOnBackyard());
            PlayerRealtyHelper.TrimGrassOnBackyard();
            // The paid trim leaves every tile Normal, including the tiles where garbage lay.
            Assert.All(GrassStates, state => Assert.Equal(Normal, state));
            Assert.False(PlayerRealtyHelper.CanTrimGrassOnBackyard());

            // At home the player is inside his house, so its template's factors apply (1.5, 2.5).
            HouseManager house = LevelManager.Instance.GameplayManager.HouseManager;
            // House prices count across all rooms: garbage per piece, and dirt per dirty spot plus
            // wall hole.
            int garbage = house.GetAllRooms().Sum(room => room.GetGarbageCountInThisRoom());
            int dirt = house.GetAllRooms().Sum(room => room.GetDirtySpotsCountInThisRoom() + room.GetWallHolesCountInThisRoom());
            Assert.Equal(Mathf.CeilToInt(garbage * 1.5f), PlayerRealtyHelper.GetPriceToRemoveGarbageInHouse());
            Assert.Equal(Mathf.CeilToInt(dirt * 2.5f), PlayerRealtyHelper.GetPriceToClearDirtInHouse());
            // Removing house garbage leaves the dirt, so clearing dirt is still offered.
            PlayerRealtyHelper.RemoveGarbageInHouse();
            Assert.False(PlayerRealtyHelper.CanRemoveGarbageInHouse());
            Assert.True(PlayerRealtyHelper.CanClearDirtInHouse());
            // Cleared so that only the paid dirt clean-up can mark the house dirty for saving.
            house.SetDirty(false);
            PlayerRealtyHelper.ClearDirtInHouse();
            Assert.False(PlayerRealtyHelper.CanClearDirtInHouse());
            Assert.True(house.IsDirty());
        }
    }
}
