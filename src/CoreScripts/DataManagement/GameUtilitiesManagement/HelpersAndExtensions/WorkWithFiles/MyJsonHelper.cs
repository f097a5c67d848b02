using System.Collections.Generic;
using UnityEngine;

namespace CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions.WorkWithFiles
{
    /// <summary>
    /// Turns JSONObject nodes into the plain collections and values the game reads.
    /// </summary>
    public static class MyJsonHelper
    {
        public static Dictionary<string, JSONObject> ConvertToDictStringObject(JSONObject json)
        {
            var result = new Dictionary<string, JSONObject>();
            for (int i = 0; i < json.Count; i++)
            {
                result[json.keys[i]] = json.list[i];
            }

            return result;
        }

        public static Dictionary<string, int> ConvertToDictStringInt(JSONObject json)
        {
            var result = new Dictionary<string, int>();
            for (int i = 0; i < json.Count; i++)
            {
                result[json.keys[i]] = (int) json.list[i].i;
            }

            return result;
        }

        /// <summary>
        /// A missing field gives the default.
        /// </summary>
        public static string GetStringField(this JSONObject json, string key, string defaultValue = "")
        {
            return json.HasField(key) ? json[key].str : defaultValue;
        }

        public static int GetIntField(this JSONObject json, string key, int defaultValue = 0)
        {
            return json.HasField(key) ? (int) json[key].i : defaultValue;
        }

        public static bool GetBoolField(this JSONObject json, string key, bool defaultValue = false)
        {
            return json.HasField(key) ? json[key].b : defaultValue;
        }

        /// <summary>
        /// Reads an [x, y, z] array; a missing field gives zero.
        /// </summary>
        public static Vector3 GetVector3Field(this JSONObject json, string key)
        {
            return json.HasField(key) ? new Vector3((float) json[key][0].n, (float) json[key][1].n, (float) json[key][2].n) : Vector3.zero;
        }

        /// <summary>
        /// The elements of an array field; a missing field gives none.
        /// </summary>
        public static List<JSONObject> GetListJsonObjects(JSONObject json, string key)
        {
            return json.HasField(key) ? json[key].list : new List<JSONObject>();
        }

        /// <summary>
        /// Writes an [x, y, z] array, as GetVector3Field reads it.
        /// </summary>
        public static void AddVector3(this JSONObject json, Vector3 vector, string key)
        {
            var array = new JSONObject(JSONObject.Type.ARRAY);
            array.Add(vector.x);
            array.Add(vector.y);
            array.Add(vector.z);
            json.AddField(key, array);
        }

        /// <summary>
        /// Reads a "#RRGGBB" or "#RRGGBBAA" string field; an unreadable value gives white.
        /// </summary>
        public static Color GetColorHexField(JSONObject json, string key)
        {
            Color color;
            return ColorUtility.TryParseHtmlString(json[key].str, out color) ? color : Color.white;
        }
    }
}
