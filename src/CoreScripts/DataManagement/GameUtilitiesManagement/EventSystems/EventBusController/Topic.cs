namespace CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController
{
    /// <summary>
    /// The channels of the EventBus; a message reaches only the subscribers of its topic.
    /// </summary>
    public enum Topic
    {
        PlayerEvents,
        InventoryEvents,
        HouseEvents,
        SaveGame,
        GameTimeStateUpdate,
        CustomItemControllerEvents,
        FurnitureUpdateEvents,
        WallFurnitureUpdateEvents,
        CeilingItemUpdateEvents,
        SurfacePlacingUpdateEvents,
        InteriorPlacerUpdateEvents,
        BackyardItemUpdateEvents
    }
}
