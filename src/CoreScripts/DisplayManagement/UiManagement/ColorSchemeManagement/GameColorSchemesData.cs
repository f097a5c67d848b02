/*
 * Holds every color scheme read from JSON and the one currently in use. Initialize must run before
 * any other method, and it selects "default".
 */
using System.Collections.Generic;
using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions.WorkWithFiles;
using CoreScripts.DisplayManagement.UiManagement.ColorSchemesManagement;
using UnityEngine;

namespace CoreScripts.DisplayManagement.UiManagement.ColorSchemeManagement
{
    public static class GameColorSchemesData
    {
        /// <summary>
        /// Stays the default scheme until SetColorScheme picks another.
        /// </summary>
        private static GameColorScheme _currentScheme;
        private static Dictionary<string, GameColorScheme> _schemes;

        public static void Initialize(JSONObject json)
        {
            // Each entry of "color_schemes" becomes a scheme keyed by its name.
            var schemesJsonDict = MyJsonHelper.ConvertToDictStringObject(json["color_schemes"]);
            _schemes = new Dictionary<string, GameColorScheme>();
            foreach (var schemeKey in schemesJsonDict.Keys)
            {
                _schemes.Add(schemeKey, new GameColorScheme(schemeKey, schemesJsonDict[schemeKey]));
            }
            
            SetColorScheme("default");
        }

        public static void SetColorScheme(string key)
        {
            // An unknown key selects "default", so the data must contain a "default" scheme.
            _currentScheme = !_schemes.ContainsKey(key) ? _schemes["default"] : _schemes[key];
        }

        public static GameColorScheme GetCurrentScheme()
        {
            return _currentScheme;
        }

        public static Color GetColor(string key)
        {
            if (_currentScheme.SchemeColors.ContainsKey(key))
            {
                return _currentScheme.SchemeColors[key];
            }
            
            // A missing color is logged and white is returned instead.
            Debug.LogError(string.Format("Color {0} not find in {1} scheme", key, _currentScheme.Name));
            return Color.white;
        }
    }
}
