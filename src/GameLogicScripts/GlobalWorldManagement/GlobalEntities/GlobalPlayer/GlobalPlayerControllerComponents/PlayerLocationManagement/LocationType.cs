namespace GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer.GlobalPlayerControllerComponents.PlayerLocationManagement
{
    /// <summary>
    /// Whether the player is at his own house or at a work place.
    /// </summary>
    public enum LocationType
    {
        Home,
        Work
    }
}
