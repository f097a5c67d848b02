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
