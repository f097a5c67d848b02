namespace CoreScripts.DisplayManagement.UiManagement.UiBaseControllers
{
    /// <summary>
    /// One member per tooltip prefab, named like the prefab.
    /// </summary>
    public enum UiTooltipType
    {
    }
}
