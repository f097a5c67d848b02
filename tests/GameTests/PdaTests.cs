/*
 * Tests of the PDA panel, driven as a player would: Select("pda") puts it in hand, NGUI buttons
 * are tapped through their UIEventListener, and event-bus messages put it away again. Helpers find
 * a tab as a named direct child of the panel, read the tab's "Pages" children as list views in
 * sibling order, and keep only a page's active items to see what it shows. Most tests boot into
 * the test house and then check the shop, realty and work tabs, a purchase that is paid on
 * placement, and the trip to a work level. The blur test builds its own object and needs no level.
 */
using System.IO;
using System.Linq;
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController;
using CoreScripts.DataManagement.GameUtilitiesManagement.ShopManagement;
using CoreScripts.DataManagement.GameUtilitiesManagement.ShopManagement.ShopUi;
using GameLogicScripts.GameDataManagement.CommonGameUi.PlayerPdaUi;
using GameLogicScripts.GameDataManagement.CommonGameUi.UiHelpScripts;
using GameLogicScripts.GameVisualManagement.Effects;
using GameLogicScripts.GlobalWorldManagement;
using GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer.GlobalPlayerControllerComponents.PlayerLocationManagement;
using GameLogicScripts.GlobalWorldManagement.LevelManagement;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.HouseObjects;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.FurnitureItems;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.PlayerPda;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace GameTests
{
    /// <summary>
    /// The PDA in hand and its tabs: the shop's pages, the player's houses and his work.
    /// </summary>
    public class PdaTests : GameTestBase
    {
        /// <summary>
        /// Eye 1.7 m up, aimed down at the floor point (2, 0, 0.6). PlaceTable uses it as a free
        /// spot for the table.
        /// </summary>
        private static readonly (Vector3 Eye, Vector3 Target) TableSpot = (new Vector3(2f, 1.7f, 0.3f), new Vector3(2f, 0f, 0.6f));

        /// <summary>
        /// Re-read on every access, so after the switch to the work level it reaches the player
        /// controller held at that time, not a stale one.
        /// </summary>
        private static PlayerCurrentLocationManager Location => GlobalWorldController.Instance.EntityManager.PlayerController.CurrentLocationManager;

        /// <summary>
        /// Calls the onClick delegate directly with the button as sender, so no input or raycast is
        /// involved. A button with no handler assigned throws a NullReferenceException here.
        /// </summary>
        private static void Tap(GameObject button) => UIEventListener.Get(button).onClick(button);

        /// <summary>
        /// Transform.Find looks among direct children by name and returns null when none matches,
        /// so a wrong tab name fails at the caller's next member access.
        /// </summary>
        private static Transform Tab(UiPlayerPdaPanel panel, string name) => panel.transform.Find(name);

        private static UiListItemScreenView[] Pages(UiPlayerPdaPanel panel, string tab)
        {
            Transform pages = Tab(panel, tab).Find("Pages");
            // One view per child of the tab's "Pages" object, in sibling order, so index 0 is the
            // first page. A child lacking the view yields a null entry.
            return Enumerable.Range(0, pages.childCount).Select(page => pages.GetChild(page).GetComponent<UiListItemScreenView>()).ToArray();
        }

        /// <summary>
        /// A page keeps a fixed set of item objects and deactivates the unused ones. Filtering on
        /// activeSelf gives just what the page shows, in list order.
        /// </summary>
        private static T[] Shown<T>(UiListItemScreenView page) where T : Component =>
            page.GetAllItems().Where(item => item.activeSelf).Select(item => item.GetComponent<T>()).ToArray();

        /// <summary>
        /// Reads the UILabel of a named child. The labels hold localization keys or formatted
        /// amounts, such as "item-table" and "80$".
        /// </summary>
        private static string Text(Component view, string label) => view.transform.Find(label).GetComponent<UILabel>().text;

        private static UiPlayerPdaPanel TakePda()
        {
            Select("pda");
            // FindObjectOfType skips inactive objects, so this returns null unless taking the PDA
            // has activated its panel.
            return Object.FindObjectOfType<UiPlayerPdaPanel>();
        }

        /// <summary>
        /// Aims at a free spot of the living room and places the table in hand there.
        /// </summary>
        private static void PlaceTable()
        {
            RoomController livingRoom = LevelManager.Instance.GameplayManager.HouseManager.GetRoom("living_room");
            // Garbage, dirty spots and wall holes are removed first so nothing blocks the table
            // template at TableSpot.
            livingRoom.RemoveAllGarbage();
            livingRoom.ClearAllDirtySpotsAndWallHoles();
            Aim(TableSpot.Eye, TableSpot.Target);
            // Each half of the press is followed by one engine step, so the controls see the start
            // and the end of the use in separate updates.
            Player.PlayerControls.StartUse();
            Engine.Step();
            Player.PlayerControls.StopUse();
            Engine.Step();
        }

        [Fact]
        public void Pda_TakingItOpensItsPanelOnTheShop_PuttingItAwayHidesIt_AndTheSettingsTabCanBeChosen()
        {
            BootIntoHouse();
            UiPlayerPdaPanel panel = TakePda();
            Assert.True(panel.gameObject.activeSelf);
            // GetComponentsInChildren without includeInactive skips inactive objects. Keeping only
            // the panel's direct children therefore leaves the active tabs, which is just "shop"
            // right after the PDA is taken.
            Assert.Equal(new[] { "shop" }, panel.GetComponentsInChildren<Transform>().Where(tab => tab.parent == panel.transform).Select(tab => tab.name));

            Object.FindObjectOfType<PlayerPdaController>().SwitchToSettingsTab();
            // The four tabs are checked in a fixed order; choosing settings leaves it as the only
            // active one.
            Assert.Equal(new[] { false, false, false, true }, new[] { "shop", "realty", "work", "settings" }.Select(tab => Tab(panel, tab).gameObject.activeSelf));

            // Selecting empty hands puts the PDA away. The panel is only deactivated, which is why
            // the next TakePda returns the very same instance.
            EventBus.Instance.Publish(Topic.InventoryEvents, new BaseEventBusMessage(Topic.InventoryEvents, "SelectEmptyHands"));
            Assert.False(panel.gameObject.activeSelf);
            Assert.Same(panel, TakePda());
            Assert.True(panel.gameObject.activeSelf);
        }

        [Fact]
        public void ShopPages_ShowTheItemsFourToAPage_AndBuyingOneLeavesThePdaWithItInHand_PaidWhenPlaced()
        {
            BootIntoHouse();
            UiListItemScreenView[] pages = Pages(TakePda(), "shop");
            // 23 items: five full pages and three on the last.
            Assert.Equal(6, pages.Length);
            // Slots are identified by the first name of their item; page 0 holds the first four.
            Assert.Equal(new[] { "mop", "paint_roller", "putty_knife", "vacuum_cleaner" }, Shown<ShopSlotView>(pages[0]).Select(slot => slot.SlotItem.Names[0]));
            Assert.Equal(new[] { "kitchen_stove", "garden_bench", "garden_path" }, Shown<ShopSlotView>(pages[5]).Select(slot => slot.SlotItem.Names[0]));
            // With four items to a page, the last slot of page 3 is the 16th item, the table.
            ShopSlotView table = Shown<ShopSlotView>(pages[3]).Last();
            Assert.Equal(("item-table", "80$"), (Text(table, "Name"), Text(table, "Price")));

            int money = HardCurrency.Instance.Amount;
            Tap(table.transform.Find("BuyButton").gameObject);
            // The panel is looked up with includeInactive because buying hides it, while a
            // furniture template takes its place in hand.
            Assert.False(Object.FindObjectOfType<UiPlayerPdaPanel>(true).gameObject.activeSelf);
            Assert.NotNull(Object.FindObjectOfType<FurnitureItemTemplateController>());
            // Buying alone costs nothing; the 80 are taken only once PlaceTable puts the table
            // down.
            Assert.Equal(money, HardCurrency.Instance.Amount);
            PlaceTable();
            Assert.Single(Object.FindObjectsOfType<FurnitureItemPlacedController>(), placed => placed.MainItem.Names[0] == "table");
            Assert.Equal(money - 80, HardCurrency.Instance.Amount);
        }

        [Fact]
        public void RealtyTab_ShowsOneViewPerHouse_OnPagesOfFour()
        {
            BootIntoHouse();
            UiListItemScreenView page = Assert.Single(Pages(TakePda(), "realty"));
            // The page holds four item objects even with a single house, and Shown then finds
            // exactly one of them active.
            Assert.Equal(4, page.GetAllItems().Count);
            UiRealtyItemView house = Assert.Single(Shown<UiRealtyItemView>(page));
            Assert.Equal("location-home", Text(house, "Name"));
        }

        [Fact]
        public void WorkTab_ListsTheWorkPlaces_TheirDialogGoesToWorkWhenTheWalletAllows_AndAtWorkItShowsTheWorkAndQuestItemsAreFree()
        {
            BootIntoHouse();
            UiPlayerPdaPanel panel = TakePda();
            UiWorkLocationItemView[] places = Shown<UiWorkLocationItemView>(Assert.Single(Pages(panel, "work")));
            // Names and descriptions are localization keys; rewards are amounts with a dollar
            // sign.
            Assert.Equal(new[] { ("work-old_flat", "work-old_flat_description", "+150$"), ("work-villa", "work-villa_description", "+900$") },
                places.Select(place => (Text(place, "Name"), Text(place, "Description"), Text(place, "Reward"))));
            // CurrentWork is hidden while the player is not at work. At work it is shown and the
            // list pages are hidden instead.
            Assert.False(Tab(panel, "work").Find("CurrentWork").gameObject.activeSelf);

            // The villa asks for 5000 of the 1000 in the wallet.
            Tap(places[1].gameObject);
            var dialog = Object.FindObjectOfType<UiWorkInteractionDialogView>();
            // With too little money the dialog hides its go-to-work button but still shows the
            // requirement.
            Assert.False(dialog.transform.Find("GoToWorkButton").gameObject.activeSelf);
            Assert.Equal("5000$", Text(dialog, "MoneyRequirement"));
            Tap(dialog.transform.Find("CloseButton").gameObject);
            // A step follows the close tap because a destroyed object is only gone once the frame
            // ends.
            Engine.Step();
            Assert.Null(Object.FindObjectOfType<UiWorkInteractionDialogView>());
            Assert.False(Location.PlayerWorkController.IsOnWorkNow());

            Tap(places[0].gameObject);
            dialog = Object.FindObjectOfType<UiWorkInteractionDialogView>();
            Tap(dialog.transform.Find("GoToWorkButton").gameObject);
            // Four seconds of engine time let the house be saved and the work level load.
            Engine.Run(4f);
            // Leaving home writes the house manager's save file into the test save folder.
            Assert.True(File.Exists(Path.Combine(SaveFolder, "home_house_manager.kgs")));
            Assert.Equal(("old_flat", "OldFlatLevel"), (GlobalWorldController.Instance.GetCurrentPlayerLocation().Name, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name));
            Assert.Same(PlayerQuestManager.QuestTemplates["old_flat_repair"], Location.PlayerQuestManager.CurrentQuest.QuestTemplate);
            Assert.Same(places[0].WorkLocationController, Location.PlayerWorkController.GetCurrentWorkLocation());
            Assert.Equal(SurfaceState.Brick, Part<WallController>("LivingRoom/NorthWall").InteractiveSurface.CurrentSurfaceState);

            panel = TakePda();
            // Taking the PDA again at work finds one panel in all, inactive ones included, so no
            // second panel was created.
            Assert.Single(Object.FindObjectsOfType<UiPlayerPdaPanel>(true));
            panel.SwitchTab("work");
            Assert.False(Tab(panel, "work").Find("Pages").gameObject.activeSelf);
            Assert.Equal(("work-old_flat", "+150$"), (Text(Tab(panel, "work").Find("CurrentWork"), "Name"), Text(Tab(panel, "work").Find("CurrentWork"), "Reward")));

            int money = HardCurrency.Instance.Amount;
            // At work the table is selected straight from the inventory without buying, and
            // placing it leaves the money as it was.
            Select("table");
            PlaceTable();
            Assert.Single(Object.FindObjectsOfType<FurnitureItemPlacedController>(), placed => placed.MainItem.Names[0] == "table");
            Assert.Equal(money, HardCurrency.Instance.Amount);
        }

        [Fact]
        public void Blur_EnableRaisesTheBlurOverTheTimeWithTheRendererOn_DisableLowersItAndTurnsTheRendererOff()
        {
            var blur = new GameObject("Blur");
            var renderer = blur.AddComponent<MeshRenderer>();
            renderer.sharedMaterial = new Material();
            // The renderer starts off so the test can see EnableEffect switch it on.
            renderer.enabled = false;
            var effect = blur.AddComponent<BlurEffectController>();
            // Initialize runs before any EnableEffect call.
            effect.Initialize();

            effect.EnableEffect(0.6f, 1f);
            // Half a second into the one-second rise, the blur size must lie between 2 and 4.
            // After 1.1 s in all it must have reached 6.
            Engine.Run(0.5f);
            Assert.True(renderer.enabled);
            Assert.InRange(renderer.material.GetFloat("_blurSizeXY"), 2f, 4f);
            Engine.Run(0.6f);
            Assert.Equal(6f, renderer.material.GetFloat("_blurSizeXY"), 3);

            // The blur is lowered over 0.5 s. At 0.25 s the size is mid-way and the renderer is
            // still on; by 0.6 s the size is 0 and the renderer is off.
            effect.DisableEffect(0.5f);
            Engine.Run(0.25f);
            Assert.True(renderer.enabled);
            Assert.InRange(renderer.material.GetFloat("_blurSizeXY"), 2f, 4f);
            Engine.Run(0.35f);
            Assert.Equal(0f, renderer.material.GetFloat("_blurSizeXY"));
            Assert.False(renderer.enabled);
        }
    }
}
