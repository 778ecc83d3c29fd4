namespace ValneNex.Log
{
    /// <summary>
    /// Hands a line of the log to the main window.
    /// </summary>
    public delegate void UpdateLog(string message);
}
