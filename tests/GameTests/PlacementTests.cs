/*
 * Tests place, turn, move and sell items the way the controls do: Select an item to get its
 * template tool, Aim the camera at a spot, then Press. PlaceItem first checks that the template's
 * tint is not red, since red marks a spot where the item does not fit. The constructor subscribes
 * one Recorder to each item manager's update topic and to house events, so tests can assert which
 * messages went out and in what order. BootIntoClearedHouse empties the Recorder after setup,
 * leaving only what the test itself causes. Further tests save and restore items across a new
 * process and read a manager's per-room counts and totals.
 */
using System.IO;
using System.Linq;
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController;
using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions.WorkWithFiles;
using CoreScripts.DataManagement.GameUtilitiesManagement.ShopManagement;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemBaseManagement;
using GameLogicScripts.GlobalWorldManagement;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ToolControllers;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.HouseObjects;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.BackyardItems;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.CeilingItems;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.FurnitureItems;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.InteriorPlacerItems;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.SurfacePlacingItems;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.WallFurnitureItems;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace GameTests
{
    /// <summary>
    /// Placing, turning, moving and selling items in the test house and its yard, as the controls
    /// do it, and what the item managers keep of them.
    /// </summary>
    public class PlacementTests : GameTestBase
    {
        // Eye and aimed point of a free spot for each kind.
        private static readonly (Vector3 Eye, Vector3 Target) TableSpot = (new Vector3(2f, 1.7f, 0.3f), new Vector3(2f, 0f, 0.6f));
        /// <summary>
        /// Aimed level at a wall 1.1 m ahead, for wall items.
        /// </summary>
        private static readonly (Vector3 Eye, Vector3 Target) ClockSpot = (new Vector3(2f, 1.5f, 2f), new Vector3(2f, 1.5f, 3.1f));
        /// <summary>
        /// Aimed upward at a point 3 m high on the living-room ceiling, for ceiling items.
        /// </summary>
        private static readonly (Vector3 Eye, Vector3 Target) LampSpot = (new Vector3(-2f, 1.7f, 2f), new Vector3(-2f, 3f, 2.3f));
        /// <summary>
        /// Aimed down at the living-room floor, for items that stand on a surface.
        /// </summary>
        private static readonly (Vector3 Eye, Vector3 Target) PotSpot = (new Vector3(-2f, 1.7f, 2f), new Vector3(-2f, 0f, 2.5f));
        /// <summary>
        /// At x = 10, in the bathroom, aimed at the bathtub's interior placer.
        /// </summary>
        private static readonly (Vector3 Eye, Vector3 Target) BathtubSpot = (new Vector3(10f, 1.7f, -0.5f), new Vector3(10f, 0.3f, 0.5f));
        /// <summary>
        /// At x = 20, aimed at the ground, for backyard items.
        /// </summary>
        private static readonly (Vector3 Eye, Vector3 Target) BenchSpot = (new Vector3(20f, 1.7f, -1f), new Vector3(20f, 0f, 0f));

        /// <summary>
        /// Collects the messages of every topic subscribed below, in arrival order, for the whole
        /// test.
        /// </summary>
        private readonly Recorder _events = new Recorder();

        public PlacementTests()
        {
            // Subscribed before any boot, so the boot's own messages are recorded too until
            // BootIntoClearedHouse clears them.
            foreach (Topic topic in new[] { Topic.FurnitureUpdateEvents, Topic.WallFurnitureUpdateEvents, Topic.CeilingItemUpdateEvents,
                         Topic.SurfacePlacingUpdateEvents, Topic.InteriorPlacerUpdateEvents, Topic.BackyardItemUpdateEvents, Topic.HouseEvents })
            {
                EventBus.Instance.Subscribe(topic, _events);
            }
        }

        /// <summary>
        /// The test house with the living room's garbage, dirt and holes taken away, so only the
        /// sofa stands in it.
        /// </summary>
        private HouseManager BootIntoClearedHouse()
        {
            HouseManager house = BootIntoHouse();
            house.GetRoom("living_room").RemoveAllGarbage();
            house.GetRoom("living_room").ClearAllDirtySpotsAndWallHoles();
            // One step lets the clearing take effect before the recorded messages are dropped, so
            // later assertions see only the test's own messages.
            Engine.Step();
            _events.Messages.Clear();
            return house;
        }

        private static void Press()
        {
            // A step follows each half of the press, so the start and the end of the use land in
            // separate updates.
            Player.PlayerControls.StartUse();
            Engine.Step();
            Player.PlayerControls.StopUse();
            Engine.Step();
        }

        /// <summary>
        /// FindObjectOfType returns one active template of the type, so this reads the template in
        /// hand. Red means the item does not fit where it is aimed.
        /// </summary>
        private static Color Tint<TTemplate>() where TTemplate : ToolBaseController =>
            Object.FindObjectOfType<TTemplate>().GetComponent<MeshRenderer>().sharedMaterial.color;

        /// <summary>
        /// Takes the item, aims its template at the spot, sees that it fits there and places it.
        /// </summary>
        private static void PlaceItem<TTemplate>(string item, (Vector3 Eye, Vector3 Target) spot) where TTemplate : ToolBaseController
        {
            Select(item);
            Aim(spot.Eye, spot.Target);
            // Checking before the press makes a blocked spot fail here, rather than later as a
            // missing item.
            Assert.NotEqual(Color.red, Tint<TTemplate>());
            Press();
        }

        private static T Placed<T>(string item) where T : MonoBehaviour =>
            Object.FindObjectsOfType<T>().Single(placed => ((ItemBase) placed.GetType().GetProperty("MainItem").GetValue(placed)).Names[0] == item);

        [Fact]
        public void Place_EachKindWhereItFits_PaysItsPrice_PutsItInTheAimedRoom_AndAnnouncesIt()
        {
            BootIntoClearedHouse();
            int money = HardCurrency.Instance.Amount;

            PlaceItem<FurnitureItemTemplateController>("table", TableSpot);
            PlaceItem<WallFurnitureItemTemplateController>("wall_clock", ClockSpot);
            PlaceItem<CeilingItemTemplateController>("ceiling_lamp", LampSpot);
            PlaceItem<SurfacePlacingItemTemplateController>("flower_pot", PotSpot);
            Select("bathtub");
            // The bathtub is aimed at the bathroom's interior placer and placed without the tint
            // check.
            Aim(BathtubSpot.Eye, BathtubSpot.Target);
            Player.PlayerControls.StartUse();
            Press();
            PlaceItem<BackyardItemTemplateController>("garden_bench", BenchSpot);

            // The six items cost 345 in all, the table's 80 among them.
            Assert.Equal(money - 80 - 25 - 35 - 15 - 120 - 70, HardCurrency.Instance.Amount);
            Assert.Equal("living_room", Placed<FurnitureItemPlacedController>("table").ParentRoomController.UniqueId);
            Assert.Equal("living_room", Placed<WallFurnitureItemPlacedController>("wall_clock").ParentRoomController.UniqueId);
            Assert.Equal("living_room", Placed<CeilingItemPlacedController>("ceiling_lamp").ParentRoomController.UniqueId);
            Assert.Equal("living_room", Placed<SurfacePlacingItemPlacedController>("flower_pot").ParentRoomController.UniqueId);
            Assert.Equal("bathtub", Part<InteriorPlacer>("Bathroom/BathtubPlacer").GetPlacedItem().Names[0]);
            // The bench lands within 0.15 m of the aimed ground point.
            Assert.InRange((BenchSpot.Target - Placed<BackyardItemPlacedController>("garden_bench").transform.position).magnitude, 0f, 0.15f);

            // With house events and the placer-mode messages left out, one message per item
            // remains, in placement order. The four room-bound managers send "Placed", the
            // interior placer sends "placed_object" and the backyard manager sends "ItemPlaced".
            Assert.Equal(new[] { "Placed", "Placed", "Placed", "Placed", "placed_object", "ItemPlaced" },
                _events.Messages.Where(m => m.MessageType != Topic.HouseEvents && !m.MessageName.EndsWith("placer_mode")).Select(m => m.MessageName));
            // "ItemPlacedInRoom" carries the room id in CustomData. Five arrive, one for each item
            // placed in a room; the bench adds none.
            Assert.Equal(new[] { "living_room", "living_room", "living_room", "living_room", "bathroom" },
                _events.Messages.Where(m => m.MessageName == "ItemPlacedInRoom").Select(m => (string) m.CustomData));
        }

        [Fact]
        public void Place_ATemplateFromThePoolChecksTheAimedSurfaceAfreshForTheNextItem()
        {
            BootIntoClearedHouse();
            (Vector3 Eye, Vector3 Target) besidePot = (PotSpot.Eye, PotSpot.Target + new Vector3(0.5f, 0f, 0f));
            PlaceItem<SurfacePlacingItemTemplateController>("flower_pot", PotSpot);
            Aim(besidePot.Eye, besidePot.Target);
            // The surface template is taken again for the paint bucket, and placing it shows that
            // the new spot was judged on its own.
            PlaceItem<SurfacePlacingItemTemplateController>("paint_bucket_white", besidePot);
            Assert.Equal("living_room", Placed<SurfacePlacingItemPlacedController>("paint_bucket_white").ParentRoomController.UniqueId);

            PlaceItem<BackyardItemTemplateController>("garden_path", BenchSpot);
            // Laid at the same point on the path just placed, the bench sits above the ground,
            // with y over 0.03.
            PlaceItem<BackyardItemTemplateController>("garden_bench", BenchSpot);
            Assert.True(Placed<BackyardItemPlacedController>("garden_bench").transform.position.y > 0.03f);
        }

        [Fact]
        public void Place_NotWhereTheTemplateIsRed_NorWithoutTheMoney()
        {
            BootIntoClearedHouse();
            Select("table");
            Aim(ClockSpot.Eye, ClockSpot.Target);
            // The clock spot is a wall, so the table's template turns red there.
            Assert.Equal(Color.red, Tint<FurnitureItemTemplateController>());
            int money = HardCurrency.Instance.Amount;
            Press();
            // A press on a red template takes no money.
            Assert.Equal(money, HardCurrency.Instance.Amount);

            Aim(TableSpot.Eye, TableSpot.Target);
            Assert.NotEqual(Color.red, Tint<FurnitureItemTemplateController>());
            // Paying all but 10 leaves less than the table's 80.
            HardCurrency.Instance.PayPrice(HardCurrency.Instance.Amount - 10);
            Press();

            Assert.Equal(10, HardCurrency.Instance.Amount);
            // The only furniture is still the sofa, and neither refused press sent a message.
            Assert.Single(Object.FindObjectsOfType<FurnitureItemPlacedController>());
            Assert.Empty(_events.Messages);

            Select("ceiling_lamp");
            Aim(LampSpot.Eye, LampSpot.Target);
            Assert.NotEqual(Color.red, Tint<CeilingItemTemplateController>());
            Transform lamp = Object.FindObjectOfType<CeilingItemTemplateController>().transform;
            Vector3 free = lamp.position;
            // The camera is turned to a ceiling point 0.6 m further along z, where the lamp does
            // not fit.
            Player.PlayerCameraFxController.PlayerCamera.transform.forward = new Vector3(-2f, 3f, 2.9f) - LampSpot.Eye;
            // Steps until the template follows the new aim, for at most ten frames, before the
            // tint is read.
            for (int frame = 0; frame < 10 && lamp.position == free; frame++)
            {
                Engine.Step();
            }
            Assert.Equal(Color.red, Tint<CeilingItemTemplateController>());
        }

        [Fact]
        public void Rotate_TurnsTheTemplateToTheNextCardinalOrByTheAngle_AndTheItemIsPlacedSo()
        {
            BootIntoClearedHouse();
            Select("table");
            Aim(TableSpot.Eye, TableSpot.Target);
            Transform template = Object.FindObjectOfType<FurnitureItemTemplateController>().transform;

            // Passing true turns the template to the next cardinal direction, from 0° to 90°. The
            // turn by angle then subtracts 30°, giving 60°.
            Player.PlayerControls.RotateTemplate(true);
            Assert.Equal(90f, template.localEulerAngles.y, 3);
            Player.PlayerControls.RotateTemplateByAngle(-30f);
            Assert.Equal(60f, template.localEulerAngles.y, 3);

            Press();
            // The placed table keeps the template's 60°.
            Assert.Equal(60f, Placed<FurnitureItemPlacedController>("table").transform.eulerAngles.y, 3);

            Select("wall_clock");
            // The eye stands 1.1 m in front of a wall, looking along +x straight at it.
            Aim(new Vector3(2f, 1.5f, 0f), new Vector3(3.1f, 1.5f, 0f));
            Player.PlayerControls.RotateTemplateByAngle(30f);
            // A short run lets the template follow the aim and the 30° turn before it is placed.
            Engine.Run(0.2f);
            Press();
            Transform clock = Placed<WallFurnitureItemPlacedController>("wall_clock").transform;
            // A forward of -x means the clock faces away from the wall into the room. A right.y of
            // 0.5 is sin 30°, the turn made within the wall's plane.
            Assert.Equal(-1f, clock.forward.x, 3);
            Assert.Equal(0.5f, clock.right.y, 3);
        }

        [Fact]
        public void Move_APlacedItemHeldWithEmptyHands_GoesWhereItIsPutDown_ForFree_AndIsSavedThere_OrBackIfAnotherItemIsChosen()
        {
            BootIntoClearedHouse();
            FurnitureItemPlacedController sofa = Placed<FurnitureItemPlacedController>("sofa");
            var manager = Object.FindObjectOfType<FurnitureItemsManager>();
            int money = HardCurrency.Instance.Amount;

            // Aimed at the sofa. Holding empty hands on it starts a move and puts the sofa on
            // layer 2.
            Aim(new Vector3(0f, 1.7f, 0f), new Vector3(0f, 0.3f, 1.5f));
            Hold(1.5f);
            Assert.Equal(2, sofa.gameObject.layer);
            Select("mop");
            // Choosing another item ends the move: the sofa is back on layer 0, with
            // InteractiveType 2.
            Assert.Equal((0, 2), (sofa.gameObject.layer, sofa.InteractiveType));
            Select("empty_hands");
            Hold(1.5f);
            // A second hold with empty hands gives a furniture template for the sofa.
            Assert.NotNull(Object.FindObjectOfType<FurnitureItemTemplateController>());
            Aim(TableSpot.Eye, TableSpot.Target);
            Press();

            // The sofa now stands within 0.1 m of the aimed point, at no cost, back on layer 0.
            // Empty hands have replaced the template.
            Assert.InRange((TableSpot.Target - sofa.transform.position).magnitude, 0f, 0.1f);
            Assert.Equal(money, HardCurrency.Instance.Amount);
            Assert.Equal(0, sofa.gameObject.layer);
            Assert.Null(Object.FindObjectOfType<FurnitureItemTemplateController>());
            Assert.NotNull(Object.FindObjectOfType<EmptyHandsToolController>());
            // The move marks the manager dirty. The first furniture entry of its save data is the
            // sofa, and it holds the new position.
            Assert.True(manager.IsDirty());
            JSONObject saved = new JSONObject(manager.GetSaveData())["furniture_item_save_models"][0];
            Assert.Equal(sofa.transform.position, saved.GetVector3Field("position"));

            PlaceItem<WallFurnitureItemTemplateController>("wall_clock", ClockSpot);
            Select("empty_hands");
            Hold(1.5f);
            // Aimed at a bathroom wall. After the move, the clock's room follows the place where
            // it was put down.
            Aim(new Vector3(10f, 1.5f, -0.5f), new Vector3(10f, 1.5f, 1f));
            Press();
            Assert.Equal("bathroom", Placed<WallFurnitureItemPlacedController>("wall_clock").ParentRoomController.UniqueId);
        }

        [Fact]
        public void Sell_TheTerminalSellsTheItemInView_ForItsShareOfThePrice_AndItIsGone()
        {
            BootIntoClearedHouse();
            PlaceItem<FurnitureItemTemplateController>("table", TableSpot);
            PlaceItem<InteriorPlacerItemTemplateController>("bathtub", BathtubSpot);
            FurnitureItemPlacedController table = Placed<FurnitureItemPlacedController>("table");
            int money = HardCurrency.Instance.Amount;
            Select("sale_terminal");
            // Cleared after the terminal is selected, so only the sale's messages are checked.
            _events.Messages.Clear();
            // Aimed 0.4 m above the floor spot, so the aim meets the table itself.
            Aim(TableSpot.Eye, TableSpot.Target + new Vector3(0f, 0.4f, 0f));
            Press();
            // The table, priced 80, sells for 64; the bathtub below adds 90.
            Assert.Equal(money + 64, HardCurrency.Instance.Amount);
            // Compared with ==, using Unity's overloaded equality, which treats a destroyed object
            // as null.
            Assert.True(table == null);
            // The manager's "Removed" comes before "ItemRemoved".
            Assert.Equal(new[] { "Removed", "ItemRemoved" }, _events.Messages.Select(m => m.MessageName));

            Aim(BathtubSpot.Eye, BathtubSpot.Target);
            Press();
            Assert.Equal(money + 64 + 90, HardCurrency.Instance.Amount);
            // Selling the bathtub frees its placer.
            Assert.True(Part<InteriorPlacer>("Bathroom/BathtubPlacer").IsFree());
        }

        [Fact]
        public void SaveAndRestore_EachManagerWritesItsItems_AndTheNextVisitPutsThemBackInTheirRooms()
        {
            BootIntoClearedHouse();
            PlaceItem<FurnitureItemTemplateController>("table", TableSpot);
            PlaceItem<WallFurnitureItemTemplateController>("wall_clock", ClockSpot);
            PlaceItem<CeilingItemTemplateController>("ceiling_lamp", LampSpot);
            PlaceItem<SurfacePlacingItemTemplateController>("paint_bucket_blue", PotSpot);
            PlaceItem<InteriorPlacerItemTemplateController>("bathtub", BathtubSpot);
            Select("paint_roller");
            // Aimed 0.3 m above the floor spot, at the paint bucket. Holding the roller there
            // takes paint from it and leaves the bucket 2 retries.
            Aim(PotSpot.Eye, PotSpot.Target + new Vector3(0f, 0.3f, 0f));
            Hold(1.5f);
            Vector3 table = Placed<FurnitureItemPlacedController>("table").transform.position;
            Vector3 clock = Placed<WallFurnitureItemPlacedController>("wall_clock").transform.position;
            Vector3 lamp = Placed<CeilingItemPlacedController>("ceiling_lamp").transform.position;
            Assert.Equal(2, Object.FindObjectOfType<PaintBucketInteractive>().CurrentRetries);

            // Unloading the level starts the save. Each manager writes its own file, named "home_"
            // plus the manager, and WaitFor polls until all five exist.
            GlobalWorldController.Instance.OnLocalLevelUnload();
            Engine.Step();
            foreach (string manager in new[] { "furniture", "wall_furniture", "ceiling", "surface_placing", "interior_placer" })
            {
                WaitFor(() => File.Exists(Path.Combine(SaveFolder, "home_" + manager + "_items_manager.kgs")));
            }

            // A new process starts from the save files alone, so the checks below see what was
            // restored.
            NewProcess();
            BootIntoHouse();
            FurnitureItemPlacedController restoredTable = Placed<FurnitureItemPlacedController>("table");
            // A restored item comes back to the same position and the same room.
            Assert.Equal((table, "living_room"), (restoredTable.transform.position, restoredTable.ParentRoomController.UniqueId));
            Assert.Equal(clock, Placed<WallFurnitureItemPlacedController>("wall_clock").transform.position);
            CeilingItemPlacedController restoredLamp = Placed<CeilingItemPlacedController>("ceiling_lamp");
            Assert.Equal((lamp, "living_room"), (restoredLamp.transform.position, restoredLamp.ParentRoomController.UniqueId));
            var bucket = Object.FindObjectOfType<PaintBucketInteractive>();
            Assert.Equal((2, "living_room"), (bucket.CurrentRetries, bucket.ParentRoomController.UniqueId));
            Assert.Equal("bathtub", Part<InteriorPlacer>("Bathroom/BathtubPlacer").GetPlacedItem().Names[0]);
            // The sofa is restored once, not twice.
            Assert.Single(Object.FindObjectsOfType<FurnitureItemPlacedController>(), placed => placed.MainItem.Names[0] == "sofa");
        }

        [Fact]
        public void PerRoom_PlacedItemsAreCounted_AndTheirPricesAndComfortAdded_ACopyAddingLessComfort()
        {
            BootIntoClearedHouse();
            PlaceItem<FurnitureItemTemplateController>("table", TableSpot);
            PlaceItem<FurnitureItemTemplateController>("table", (new Vector3(-2f, 1.7f, 0.3f), new Vector3(-2f, 0f, 0.6f)));
            var manager = Object.FindObjectOfType<FurnitureItemsManager>();
            ItemBase table = ItemBasePool.Instance.GetItem("table");

            // Two tables stand in the living room and none in the bathroom.
            Assert.Equal((2, 0), (manager.GetPlacedItemCountInRoom(table, "living_room"), manager.GetPlacedItemCountInRoom(table, "bathroom")));
            float comfort = 0f;
            int cost = 0;
            // Both totals are passed by ref and filled in from the placed furniture.
            manager.GetItemsComfortCoefficientAndTotalCost(ref comfort, ref cost);
            // The sofa's 150 plus two tables at 80 each makes 310.
            Assert.Equal(150 + 80 + 80, cost);
            // Comfort must fall between 4 and 4.999. The bounds are written as 3 + 2·0.5 and just
            // under 3 + 2, so the total stays below 5 but reaches at least 4.
            Assert.InRange(comfort, 3f + 2f * 0.5f, 3f + 2f - 0.001f);
        }
    }
}
