/*
 * Keys for ReferencesManager.GetReference, which looks them up by text asset name. Each value must
 * match its asset's file name exactly, or the dictionary lookup throws.
 */
namespace CoreScripts.DataManagement.ResourcesManagement.ConcreteResourcesManagers
{
    /// <summary>
    /// Names of the JSON references under Resources/References.
    /// </summary>
    public static class ReferencesNames
    {
        public const string GameColorSchemes = "GameColorSchemes";
        public const string GameLocations = "GameLocations";
        public const string HardCurrency = "HardCurrency";
        public const string Items = "Items";
        public const string RealtyHouses = "RealtyHouses";
        public const string WorkLocations = "WorkLocations";
        public const string WorkQuests = "WorkQuests";
    }
}
