/*
 * What a wall furniture update reports: placed, moved or removed.
 */
namespace GameLogicScripts.GameDataManagement.EventBusMessages
{
    public enum WallFurnitureUpdateType
    {
        Placed,
        Moved,
        Removed
    }
}
