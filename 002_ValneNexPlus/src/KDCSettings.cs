using Setup;

namespace ValneNex
{
    /// <summary>
    /// The saved settings of one KDC, kept in AppData.kdcSettingsList and serialized to ValneNex.config.
    /// </summary>
    public class KDCSettings
    {
        /// <summary>
        /// The KDC's name and serial number, matched against KDCReaderWrapper.nameANDnumber.
        /// </summary>
        public string nameAndNumber { get; set; }

        public KTSettings ktSettings;
    }
}
