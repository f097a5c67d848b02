/*
 * Tests drive the player view through its controls adapter and the inventory's Select, with the
 * camera aimed by the base class. They check the world objects, the money and the UI events that
 * result. The constructor hooks the UI events broadcaster so every published event is kept in
 * order in _uiEvents, and Dispose unhooks it before the base teardown. Helpers spawn surface items
 * straight from prefabs into the living room and scan the north wall for a point free of holes.
 * The tests cover respawn, short and long presses, tool pooling, cleaning tools, paint, putty and
 * paid coverings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController;
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.UiEvents;
using CoreScripts.DataManagement.GameUtilitiesManagement.ShopManagement;
using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions.WorkWithFiles;
using CoreScripts.DataManagement.ResourcesManagement.ConcreteResourcesManagers;
using CoreScripts.DataManagement.SaveLoadManagement;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemBaseManagement;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemHolderManagement;
using GameLogicScripts.GlobalWorldManagement;
using GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer;
using GameLogicScripts.GlobalWorldManagement.LevelManagement;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ToolControllers;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.HouseObjects;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.SurfacePlacingItems;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.WorldInteractive;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace GameTests
{
    /// <summary>
    /// The player in the test house: the controls adapter's presses, the inventory's selection,
    /// the camera turned to aim.
    /// </summary>
    public class PlayerTests : GameTestBase, IDisposable
    {
        /// <summary>
        /// Holds every UI event published during the test, in order; LastHint and the respawn
        /// checks read it.
        /// </summary>
        private readonly List<UiEventBase> _uiEvents = new List<UiEventBase>();

        public PlayerTests()
        {
            // Hooked before any boot, so events from booting are kept too.
            UiEventsBroadcaster.Instance.UiEventPublished += OnUiEvent;
        }

        /// <summary>
        /// The class lists IDisposable itself, so the interface call maps to this method rather
        /// than the base's. It unhooks the handler and then runs the base teardown.
        /// </summary>
        public new void Dispose()
        {
            UiEventsBroadcaster.Instance.UiEventPublished -= OnUiEvent;
            base.Dispose();
        }

        private void OnUiEvent(UiEventType type, UiEventBase uiEvent)
        {
            _uiEvents.Add(uiEvent);
        }

        /// <summary>
        /// The global model outlives the level's view, so it can still be read after the unload.
        /// </summary>
        private static GlobalPlayerController PlayerModel => GlobalWorldController.Instance.EntityManager.PlayerController;

        /// <summary>
        /// Aims at a point of the north wall's face where no hole is in the way.
        /// </summary>
        private void AimAtNorthWall()
        {
            Collider wall = Level.transform.Find("LivingRoom/NorthWall").GetComponent<Collider>();
            // Steps along x from -2.5 in 0.25 m steps, casting 2 m forward at a height of 1.5 m.
            // It takes the first ray whose first hit is the wall's own collider and not something
            // in front of it.
            for (float x = -2.5f; ; x += 0.25f)
            {
                var eye = new Vector3(x, 1.5f, 2f);
                if (Physics.Raycast(new Ray(eye, Vector3.forward), out RaycastHit hit, 2f, Physics.DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal) && hit.collider == wall)
                {
                    Aim(eye, eye + Vector3.forward);
                    return;
                }
            }
        }

        /// <summary>
        /// Aims down at an object on the floor from just beside it.
        /// </summary>
        private static float Yaw(Transform transform) => (transform.localEulerAngles.y + 180f) % 360f - 180f;

        /// <summary>
        /// Last throws InvalidOperationException when no hint has been published yet.
        /// </summary>
        private string LastHint => (string) _uiEvents.Last(e => e.MessageName == "ShowInteractionHint").CustomData;

        private static T Place<T>(string prefab, string item, Vector3 position) where T : SurfacePlacingItemPlacedController
        {
            // Instantiated without a parent, moved to the position and initialized by hand, always
            // with the living room as its room.
            var placed = AssetResourcesManager.InstantiateFromReference(prefab, null).GetComponent<T>();
            placed.transform.position = position;
            placed.Initialize(ItemBasePool.Instance.GetItem(item), true, LevelManager.Instance.GameplayManager.HouseManager.GetRoom("living_room"));
            return placed;
        }

        [Fact]
        public void PlayerView_SpawnsAtRespawn_FollowsIntoTheModel_RespawnsOncePerCooldown_AndGoesWithTheLevel()
        {
            BootIntoHouse();
            PlayerViewController player = Player;
            // The view spawns at the respawn point (0, 1, -5).
            Assert.Equal(new Vector3(0f, 1f, -5f), player.CachedTransform.position);

            player.CachedTransform.position = new Vector3(1f, 1f, 1f);
            Engine.Step();
            // One step copies the view's position into the global model's LocalPosition.
            Assert.Equal(new Vector3(1f, 1f, 1f), player.GlobalPlayer.LocalPosition);

            player.PlayerControls.Respawn();
            Assert.Equal(new Vector3(0f, 1f, -5f), player.CachedTransform.position);
            player.CachedTransform.position = new Vector3(1f, 1f, 1f);
            // A second respawn right after the first is refused by the cooldown. The view stays
            // where it was moved, and the "respawn_time_info" log text is shown once.
            player.PlayerControls.Respawn();
            Assert.Equal(new Vector3(1f, 1f, 1f), player.CachedTransform.position);
            Assert.Single(_uiEvents, e => e.MessageType == UiEventType.ShowLogText && (string) e.CustomData == "respawn_time_info");

            GlobalWorldController.Instance.OnLocalLevelUnload();
            Engine.Step();
            Assert.True(player == null);
            // The saved common component keeps the last local position after the view is
            // destroyed.
            Assert.Equal(new Vector3(1f, 1f, 1f), new JSONObject(SaveLoadManager.Instance.CommonComponentSaver
                .GetCommonComponent(PlayerModel)).GetVector3Field("local_position"));
            EventBus.Instance.Publish(Topic.PlayerEvents, new BaseEventBusMessage(Topic.PlayerEvents, "Respawn"));
            EventBus.Instance.Publish(Topic.InventoryEvents, new BaseEventBusMessage(Topic.InventoryEvents, "SelectEmptyHands"));
            // With no view, the respawn and empty-hands messages add no further log text.
            Assert.Single(_uiEvents, e => e.MessageType == UiEventType.ShowLogText);
        }

        [Fact]
        public void ShortPress_UsesTheDoorWindowOrLightInReach_ALongPressDoesNothing()
        {
            BootIntoHouse();
            Transform door = Level.transform.Find("Door");
            Aim(new Vector3(-10f, 1.7f, -1.5f), new Vector3(-10f, 1f, 0f));
            Player.PlayerControls.StartUse();
            Player.PlayerControls.StopUse();
            Engine.Run(0.6f);
            // Yaw maps the local angle into [-180, 180). For example, 270° gives (270 + 180) % 360
            // - 180 = -90°, the open door.
            Assert.Equal(-90f, Yaw(door), 1);

            Player.PlayerControls.StartUse();
            // 350 ms of real time between start and stop make a long press, timed by the clock
            // rather than by engine steps. The door stays as it was.
            Thread.Sleep(350);
            Player.PlayerControls.StopUse();
            Engine.Run(0.6f);
            Assert.Equal(-90f, Yaw(door), 1);

            Player.PlayerControls.StartUse();
            Player.PlayerControls.StopUse();
            Engine.Run(0.6f);
            // A third short press closes the door again.
            Assert.Equal(0f, Yaw(door), 1);

            Aim(new Vector3(-12f, 1.2f, -1.5f), new Vector3(-12f, 1f, 0f));
            Player.PlayerControls.StartUse();
            Player.PlayerControls.StopUse();
            Engine.Run(0.8f);
            // The window's sash rises to 1.5.
            Assert.Equal(1.5f, Level.transform.Find("Window/Sash").localPosition.y, 3);

            var lamp = Level.transform.Find("Lamp").GetComponent<Light>();
            Aim(new Vector3(-14f, 1.7f, -1.5f), new Vector3(-14f, 1f, 0f));
            Player.PlayerControls.StartUse();
            Player.PlayerControls.StopUse();
            // The lamp is on at once, with no engine time run.
            Assert.True(lamp.enabled);
        }

        [Fact]
        public void SelectingAnItem_PutsItsToolInTheHands_FromThePoolOnceUsed_AndEmptyHandsPoolIt()
        {
            BootIntoHouse();
            Transform weaponPlacer = Player.transform.Find("Camera/Hands/WeaponPlacer");
            // Empty hands are the tool in hand after booting.
            Assert.NotNull(weaponPlacer.gameObject.GetComponentInChildren<EmptyHandsToolController>());

            Select("tile_white");
            var tileTool = weaponPlacer.gameObject.GetComponentInChildren<TileToolController>();
            Assert.True(tileTool.gameObject.activeSelf);

            EventBus.Instance.Publish(Topic.InventoryEvents, new BaseEventBusMessage(Topic.InventoryEvents, "SelectEmptyHands"));
            // Choosing empty hands deactivates the tile tool rather than destroying it.
            Assert.False(tileTool.gameObject.activeSelf);

            Select("tile_black");
            Assert.True(tileTool.gameObject.activeSelf);
            Assert.Same(weaponPlacer, tileTool.transform.parent);
            // Another tile item reuses the same pooled tool, still under WeaponPlacer, and only
            // one tile tool exists.
            Assert.Single(Object.FindObjectsOfType<TileToolController>());
        }

        [Fact]
        public void EmptyHands_PickUpGarbage_AndStartMovingAPlacedItem()
        {
            var houseEvents = new Recorder();
            var moveEvents = new Recorder();
            // Subscribed before the boot and unsubscribed in finally, so the recorders do not
            // outlive the test even when an assertion fails.
            EventBus.Instance.Subscribe(Topic.HouseEvents, houseEvents);
            EventBus.Instance.Subscribe(Topic.CustomItemControllerEvents, moveEvents);
            try
            {
                BootIntoHouse();
                GarbageInteractive garbage = Object.FindObjectsOfType<GarbageInteractive>().First();
                AimDownAt(garbage);
                Hold(1f);
                // One second of holding is not enough, since the garbage is still there. A further
                // two seconds remove it and send "DestroyGarbage".
                Assert.True(garbage != null);
                Hold(2f);
                Assert.True(garbage == null);
                Assert.Contains(houseEvents.Messages, m => m.MessageName == "DestroyGarbage");

                // Aimed at the sofa; a hold with empty hands sends "MoveFurniture".
                Aim(new Vector3(0f, 1.7f, 0f), new Vector3(0f, 0.3f, 1.5f));
                Hold(1.5f);
                Assert.Contains(moveEvents.Messages, m => m.MessageName == "MoveFurniture");
            }
            finally
            {
                EventBus.Instance.Unsubscribe(Topic.HouseEvents, houseEvents);
                EventBus.Instance.Unsubscribe(Topic.CustomItemControllerEvents, moveEvents);
            }
        }

        [Fact]
        public void Mop_CleansADirtySpot()
        {
            BootIntoHouse();
            DirtySpotInteractive spot = Object.FindObjectsOfType<DirtySpotInteractive>().First();
            Select("mop");
            AimDownAt(spot);
            Hold(2.5f);
            // A 2.5 s hold with the mop destroys the spot, which Unity's equality then reports as
            // null.
            Assert.True(spot == null);
        }

        [Fact]
        public void Vacuum_CollectsGlassShards()
        {
            BootIntoHouse();
            VacuumCleanerGarbageInteractive shards = Object.FindObjectsOfType<VacuumCleanerGarbageInteractive>().First();
            Select("vacuum_cleaner");
            AimDownAt(shards);
            Hold(2.5f);
            Assert.True(shards == null);
        }

        [Fact]
        public void PaintRoller_FillsFromABucket_PaintsAWallWithACharge_AndRefusesWhatItCannotPaint()
        {
            BootIntoHouse();
            InteractiveSurface bathroomWall = Part<WallController>("Bathroom/Wall").InteractiveSurface;
            // Set at x = 10, in the bathroom, although Place gives it the living room as its room.
            PaintBucketInteractive bucket = Place<PaintBucketInteractive>("PaintBucket", "paint_bucket_blue", new Vector3(10f, 0f, -2f));
            Select("paint_roller");

            Aim(new Vector3(10f, 1.5f, -0.5f), new Vector3(10f, 1.5f, 1f));
            Hold(3f);
            // Without paint the roller refuses, the hint asks for paint, and the wall stays tiled.
            Assert.Equal("ui-hint_need_get_paint_from_bucket", LastHint);
            Assert.Equal(SurfaceState.Tile, bathroomWall.CurrentSurfaceState);

            Aim(new Vector3(10f, 1.7f, -3f), new Vector3(10f, 0.25f, -2f));
            // A one-second hold at the bucket fills the roller and leaves the bucket 2 retries.
            Hold(1f);
            Assert.Equal(2, bucket.CurrentRetries);

            Aim(new Vector3(10f, 1.5f, -0.5f), new Vector3(10f, 1.5f, 1f));
            Hold(3f);
            Assert.Equal(SurfaceState.Paint, bathroomWall.CurrentSurfaceState);
            Assert.Equal("paint_bucket_blue", bathroomWall.AppliedItem.Names[0]);
            // The wall takes the bucket's item, and by the end of the hold the latest hint is the
            // already-painted one.
            Assert.Equal("ui-hint_already_painted", LastHint);

            AimAtNorthWall();
            // Aiming alone, with no hold, brings the hint that the north wall's holes must be
            // dealt with first.
            Assert.Equal(SurfaceState.WithHoles, Part<WallController>("LivingRoom/NorthWall").InteractiveSurface.CurrentSurfaceState);
            Assert.Equal("ui-hint_need_plow_holes", LastHint);
        }

        [Fact]
        public void PuttyKnife_FillsFromABucket_PuttiesEachHole_ThenTheWall()
        {
            BootIntoHouse();
            InteractiveSurface northWall = Part<WallController>("LivingRoom/NorthWall").InteractiveSurface;
            Place<PuttyBucketInteractive>("PuttyBucket", "putty_bucket", new Vector3(0f, 0f, -2.5f));
            Select("putty_knife");
            List<BrickHoleInteractive> holes = Object.FindObjectsOfType<BrickHoleInteractive>()
                .Where(hole => hole.GetSaveModel().SurfaceId == "living_room_north").ToList();
            Assert.NotEmpty(holes);

            foreach (BrickHoleInteractive hole in holes)
            {
                // Each hole needs its own refill. The knife takes putty from the bucket, then the
                // hole is aimed at from 1 m in front along -z.
                Aim(new Vector3(0f, 1.7f, -3.5f), new Vector3(0f, 0.25f, -2.5f));
                Hold(2.5f);
                Aim(hole.transform.position - new Vector3(0f, 0f, 1f), hole.transform.position);
                Hold(2.5f);
                Assert.True(hole.InPuttyState);
            }

            Aim(new Vector3(0f, 1.7f, -3.5f), new Vector3(0f, 0.25f, -2.5f));
            // One more refill, and then the whole wall is puttied.
            Hold(2.5f);
            AimAtNorthWall();
            Hold(1.5f);
            Assert.Equal(SurfaceState.Putty, northWall.CurrentSurfaceState);
            // One step later every filled hole has been destroyed.
            Engine.Step();
            Assert.All(holes, hole => Assert.True(hole == null));
        }

        [Fact]
        public void WallpaperAndTiles_GoOnASurfaceThatTakesThem_ForTheirPrice_AndNotWithoutTheMoney()
        {
            BootIntoHouse();
            InteractiveSurface bathroomWall = Part<WallController>("Bathroom/Wall").InteractiveSurface;
            InteractiveSurface livingFloor = Part<FloorController>("LivingRoom/Floor").InteractiveSurface;
            int money = HardCurrency.Instance.Amount;

            Select("wallpaper_flowers");
            Aim(new Vector3(10f, 1.5f, -0.5f), new Vector3(10f, 1.5f, 1f));
            // The wallpaper goes onto the bathroom's tiled wall.
            Hold(1.5f);
            Assert.Equal("wallpaper_flowers", bathroomWall.AppliedItem.Names[0]);

            Select("tile_black");
            Aim(new Vector3(0f, 1.5f, -3f), new Vector3(0f, 0f, -2f));
            Hold(4f);
            Assert.Equal("tile_black", livingFloor.AppliedItem.Names[0]);
            // The two coverings take 11 in all, 7 and 4.
            Assert.Equal(money - 7 - 4, HardCurrency.Instance.Amount);

            // With 3 left, the white tile is not laid: the floor keeps its black tile and the
            // money stays at 3.
            HardCurrency.Instance.PayPrice(HardCurrency.Instance.Amount - 3);
            Select("tile_white");
            Hold(4f);
            Assert.Equal("tile_black", livingFloor.AppliedItem.Names[0]);
            Assert.Equal(3, HardCurrency.Instance.Amount);
        }
    }
}
