namespace CoreScripts.DisplayManagement.UiManagement.UiBaseControllers
{
    /// <summary>
    /// A dialog over the current screen; it lives until it is closed.
    /// </summary>
    public class UiBaseDialogView : UiBaseView
    {
        public void Close()
        {
            ManualDestroy();
        }
    }
}
