/*
 * What a ceiling item update reports: placed, moved or removed.
 */
namespace GameLogicScripts.GameDataManagement.EventBusMessages
{
    public enum CeilingItemUpdateType
    {
        Placed,
        Moved,
        Removed
    }
}
