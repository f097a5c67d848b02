namespace CoreScripts.DisplayManagement.UiManagement.UiBaseControllers
{
    /// <summary>
    /// A full screen; the UiScreenController keeps one current screen.
    /// </summary>
    public class UiBaseScreenView : UiBaseView
    {
    }
}
