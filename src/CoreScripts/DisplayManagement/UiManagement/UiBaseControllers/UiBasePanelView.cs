namespace CoreScripts.DisplayManagement.UiManagement.UiBaseControllers
{
    /// <summary>
    /// A panel shown over the screens, such as the loader.
    /// </summary>
    public class UiBasePanelView : UiBaseView
    {
    }
}
