/*
 * What a furniture update reports: placed, moved or removed.
 */
namespace GameLogicScripts.GameDataManagement.EventBusMessages
{
    public enum FurnitureUpdateType
    {
        Placed,
        Moved,
        Removed
    }
}
