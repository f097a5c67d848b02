namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects
{
    /// <summary>
    /// The interaction bits of placed items, the same values as ItemBase.Type: picking up a moved
    /// item, taking it to move, and filling a tool from a bucket.
    /// </summary>
    public static class InteractivesTypes
    {
        public const int PickUp = 1;
        public const int SurfacePlacingItemSetTake = 2;
        public const int SurfacePlacingItemPaintBucket = 32;
        public const int SurfacePlacingItemPuttyBucket = 128;
    }
}
