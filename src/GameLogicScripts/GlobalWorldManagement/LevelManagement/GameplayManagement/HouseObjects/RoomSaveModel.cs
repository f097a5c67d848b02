/*
 * Converts one room's saved state to and from JSON. The constructor fills each list from its key
 * through ReadList, and GetSerializedJson writes each list back under the same key through
 * WriteList. Every element model reads and writes its own JSON. Both methods use the same keys, so
 * a room written by GetSerializedJson reads back into the same lists.
 */
using System;
using System.Collections.Generic;
using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions.WorkWithFiles;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.WorldInteractive;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.HouseObjects
{
    /// <summary>
    /// A room's save: its walls, floors and ceilings, and the garbage, glass shards, dirty spots
    /// and wall holes in it.
    /// </summary>
    public class RoomSaveModel
    {
        public string RoomUniqueId;
        public List<WallSaveModel> Walls = new List<WallSaveModel>();
        public List<FloorSaveModel> Floors = new List<FloorSaveModel>();
        public List<CeilingSaveModel> Ceilings = new List<CeilingSaveModel>();
        public List<GarbageSaveModel> Garbage = new List<GarbageSaveModel>();
        public List<ShardsOfGlassSaveModel> ShardsOfGlass = new List<ShardsOfGlassSaveModel>();
        public List<DirtySpotSaveModel> DirtySpots = new List<DirtySpotSaveModel>();
        public List<BrickHoleSaveModel> WallHoles = new List<BrickHoleSaveModel>();

        /// <summary>
        /// With null data the id stays null and every list keeps its empty initializer. With data,
        /// each list is replaced by a new one built from its key rather than appended to.
        /// </summary>
        public RoomSaveModel(JSONObject data = null)
        {
            if (data != null)
            {
                RoomUniqueId = data.GetStringField("room_unique_id");
                Walls = ReadList(data, "walls", json => new WallSaveModel(json));
                Floors = ReadList(data, "floors", json => new FloorSaveModel(json));
                Ceilings = ReadList(data, "ceilings", json => new CeilingSaveModel(json));
                Garbage = ReadList(data, "garbage", json => new GarbageSaveModel(json));
                ShardsOfGlass = ReadList(data, "shards_of_glass", json => new ShardsOfGlassSaveModel(json));
                DirtySpots = ReadList(data, "dirty_spots", json => new DirtySpotSaveModel(json));
                WallHoles = ReadList(data, "wall_holes", json => new BrickHoleSaveModel(json));
            }
        }

        /// <summary>
        /// Every list is written as a JSON array, even an empty one, so all seven keys plus the id
        /// appear in the output in a fixed order.
        /// </summary>
        public JSONObject GetSerializedJson()
        {
            var data = new JSONObject();
            data.AddField("room_unique_id", RoomUniqueId);
            data.AddField("walls", WriteList(Walls, model => model.GetSerializedJson()));
            data.AddField("floors", WriteList(Floors, model => model.GetSerializedJson()));
            data.AddField("ceilings", WriteList(Ceilings, model => model.GetSerializedJson()));
            data.AddField("garbage", WriteList(Garbage, model => model.GetSerializedJson()));
            data.AddField("shards_of_glass", WriteList(ShardsOfGlass, model => model.GetSerializedJson()));
            data.AddField("dirty_spots", WriteList(DirtySpots, model => model.GetSerializedJson()));
            data.AddField("wall_holes", WriteList(WallHoles, model => model.GetSerializedJson()));
            return data;
        }

        /// <summary>
        /// Builds a fresh list with one model for each JSON object that
        /// MyJsonHelper.GetListJsonObjects returns for key, keeping their order, so saved items
        /// come back in the order they were written.
        /// </summary>
        private static List<T> ReadList<T>(JSONObject data, string key, Func<JSONObject, T> read)
        {
            var result = new List<T>();
            foreach (JSONObject json in MyJsonHelper.GetListJsonObjects(data, key))
            {
                result.Add(read(json));
            }

            return result;
        }

        /// <summary>
        /// Counterpart of ReadList: an ARRAY-typed JSONObject holding the result of write for each
        /// model, in list order. An empty list gives an empty array.
        /// </summary>
        private static JSONObject WriteList<T>(List<T> models, Func<T, JSONObject> write)
        {
            var result = new JSONObject(JSONObject.Type.ARRAY);
            foreach (T model in models)
            {
                result.Add(write(model));
            }

            return result;
        }
    }
}
