namespace GameLogicScripts.GameDataManagement.CommonGameUi.PlayerPdaUi
{
    /// <summary>
    /// Whether the work dialog lets the player go to work, or tells him the money he lacks.
    /// </summary>
    public enum WorkInteractionDialogType
    {
        Ok,
        MoneyRequirement
    }
}
