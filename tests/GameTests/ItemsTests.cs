/*
 * Checks the item catalogue, the player's inventory and the UI that shows or hands out items, on
 * top of the base class's boot and engine stepping. Most facts boot into the home level so that
 * the global player and its inventory controller exist, then act through the inbox, the inventory
 * or a UI panel and read the result back through Slot as "name xN" text. Inventory change notices
 * are caught by a model-view recorder that keeps only the message type. The configuration fact
 * copies the resources into the save folder and points Resources.RootPath at that copy, then sets
 * it back to null in a finally block so later tests read the normal resources.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.ModelViewEvent;
using CoreScripts.DataManagement.GameUtilitiesManagement.ShopManagement;
using CoreScripts.DisplayManagement;
using GameLogicScripts.GameDataManagement.ModelsData.StaticData;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.InventoryManagement;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemBaseManagement;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemHolderManagement;
using GameLogicScripts.GlobalWorldManagement;
using GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer;
using GameLogicScripts.GlobalWorldManagement.LevelManagement;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.HouseObjects;
using UnityEngine;
using Xunit;

namespace GameTests
{
    public class ItemsTests : GameTestBase
    {
        /// <summary>
        /// Keeps only the message type, so the tests compare the order and number of inventory
        /// notices and ignore their bodies.
        /// </summary>
        private sealed class ModelViewRecorder : IModelViewSubscriber
        {
            public readonly List<string> Messages = new List<string>();

            public void OnNewMessage(IModelViewEventBroadcaster model, string type, object body = null)
            {
                Messages.Add(type);
            }
        }

        private static ItemBase Item(string name) => ItemBasePool.Instance.GetItem(name);

        private static Inventory PlayerInventory =>
            GlobalWorldController.Instance.EntityManager.PlayerController.InventoryController.PlayerInventory;

        /// <summary>
        /// An empty slot reads as an empty string; otherwise the slot reads as the item's first
        /// name and amount, for example "tile_white x8".
        /// </summary>
        private static string Slot(Inventory inventory, int index)
        {
            ItemHolder holder = inventory.GetInventorySlotAtIndex(index).ItemHolder;
            return holder == null ? "" : holder.Item.Names[0] + " x" + holder.Amount;
        }

        /// <summary>Boots and lets the automatic continue load the home level with the player in it.</summary>
        private GlobalPlayerController BootIntoLevel()
        {
            // Four seconds of engine time let the automatic continue finish loading the home level
            // before the player is read.
            Boot();
            Engine.Run(4f);
            return LevelManager.Instance.GameplayManager.Player.GlobalPlayer;
        }

        [Fact]
        public void Catalogue_ResolvesTheItemsOfEveryKindWithTheirProperties_AndUnknownNamesToItemBaseNull()
        {
            Boot();

            string[] needed =
            {
                "pda", "empty_hands", "mop", "paint_roller", "putty_knife", "vacuum_cleaner", "rake", "grass_trimmer",
                "sale_terminal", "brick_wall", "with_holes_wall", "putty_wall", "putty_hole", "wallpaper_stripes",
                "tile_white", "paint_bucket_blue", "putty_bucket", "flower_pot", "sofa", "wall_clock", "ceiling_lamp",
                "bathtub", "garden_bench", "garden_path"
            };
            // Each name must resolve to an item whose first name is that same name, and the
            // Distinct count proves that no two catalogue items share a first name.
            Assert.All(needed, name => Assert.Equal(name, Item(name).Names[0]));
            Assert.Equal(ModelsData.AllItemsList.Count(), ModelsData.AllItemsList.Select(i => i.Names[0]).Distinct().Count());

            Assert.Equal("PaintRollerTool", Item("paint_roller").PrefabsProperties.InHandPrefab);
            Assert.Equal(3f, Item("paint_roller").HandyToolsProperties.InteractionCoefficient);
            Assert.False(Item("paint_roller").SurfaceProperties.Initialized);
            ItemBase paint = Item("paint_bucket_blue");
            Assert.Equal(SurfaceState.Paint, paint.SurfaceProperties.SurfaceType);
            // The colour is given as byte channels divided by 255, which is how Color stores them
            // on a 0 to 1 scale.
            Assert.Equal(new Color(0x33 / 255f, 0x66 / 255f, 0xCC / 255f, 1f), paint.SurfaceProperties.Color);
            Assert.Equal(new[] { BuildingPart.Wall, BuildingPart.Ceiling }, paint.SurfaceProperties.BuildingParts);
            Assert.Equal("SurfacePlacingItemTemplate", paint.PrefabsProperties.TemplatePrefab);
            Assert.Equal(SurfaceState.WithHoles, Item("with_holes_wall").SurfaceProperties.SurfaceType);
            Assert.Equal(150, Item("sofa").BaseProperties.ShopPrice.Value);
            Assert.Equal(3f, Item("sofa").BaseProperties.ComfortCoefficient);
            Assert.Equal("Sofa", Item("sofa").PrefabsProperties.Prefab);
            Assert.True(Item("bathtub").PlacerProperties.Initialized);
            Assert.Equal("bathtub", Item("bathtub").PlacerProperties.PlacerType);
            Assert.True(Item("garden_path").BackyardProperties.IsGroundSurface);
            Assert.True(Item("garden_bench").BackyardProperties.CanPlaceOnGroundSurfaces);
            Assert.False(Item("sofa").BackyardProperties.Initialized);

            // Unknown names, the empty string and the null item's own name all return the same
            // ItemBaseNull instance, and the holder factory wraps that item rather than failing.
            Assert.Same(ItemBase.ItemBaseNull, Item("no_such_item"));
            Assert.Same(ItemBase.ItemBaseNull, Item(""));
            Assert.Same(ItemBase.ItemBaseNull, Item(ItemBase.ItemBaseNull.Names[0]));
            Assert.Equal("ItemBaseNull", ItemHolderFactory.Instance.GetItem("no_such_item", 2).Item.Names[0]);
        }

        [Fact]
        public void InboxAndInventory_DeliverIntoSlots_StackTheSameItem_RefuseWhenFull_AndTellSubscribers()
        {
            GlobalPlayerController player = BootIntoLevel();
            Assert.Same(GlobalWorldController.Instance.EntityManager.PlayerController, player);
            Inventory inventory = player.InventoryController.PlayerInventory;
            Assert.Equal("", Slot(inventory, 0));
            var recorder = new ModelViewRecorder();
            inventory.Subscribe(recorder);

            // Two deliveries carrying three entries in total produce three OnInventoryChange
            // notices; the second tile_white delivery stacks onto slot 1, giving 5 + 3 = 8.
            player.InboxController.AddToInventory(new Dictionary<ItemBase, int> { { Item("paint_roller"), 1 }, { Item("tile_white"), 5 } });
            player.InboxController.AddToInventory(new Dictionary<ItemBase, int> { { Item("tile_white"), 3 } });

            Assert.Equal("paint_roller x1", Slot(inventory, 0));
            Assert.Equal("tile_white x8", Slot(inventory, 1));
            Assert.Equal(new[] { "OnInventoryChange", "OnInventoryChange", "OnInventoryChange" }, recorder.Messages);

            // An unknown item is refused; after the six others are added, eight slots are in use
            // and a new item is refused, but a mop still stacks onto slot 2.
            Assert.False(inventory.AddItem(ItemHolderFactory.Instance.GetItem("no_such_item", 1)));
            string[] others = { "mop", "rake", "sofa", "table", "bathtub", "wall_clock" };
            Assert.All(others, name => Assert.True(inventory.AddItem(ItemHolderFactory.Instance.GetItem(name, 1))));
            Assert.False(inventory.AddItem(ItemHolderFactory.Instance.GetItem("garden_bench", 1)));
            Assert.True(inventory.AddItem(ItemHolderFactory.Instance.GetItem("mop", 1)));
            Assert.Equal("mop x2", Slot(inventory, 2));
            // Ten notices are 3 from the inbox, 6 from the accepted new items and 1 from the mop
            // stack; the refused adds send no notice.
            Assert.Equal(10, recorder.Messages.Count);
        }

        [Fact]
        public void InventorySlotsPanel_ShowsOneBoundSlotViewPerSlot_AndIsThePlayersSecondInventoryWhileShown()
        {
            GlobalPlayerController player = BootIntoLevel();
            // A three-slot chest gives the panel three slot views, and showing the panel makes the
            // chest the player's second inventory.
            var chest = new Inventory(3);

            var panel = DisplayManager.Instance.ShowPanelView("InventorySlotsPanel",
                new Dictionary<string, object> { { "inventory", chest } });

            Transform grid = panel.transform.Find("Grid");
            Assert.Equal(3, grid.childCount);
            Assert.Same(chest, player.InventoryController.SlaveInventory);
            // Adding to the chest after the panel is shown must update the bound slot view, and an
            // empty slot shows an empty amount label.
            chest.AddItem(ItemHolderFactory.Instance.GetItem("sofa", 2));
            Transform slot = grid.Find("Slot_0");
            Assert.Equal("icon_sofa", slot.Find("Icon").GetComponent<UISprite>().spriteName);
            Assert.Equal("2", slot.Find("Amount").GetComponent<UILabel>().text);
            Assert.Equal("", grid.Find("Slot_1").Find("Amount").GetComponent<UILabel>().text);

            panel.Hide();

            // Hiding the panel unlinks the second inventory again.
            Assert.Null(player.InventoryController.SlaveInventory);
        }

        [Fact]
        public void DevShop_ListsEveryCatalogueItem_ATapGivesOneForFree_AndCloseClosesIt()
        {
            GlobalPlayerController player = BootIntoLevel();

            var shop = DisplayManager.Instance.ShowDialogView("UiDevShopView");

            Transform grid = shop.transform.Find("ScrollView/Grid");
            // One slot per catalogue item; the sofa slot is found by its localisation key label.
            Assert.Equal(ModelsData.AllItemsList.Count(), grid.childCount);
            Transform sofaSlot = Enumerable.Range(0, grid.childCount).Select(grid.GetChild)
                .Single(s => s.Find("Name").GetComponent<UILabel>().text == "item-sofa");
            Assert.Equal("icon_sofa", sofaSlot.Find("Icon").GetComponent<UISprite>().spriteName);
            // Two taps put two sofas into the first inventory slot, and the hard-currency check
            // expects exactly 1000 to be payable afterwards.
            UIEventListener.Get(sofaSlot.gameObject).onClick(sofaSlot.gameObject);
            UIEventListener.Get(sofaSlot.gameObject).onClick(sofaSlot.gameObject);

            Assert.Equal("sofa x2", Slot(player.InventoryController.PlayerInventory, 0));
            Assert.False(HardCurrency.Instance.PayPrice(1001));
            Assert.True(HardCurrency.Instance.PayPrice(1000));

            GameObject close = shop.transform.Find("CloseButton").gameObject;
            UIEventListener.Get(close).onClick(close);
            // The close click destroys the dialog, which takes effect on the next step.
            Engine.Step(0f);
            Assert.True(shop == null);
        }

        [Fact]
        public void TestConfiguration_WhenEnabledGivesItsItemsOnEnteringTheLevel_WhenAbsentGivesNothing()
        {
            // The resources are copied into the save folder, which the base constructor wipes for
            // each test, so editing the configuration never touches the shared originals.
            string resources = Path.Combine(SaveFolder, "Resources");
            CopyFolder(Resources.RootPath, resources);
            string config = Path.Combine(resources, "References", "TestConfiguration.json");
            File.WriteAllText(config, "{ \"enable_test_configuration\": true, \"benchmark_mode\": false, \"items_to_add\": { \"rake\": 1, \"tile_black\": 12 } }");
            Resources.RootPath = resources;
            try
            {
                BootIntoLevel();
                Assert.Equal("rake x1", Slot(PlayerInventory, 0));
                Assert.Equal("tile_black x12", Slot(PlayerInventory, 1));

                // With the configuration file removed, a restarted process still reaches the level
                // but places nothing in slot 0.
                File.Delete(config);
                Restart();
                Engine.Run(4f);
                Assert.True(LevelManager.Instance.IsOnLocation());
                Assert.Equal("", Slot(PlayerInventory, 0));
            }
            finally
            {
                Resources.RootPath = null;
            }
        }

        /// <summary>
        /// Copies every file under the source, keeping relative paths and creating folders as
        /// needed; File.Copy without overwrite throws if a target file already exists.
        /// </summary>
        private static void CopyFolder(string from, string to)
        {
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(to, Path.GetRelativePath(from, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
        }
    }
}
