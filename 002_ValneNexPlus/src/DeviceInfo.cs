namespace ValneNex
{
    /// <summary>
    /// A connected device: its serial port as "COM&lt;n&gt;", or empty.
    /// </summary>
    public class DeviceInfo
    {
        public string comPort { get; set; } = string.Empty;
    }
}
