/*
 * Runs the home level through xUnit facts, each of which boots into the test house through the
 * base class and then checks its rooms, surfaces, tile grids, dirt, garbage and save data. Scene
 * objects are reached by path through Part or by searching the scene for a component type. Bus
 * messages are caught by a Recorder that is subscribed before the action it must hear and
 * unsubscribed in a finally block. Room saves are read back as JSON text, so a restore counts as
 * correct only when it reproduces the earlier string exactly.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController;
using GameLogicScripts.GameDataManagement.EventBusMessages;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemBaseManagement;
using GameLogicScripts.GlobalWorldManagement;
using GameLogicScripts.GlobalWorldManagement.LevelManagement;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.HouseObjects;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.HouseObjects.SurfaceManagement;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.FurnitureItems;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.WorldInteractive;
using UnityEngine;
using Xunit;

namespace GameTests
{
    public class HouseTests : GameTestBase
    {
        /// <summary>
        /// Looks items up in the pool, so Assert.Same can compare them by reference against what
        /// surfaces and furniture hold.
        /// </summary>
        private static ItemBase Item(string name) => ItemBasePool.Instance.GetItem(name);

        private static void Publish(string name)
        {
            EventBus.Instance.Publish(Topic.HouseEvents, new BaseEventBusMessage(Topic.HouseEvents, name));
        }

        /// <summary>
        /// Selects holes by the surface id recorded in their save model rather than by scene
        /// parent, so holes on one wall can be counted apart from another wall's.
        /// </summary>
        private static List<BrickHoleInteractive> HolesIn(string wallId) =>
            Object.FindObjectsOfType<BrickHoleInteractive>().Where(hole => hole.GetSaveModel().SurfaceId == wallId).ToList();

        /// <summary>
        /// Parses the whole house save, picks the single room entry with this id, and re-serialises
        /// it; Single throws when the id is absent or appears twice.
        /// </summary>
        private static string RoomSave(HouseManager house, string roomId) =>
            new JSONObject(house.GetSaveData())["room_save_models"].list.Single(room => room["room_unique_id"].str == roomId).ToString();

        [Fact]
        public void FirstVisit_RoomsTakeTheirTemplate_DirtAvoidsTheNoPlacementZone_AndTheHouseIsToSave()
        {
            // Subscribed before BootIntoHouse so the furniture placement that happens while the
            // level loads is recorded.
            var furnitureEvents = new Recorder();
            EventBus.Instance.Subscribe(Topic.FurnitureUpdateEvents, furnitureEvents);
            try
            {
                HouseManager house = BootIntoHouse();
                RoomController living = house.GetRoom("living_room");
                RoomController bathroom = house.GetRoom("bathroom");

                Assert.Equal(SurfaceState.Tile, Part<FloorController>("LivingRoom/Floor").InteractiveSurface.CurrentSurfaceState);
                Assert.Equal(SurfaceState.Putty, Part<CeilingController>("LivingRoom/Ceiling").InteractiveSurface.CurrentSurfaceState);
                Assert.Equal(SurfaceState.Tile, Part<WallController>("Bathroom/Wall").InteractiveSurface.CurrentSurfaceState);
                foreach (string wall in new[] { "LivingRoom/NorthWall", "LivingRoom/EastWall" })
                {
                    InteractiveSurface surface = Part<WallController>(wall).InteractiveSurface;
                    Assert.Equal(SurfaceState.WithHoles, surface.CurrentSurfaceState);
                    Assert.Same(Item("wallpaper_stripes"), surface.GetSaveModel().AppliedItem);
                    Assert.Same(living, surface.ParentRoom);
                }

                FurnitureItemPlacedController sofa = Assert.Single(Object.FindObjectsOfType<FurnitureItemPlacedController>());
                Assert.Same(Item("sofa"), sofa.MainItem);
                Assert.Same(living, sofa.ParentRoomController);
                Assert.Equal(new Vector3(0, 0, 1.5f), sofa.transform.position);
                // Exactly one Placed message is expected, and it must name the same sofa instance
                // that was found in the scene.
                var placed = Assert.IsType<FurnitureUpdateMessage>(Assert.Single(furnitureEvents.Messages));
                Assert.Equal((FurnitureUpdateType.Placed, sofa), (placed.UpdateType, placed.FurnitureController));

                // Living room holes are checked only within 2 to 6, because hole counts are not
                // fixed across runs while dirt and garbage counts are.
                Assert.Equal((3, 2), (living.GetDirtySpotsCountInThisRoom(), living.GetGarbageCountInThisRoom()));
                Assert.InRange(living.GetWallHolesCountInThisRoom(), 2, 6);
                Assert.Equal((1, 2, 0), (bathroom.GetDirtySpotsCountInThisRoom(), bathroom.GetGarbageCountInThisRoom(), bathroom.GetWallHolesCountInThisRoom()));
                Assert.Equal(2, Object.FindObjectsOfType<GarbageInteractive>().Length);
                Assert.Equal(2, Object.FindObjectsOfType<VacuumCleanerGarbageInteractive>().Length);
                // Filtering on x below 5 keeps only the living room's items; the predicate below
                // then requires each of them to sit on the floor at z above 0 and outside the box
                // of x in (-1, 1) and z in (1, 2), the area around the sofa at (0, 0, 1.5).
                var onLivingFloor = Object.FindObjectsOfType<DirtySpotInteractive>().Select(spot => spot.transform.position)
                    .Concat(Object.FindObjectsOfType<GarbageInteractive>().Select(garbage => garbage.transform.position))
                    .Where(position => position.x < 5).ToList();
                Assert.Equal(5, onLivingFloor.Count);
                Assert.All(onLivingFloor, position => Assert.True(position.y == 0 && position.z > 0 && !(Mathf.Abs(position.x) < 1 && position.z > 1 && position.z < 2), position.ToString()));

                // No NoPlaceableZone objects should be left in the scene once loading is over.
                Assert.Empty(Object.FindObjectsOfType<NoPlaceableZone>());
                // The house save is written on another thread, so the file is polled for instead
                // of being checked at once.
                WaitFor(() => File.Exists(Path.Combine(SaveFolder, "home_house_manager.kgs")));
            }
            finally
            {
                // Detaches the recorder even when an assertion above throws.
                EventBus.Instance.Unsubscribe(Topic.FurnitureUpdateEvents, furnitureEvents);
            }
        }

        [Fact]
        public void SaveAndRestore_LeavingSavesEachRoom_TheNextVisitRestoresIt_AndARoomMissingFromTheSaveOnlyInitializes()
        {
            HouseManager house = BootIntoHouse();
            string livingSave = RoomSave(house, "living_room");
            int holes = house.GetRoom("living_room").GetWallHolesCountInThisRoom();
            Assert.Contains("\"wall_unique_id\":\"living_room_north\"", livingSave);

            // Unloading the level saves every room and destroys the manager; the extra step lets
            // the destroy land, after which Unity's overloaded == reports the reference as null.
            GlobalWorldController.Instance.OnLocalLevelUnload();
            Engine.Step();
            Assert.True(house == null);
            WaitFor(() => File.Exists(Path.Combine(SaveFolder, "home_house_manager.kgs")));

            // Renaming the bathroom to guest_room on the second boot gives a room id that has no
            // entry in the save, so that room falls back to plain initialisation: brick walls, no
            // dirt, no garbage and no vacuum garbage, while the living room's saved text returns
            // unchanged.
            NewProcess();
            house = BootIntoHouse("guest_room");
            Assert.Equal(livingSave, RoomSave(house, "living_room"));
            Assert.Equal(holes, house.GetRoom("living_room").GetWallHolesCountInThisRoom());
            Assert.Equal(SurfaceState.WithHoles, Part<WallController>("LivingRoom/NorthWall").InteractiveSurface.CurrentSurfaceState);
            Assert.Equal(2, Object.FindObjectsOfType<GarbageInteractive>().Length);

            RoomController guest = house.GetRoom("guest_room");
            Assert.Equal(SurfaceState.Brick, Part<WallController>("Bathroom/Wall").InteractiveSurface.CurrentSurfaceState);
            Assert.Equal((0, 0, 0), (guest.GetDirtySpotsCountInThisRoom(), guest.GetGarbageCountInThisRoom(), guest.GetWallHolesCountInThisRoom()));
            Assert.Empty(Object.FindObjectsOfType<VacuumCleanerGarbageInteractive>());
        }

        [Fact]
        public void SaveTriggers_TheListedHouseEventsMarkTheHouseDirty_OthersDoNot_AndCollectedDirtLeavesItsRoom()
        {
            HouseManager house = BootIntoHouse();
            // The flag is cleared before each publish so that each trigger is proven to set it on
            // its own.
            foreach (string trigger in new[] { "DestroyGarbage", "DestroyDirtySpot", "HoleClosed", "SurfaceChanged", "HoleDestroy", "RoomInitialized", "DestroyVacuumCleanerGarbage" })
            {
                house.SetDirty(false);
                Publish(trigger);
                Assert.True(house.IsDirty(), trigger);
            }

            house.SetDirty(false);
            // A house event outside that list must leave the flag clear.
            Publish("ItemPlacedInRoom");
            Assert.False(house.IsDirty());

            RoomController bathroom = house.GetRoom("bathroom");
            // Finishing the first vacuum garbage and the bathroom's only dirty spot takes the
            // bathroom from 2 garbage and 1 dirty spot down to 1 and 0, and marks the house dirty
            // along the way.
            Object.FindObjectsOfType<VacuumCleanerGarbageInteractive>()[0].FinishInteract();
            Object.FindObjectsOfType<DirtySpotInteractive>().Single(spot => spot.GetParentRoomId() == "bathroom").FinishInteract();
            Assert.True(house.IsDirty());
            Assert.Equal((1, 0), (bathroom.GetGarbageCountInThisRoom(), bathroom.GetDirtySpotsCountInThisRoom()));
        }

        [Fact]
        public void Surfaces_PaintTakesTimeByArea_CancelRestoresTheColour_FinishAppliesTheItem_AndPaintOverPaintBlends()
        {
            HouseManager house = BootIntoHouse();
            var houseEvents = new Recorder();
            EventBus.Instance.Subscribe(Topic.HouseEvents, houseEvents);
            try
            {
                InteractiveSurface wall = Part<WallController>("Bathroom/Wall").InteractiveSurface;
                MeshRenderer renderer = wall.GetComponent<MeshRenderer>();
                // With InteractTime at 0.5 and a start factor of 1, 1.5 seconds of interaction
                // reaches a progress of 0.5; the same 1.5 seconds started with a factor of 2 is
                // expected to reach at least 1.
                wall.InteractTime = 0.5f;
                Color tileColour = renderer.material.color;

                wall.StartInteract(1f, InteractionTypes.Paint, Item("paint_bucket_blue"));
                Assert.Equal(0.5f, wall.Interact(1.5f), 3);
                // A cancelled interaction must put back the tile colour and publish no house
                // event.
                wall.CancelInteract();
                Assert.Equal(tileColour, renderer.material.color);
                Assert.Empty(houseEvents.Messages);

                wall.StartInteract(2f, InteractionTypes.Paint, Item("paint_bucket_blue"));
                Assert.True(wall.Interact(1.5f) >= 1f);
                wall.FinishInteract();
                Assert.Equal((SurfaceState.Paint, Item("paint_bucket_blue")), (wall.CurrentSurfaceState, wall.AppliedItem));
                // Finishing swaps the shared material to the one named Paint, tints it with the
                // item's colour and publishes exactly one SurfaceChanged message.
                Assert.Equal(("Paint", Item("paint_bucket_blue").SurfaceProperties.Color), (renderer.sharedMaterial.name, renderer.material.color));
                Assert.Equal("SurfaceChanged", Assert.Single(houseEvents.Messages).MessageName);

                wall.StartInteract(1f, InteractionTypes.Paint, Item("paint_bucket_white"));
                wall.Interact(1.5f);
                // Half-finished white paint over blue is expected to show the colour halfway
                // between the two, since 1.5 seconds at factor 1 once more gives a progress of
                // 0.5.
                Assert.Equal(Color.Lerp(Item("paint_bucket_blue").SurfaceProperties.Color, Color.white, 0.5f), renderer.material.color);

                wall.StartInteract(1f, InteractionTypes.Tiles, Item("tile_black"));
                // Tiling with the same factor has not finished after 3.4 seconds.
                Assert.True(wall.Interact(3.4f) < 1f);
            }
            finally
            {
                EventBus.Instance.Unsubscribe(Topic.HouseEvents, houseEvents);
            }
        }

        [Fact]
        public void Surfaces_MaskAndHintFollowTheState_AndHolesArePuttiedThenRemovedWithTheNextFinish()
        {
            HouseManager house = BootIntoHouse();
            InteractiveSurface north = Part<WallController>("LivingRoom/NorthWall").InteractiveSurface;
            InteractiveSurface floor = Part<FloorController>("LivingRoom/Floor").InteractiveSurface;
            InteractiveSurface ceiling = Part<CeilingController>("LivingRoom/Ceiling").InteractiveSurface;

            // The mask values are bitwise ORs of flags; the floor's mask lacks the 64 bit and
            // gives an empty putty hint, and once the ceiling is set to brick its mask is 64
            // alone.
            Assert.Equal(16 | 64 | 256 | 512, north.InteractiveType);
            Assert.Equal("ui-hint_to_putty", north.GetHint(InteractionTypes.Putty));
            Assert.Equal(16 | 256 | 512, floor.InteractiveType);
            Assert.Equal("", floor.GetHint(InteractionTypes.Putty));
            // Setting the current interaction type changes which hint the floor returns for
            // another interaction type.
            floor.CurrentInteractionType = InteractionTypes.Putty;
            Assert.Equal("ui-hint_to_stick_wallpaper", floor.GetHint(InteractionTypes.StickWallpaper));
            ceiling.SetState(Item("brick_wall"));
            Assert.Equal((64, "ui-hint_to_putty"), (ceiling.InteractiveType, ceiling.GetHint(0)));

            List<BrickHoleInteractive> holes = HolesIn("living_room_north");
            Assert.NotEmpty(holes);
            Assert.False(north.CheckHolesIsPuttied());
            // Each hole is filled with putty in turn; after it finishes, its interactive type
            // becomes the HookId value and its collider is turned off, so it can no longer be hit.
            foreach (BrickHoleInteractive hole in holes)
            {
                hole.StartInteract();
                Assert.True(hole.Interact(2f) >= 1f);
                hole.FinishInteract();
                Assert.Equal((int) ItemBase.Type.HookId, hole.InteractiveType);
                Assert.False(hole.GetComponent<MeshCollider>().enabled);
            }

            Assert.True(north.CheckHolesIsPuttied());
            Assert.True(HolesIn("living_room_north").All(hole => hole.GetSaveModel().InPuttyState));

            // The east wall's hole count is taken first so the room total can be checked after
            // only the north wall's holes are gone.
            int eastHoles = HolesIn("living_room_east").Count;
            north.StartInteract(1f, InteractionTypes.Paint, Item("paint_bucket_white"));
            north.Interact(10f);
            north.FinishInteract();
            // Hole removal shows up after one more step, and it is triggered by the finish that
            // follows the puttying.
            Engine.Step();
            Assert.Equal(SurfaceState.Paint, north.CurrentSurfaceState);
            Assert.Empty(HolesIn("living_room_north"));
            Assert.Equal(eastHoles, house.GetRoom("living_room").GetWallHolesCountInThisRoom());
        }

        [Fact]
        public void TileGrid_CoversTheSurface_BusyWhereSomethingStands_AndItsAreaIsTheValidTiles()
        {
            BootIntoHouse();
            TileSurfaceBaker floorBaker = Part<TileSurfaceBaker>("LivingRoom/Floor");
            TileGrid floor = floorBaker.BakeTiles();

            // A 6 by 6 floor cut into 12 by 12 tiles gives tiles 0.5 wide and 144 × 0.25 = 36
            // square metres; tile (0, 0) is centred at -3 + 0.25 = -2.75 on both axes.
            Assert.Equal((12, 12, 144), (floor.XSize, floor.ZSize, floor.Tiles.Count));
            Assert.All(floor.Tiles, tile => Assert.True(tile.Valid && tile.Center.y == 0 && Mathf.Abs(tile.Center.x) < 3 && Mathf.Abs(tile.Center.z) < 3));
            Assert.Equal(36f, floor.GetSurfaceArea());
            Assert.Equal(new Vector3(-2.75f, 0, -2.75f), floor.GetTile(0, 0).Center);
            // Index 6 on x and 8 on z put a tile centre at (0.25, 1.25), and (5, 9) at (-0.25,
            // 1.75); both lie under the sofa at (0, 0, 1.5).
            Assert.True(floor.GetTile(6, 8).Busy && floor.GetTile(5, 9).Busy);
            Assert.All(floor.Tiles.Where(tile => tile.Center.z < 0 && tile.Center.x < 2.5f), tile => Assert.False(tile.Busy));
            // A 2 by 2 area anchored at (5, 8) would overlap busy tiles, so it is not offered,
            // while the free corner at (0, 0) is.
            Assert.DoesNotContain(floor.FindArea(2, 2), area => area.x == 5 && area.y == 8);
            Assert.Contains(floor.FindArea(2, 2), area => area.x == 0 && area.y == 0);
            // The floor has no prebaked grid, so baking it logs this message.
            Assert.Contains("Not prebaked grid found on Floor", Log);

            TileGrid wall = Part<TileSurfaceBaker>("LivingRoom/NorthWall").BakeTiles();
            // The north wall comes out at 12 by 6 tiles, half the floor's 36 square metres.
            Assert.Equal((12, 6, 18f), (wall.XSize, wall.ZSize, wall.GetSurfaceArea()));

            // The offset bake leaves the sofa's tile free, and a plain bake done afterwards finds
            // it busy again, so the offset bake leaves later plain bakes unaffected.
            Assert.False(floorBaker.BakeTilesWithBottomOffset(1.5f, 0.5f).GetTile(6, 8).Busy);
            Assert.True(floorBaker.BakeTiles().GetTile(6, 8).Busy);

            // A baker the engine loaded unbaked bakes its grid afresh.
            typeof(TileSurfaceBaker).GetField("_serializableNode", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(floorBaker, new TileGrid.TileGridSerializableNode());
            // Deserialising with an empty node must not leave a broken grid: the next bake still
            // gives the full 36 square metres.
            floorBaker.OnAfterDeserialize();
            Assert.Equal(36f, floorBaker.BakeTiles().GetSurfaceArea());
        }

        [Fact]
        public void Rooms_AreFoundById_AndTheirDirtAndGarbageAreCountedAndCleared()
        {
            HouseManager house = BootIntoHouse();
            // Room ids are sorted before comparing, so the order GetAllRooms returns them in does
            // not matter; an unknown id gives null.
            Assert.Equal(new[] { "bathroom", "living_room" }, house.GetAllRooms().Select(room => room.UniqueId).OrderBy(id => id));
            Assert.Null(house.GetRoom("attic"));

            RoomController living = house.GetRoom("living_room");
            living.ClearAllDirtySpotsAndWallHoles();
            living.RemoveAllGarbage();
            // Cleared objects are destroyed and leave the scene only after a step.
            Engine.Step();

            Assert.Equal((0, 0, 0), (living.GetDirtySpotsCountInThisRoom(), living.GetWallHolesCountInThisRoom(), living.GetGarbageCountInThisRoom()));
            // With its holes gone, the north wall leaves its WithHoles state and reports
            // Wallpaper.
            Assert.Equal(SurfaceState.Wallpaper, Part<WallController>("LivingRoom/NorthWall").InteractiveSurface.CurrentSurfaceState);
            Assert.Empty(Object.FindObjectsOfType<BrickHoleInteractive>());
            Assert.Empty(Object.FindObjectsOfType<GarbageInteractive>());
            // The single dirty spot that remains belongs to the bathroom, which was not cleared;
            // the living room's save keeps no prefab_name entry.
            Assert.Single(Object.FindObjectsOfType<DirtySpotInteractive>());
            Assert.DoesNotContain("prefab_name", RoomSave(house, "living_room"));
        }
    }
}
