using System.Collections.Generic;
using UnityEngine;

namespace CoreScripts.DataManagement.ResourcesManagement.ConcreteResourcesManagers
{
    /// <summary>
    /// Hands out the game's JSON references: every text asset under Resources/References, keyed
    /// by its name.
    /// </summary>
    public class ReferencesManager
    {
        public static ReferencesManager Instance { get; private set; }

        public Dictionary<string, string> References { get; private set; }

        public void Initialize()
        {
            Instance = this;
            References = new Dictionary<string, string>();
            foreach (var textAsset in Resources.LoadAll<TextAsset>("References"))
            {
                References[textAsset.name] = textAsset.text;
            }
        }

        public string GetReference(string referenceName)
        {
            return References[referenceName];
        }
    }
}
