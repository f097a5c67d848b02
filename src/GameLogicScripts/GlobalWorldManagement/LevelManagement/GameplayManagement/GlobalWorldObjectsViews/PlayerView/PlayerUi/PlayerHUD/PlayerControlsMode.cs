namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerUi.PlayerHUD
{
    /// <summary>
    /// The controls the HUD shows: use for a hand tool, place and rotate for a template.
    /// </summary>
    public enum PlayerControlsMode
    {
        MeleeItem,
        ConstructionItem
    }
}
