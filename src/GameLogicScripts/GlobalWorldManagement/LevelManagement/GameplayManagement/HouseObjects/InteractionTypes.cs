namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.HouseObjects
{
    /// <summary>
    /// The interaction bits a surface takes, with the values of ItemBase.Type.
    /// </summary>
    public static class InteractionTypes
    {
        public const int Paint = 16;
        public const int Putty = 64;
        public const int StickWallpaper = 256;
        public const int Tiles = 512;
    }
}
