/*
 * A named set of colors built from a JSON object, with each field parsed by GetColorHexField. Each
 * field name becomes the key that GameColorSchemesData.GetColor looks up.
 */
using System.Collections.Generic;
using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions.WorkWithFiles;
using UnityEngine;

namespace CoreScripts.DisplayManagement.UiManagement.ColorSchemesManagement
{
    public class GameColorScheme
    {
        public string Name;
        public Dictionary<string, Color> SchemeColors;
        public GameColorScheme(string name, JSONObject json)
        {
            Name = name;
            SchemeColors = new Dictionary<string, Color>();
            foreach (string key in json.keys)
            {
                SchemeColors[key] = MyJsonHelper.GetColorHexField(json, key);
            }
        }
    }
}
