namespace CoreScripts.DisplayManagement.UiManagement.UiBaseControllers
{
    /// <summary>
    /// A tooltip, made from the prefab named like its UiTooltipType.
    /// </summary>
    public class UIbaseTooltip : UiBaseView
    {
    }
}
