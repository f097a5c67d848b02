namespace CoreScripts.DisplayManagement.UiManagement.SpiteAtlasManagement
{
    /// <summary>
    /// The UI's sprite atlases. Sprites are named directly on the widgets, so it holds nothing yet.
    /// </summary>
    public class AtlasManager
    {
    }
}
