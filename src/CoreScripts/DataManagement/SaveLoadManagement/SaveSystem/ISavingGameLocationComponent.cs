namespace CoreScripts.DataManagement.SaveLoadManagement.SaveSystem
{
    /// <summary>
    /// A component saved per location, under "&lt;location&gt;_&lt;name&gt;".
    /// </summary>
    public interface ISavingGameLocationComponent
    {
        string GetComponentName();
        bool IsDirty();
        void SetDirty(bool dirty);
        string GetSaveData();
    }
}
