using System;
using System.Collections.Generic;
using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions.WorkWithFiles;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemBaseManagement;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.HouseObjects;
using UnityEngine;

namespace GameLogicScripts.GameDataManagement.TemplateSystem
{
    /// <summary>
    /// The state a room is found in on the first visit: the finish of its walls, floors and
    /// ceilings, its furniture (placed relative to the room), and how much dirt it holds:
    /// RoomDirt dirty spots, RoomGarbage pieces of the GarbageType prefab, and holes in the walls
    /// when CanCreateWallHoles.
    /// </summary>
    public class RoomTemplate
    {
        public class SurfaceTemplate
        {
            public ItemBase SurfaceItem;
        }

        public class FurnitureTemplate
        {
            public ItemBase Item;
            public Vector3 Position;
            public Vector3 Rotation;
        }

        public string RoomId;
        public Dictionary<BuildingPart, SurfaceTemplate> SurfaceTemplates = new Dictionary<BuildingPart, SurfaceTemplate>();
        public List<FurnitureTemplate> Furniture = new List<FurnitureTemplate>();
        public string GarbageType;
        public int RoomDirt;
        public int RoomGarbage;
        public bool CanCreateWallHoles;

        public RoomTemplate(JSONObject json)
        {
            RoomId = json.GetStringField("room_id");
            if (json.HasField("surfaces"))
            {
                foreach (var surface in MyJsonHelper.ConvertToDictStringObject(json["surfaces"]))
                {
                    SurfaceTemplates.Add((BuildingPart) Enum.Parse(typeof(BuildingPart), surface.Key), new SurfaceTemplate { SurfaceItem = ItemBasePool.Instance.GetItem(surface.Value.str) });
                }
            }

            if (json.HasField("furniture"))
            {
                foreach (JSONObject furniture in json["furniture"].list)
                {
                    Furniture.Add(new FurnitureTemplate
                    {
                        Item = ItemBasePool.Instance.GetItem(furniture.GetStringField("item")),
                        Position = furniture.GetVector3Field("position"),
                        Rotation = furniture.GetVector3Field("rotation")
                    });
                }
            }

            GarbageType = json.GetStringField("garbage_type");
            RoomDirt = json.GetIntField("room_dirt");
            RoomGarbage = json.GetIntField("room_garbage");
            CanCreateWallHoles = json.GetBoolField("can_create_wall_holes");
        }
    }
}
