namespace ValneNex.ApplicationProgram
{
    /// <summary>
    /// The application program that runs on the KDC.
    /// </summary>
    public enum AppMode
    {
        AppGenerate,
        OnetimeMasterSlave,
        ContinuousMasterSlave,
        PickBin,
        DBLookup,
        InventoryWithoutDB,
        InventoryWithDB
    }
}
