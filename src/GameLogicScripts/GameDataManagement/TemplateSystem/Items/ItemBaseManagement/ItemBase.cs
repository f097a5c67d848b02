/*
 * Builds catalogue entries from JSON. The public constructor reads the names array, then each
 * optional group into a property object that the private constructor has already made with
 * defaults. The groups are "base", "prefabs", "surface", "handy_tools", "backyard" and "placer".
 * Every group object exists even when its JSON is absent, so readers never meet a null group; for
 * surface, backyard and placer they check Initialized instead. In the surface group, an unknown
 * SurfaceState or BuildingPart name makes Enum.Parse throw ArgumentException, and no entry is
 * built.
 */
using System.Collections.Generic;
using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions.WorkWithFiles;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.HouseObjects;
using UnityEngine;

namespace GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemBaseManagement
{
    /// <summary>
    /// One entry of the item catalogue: its names (the first is its id) and its property groups.
    /// A group missing from the entry is empty and not Initialized.
    /// </summary>
    public class ItemBase
    {
        /// <summary>
        /// The interaction bits an item acts with; the tools' and surfaces' bit sets use the same
        /// values (1 pick up, 2 classic, 4 hand, 8 broom or mop, 16 paint, 32 paint bucket,
        /// 64 putty, 128 putty bucket, 256 wallpaper, 512 tiles, 1024 hook, 8192 vacuum cleaner).
        /// </summary>
        public enum Type
        {
            Broom = 8,
            Putty = 64,
            HookId = 1024
        }

        /// <summary>
        /// A class rather than a bare int, so anyone holding the ShopPrice object sees later
        /// changes to Value.
        /// </summary>
        public class ShopPriceProperty
        {
            public int Value;
        }

        public class ItemBaseProperties
        {
            /// <summary>
            /// Without a base group these defaults stay: price 0, comfort 0, an empty icon and an
            /// empty name.
            /// </summary>
            public ShopPriceProperty ShopPrice = new ShopPriceProperty();
            public float ComfortCoefficient;
            public string Icon = string.Empty;
            public string LocalizedName = string.Empty;
        }

        public class ItemPrefabsProperties
        {
            public string Prefab = string.Empty;
            public string InHandPrefab = string.Empty;
            public string TemplatePrefab = string.Empty;
        }

        public class ItemSurfaceProperties
        {
            /// <summary>
            /// Set only by the JSON constructor when a surface group exists. Without one the other
            /// fields keep white, the default SurfaceState, an empty material and no parts.
            /// </summary>
            public bool Initialized;
            public Color Color = Color.white;
            public SurfaceState SurfaceType;
            public string Material = string.Empty;
            public List<BuildingPart> BuildingParts = new List<BuildingPart>();
        }

        public class ItemHandyToolsProperties
        {
            /// <summary>
            /// Stays 1 for entries with no handy_tools group.
            /// </summary>
            public float InteractionCoefficient = 1f;
        }

        public class ItemBackyardProperties
        {
            public bool Initialized;
            public bool IsGroundSurface;
            public bool CanPlaceOnGroundSurfaces;
        }

        public class ItemPlacerProperties
        {
            public bool Initialized;
            public string PlacerType = string.Empty;
        }

        /// <summary>
        /// Stands for "no item": unknown names resolve to it, and it is saved under its name.
        /// </summary>
        public static readonly ItemBase ItemBaseNull = new ItemBase(new List<string> { "ItemBaseNull" });

        public IList<string> Names { get; private set; }
        public ItemBaseProperties BaseProperties { get; private set; }
        public ItemPrefabsProperties PrefabsProperties { get; private set; }
        public ItemSurfaceProperties SurfaceProperties { get; private set; }
        public ItemHandyToolsProperties HandyToolsProperties { get; private set; }
        public ItemBackyardProperties BackyardProperties { get; private set; }
        public ItemPlacerProperties PlacerProperties { get; private set; }

        /// <summary>
        /// Creates every group with its defaults. The JSON constructor then overwrites only what
        /// the entry holds, and ItemBaseNull, which has only a name, still has non-null groups.
        /// </summary>
        private ItemBase(IList<string> names)
        {
            Names = names;
            BaseProperties = new ItemBaseProperties();
            PrefabsProperties = new ItemPrefabsProperties();
            SurfaceProperties = new ItemSurfaceProperties();
            HandyToolsProperties = new ItemHandyToolsProperties();
            BackyardProperties = new ItemBackyardProperties();
            PlacerProperties = new ItemPlacerProperties();
        }

        /// <summary>
        /// ConvertAll keeps the JSON order, so the first name in the array becomes Names[0]. The
        /// names array is read without a null check, so every entry must carry it.
        /// </summary>
        public ItemBase(JSONObject json) : this(json["names"].list.ConvertAll(name => name.str))
        {
            var baseJson = json["base"];
            if (baseJson != null)
            {
                BaseProperties.ShopPrice.Value = baseJson.GetIntField("shop_price");
                // A missing comfort_coefficient gives 0 through the null-conditional operator and
                // the ?? operator.
                BaseProperties.ComfortCoefficient = (float) (baseJson["comfort_coefficient"]?.n ?? 0);
                BaseProperties.Icon = baseJson.GetStringField("icon");
                BaseProperties.LocalizedName = baseJson.GetStringField("localized_name");
            }

            var prefabsJson = json["prefabs"];
            if (prefabsJson != null)
            {
                PrefabsProperties.Prefab = prefabsJson.GetStringField("prefab");
                PrefabsProperties.InHandPrefab = prefabsJson.GetStringField("in_hand_prefab");
                PrefabsProperties.TemplatePrefab = prefabsJson.GetStringField("template_prefab");
            }

            var surfaceJson = json["surface"];
            if (surfaceJson != null)
            {
                SurfaceProperties.Initialized = true;
                SurfaceProperties.SurfaceType = System.Enum.Parse<SurfaceState>(surfaceJson.GetStringField("type"));
                SurfaceProperties.Color = MyJsonHelper.GetColorHexField(surfaceJson, "color");
                SurfaceProperties.Material = surfaceJson.GetStringField("material");
                // building_parts is read without a null check, so a surface group must carry it.
                // Parts are added in their JSON order, and duplicates are kept.
                foreach (var part in surfaceJson["building_parts"].list)
                {
                    SurfaceProperties.BuildingParts.Add(System.Enum.Parse<BuildingPart>(part.str));
                }
            }

            var handyToolsJson = json["handy_tools"];
            if (handyToolsJson != null)
            {
                // Read without a null check, so a handy_tools group must carry
                // interaction_coefficient.
                HandyToolsProperties.InteractionCoefficient = (float) handyToolsJson["interaction_coefficient"].n;
            }

            var backyardJson = json["backyard"];
            if (backyardJson != null)
            {
                BackyardProperties.Initialized = true;
                BackyardProperties.IsGroundSurface = backyardJson.GetBoolField("is_ground_surface");
                BackyardProperties.CanPlaceOnGroundSurfaces = backyardJson.GetBoolField("can_place_on_ground_surfaces");
            }

            var placerJson = json["placer"];
            if (placerJson != null)
            {
                PlacerProperties.Initialized = true;
                PlacerProperties.PlacerType = placerJson.GetStringField("placer_type");
            }
        }
    }
}
