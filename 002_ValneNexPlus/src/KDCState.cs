namespace ValneNex
{
    /// <summary>
    /// State of a KDC in the main list, shown by KDCStatusForegroundConverter and KDCStatusContentConverter.
    /// </summary>
    public enum KDCState
    {
        /// <summary>
        /// DISCONNECTED is 0, so a default-initialised KDCState reads as disconnected.
        /// </summary>
        DISCONNECTED,
        CONNECTING,
        CONNECTED,
        SYNCHRONIZING,
        MEMORY_ERASING,
        CONNECTION_LOST,
        CONNECTION_LOST_AUTO
    }
}
