namespace CoreScripts.DataManagement.SaveLoadManagement.SaveSystem
{
    /// <summary>
    /// A component saved once for the whole game, under "common_component_&lt;name&gt;".
    /// </summary>
    public interface ISavingCommonGameComponent
    {
        string GetComponentName();
        bool IsDirty();
        void SetDirty(bool dirty);
        string GetSaveData();
    }
}
