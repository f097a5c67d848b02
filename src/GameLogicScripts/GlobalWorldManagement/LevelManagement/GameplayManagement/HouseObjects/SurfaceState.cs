namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.HouseObjects
{
    /// <summary>
    /// What a surface is covered with; a surface item names the state it gives.
    /// </summary>
    public enum SurfaceState
    {
        Brick,
        WithHoles,
        Putty,
        Wallpaper,
        Paint,
        Tile,
        Laminat,
        Carpet
    }
}
