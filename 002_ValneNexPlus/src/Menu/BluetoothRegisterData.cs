/*
 * Keeps one Bluetooth host slot's address, checked flag, PIN, prefix, suffix and name, each
 * written through the base class's Set. The string setters turn null into an empty string, and the
 * fields start empty, so no string property is ever null.
 */
namespace ValneNex.Menu
{
    /// <summary>
    /// One of the KDC's ten Bluetooth host slots.
    /// </summary>
    public class BluetoothRegisterData : BindableData
    {
        private string _address = string.Empty;
        private bool _isChecked;
        private string _pinNumber = string.Empty;
        private string _prefix = string.Empty;
        private string _suffix = string.Empty;
        private string _name = string.Empty;

        public string Address { get { return _address; } set { Set(ref _address, value ?? string.Empty); } }
        public bool IsChecked { get { return _isChecked; } set { Set(ref _isChecked, value); } }
        public string PinNumber { get { return _pinNumber; } set { Set(ref _pinNumber, value ?? string.Empty); } }
        public string Prefix { get { return _prefix; } set { Set(ref _prefix, value ?? string.Empty); } }
        public string Suffix { get { return _suffix; } set { Set(ref _suffix, value ?? string.Empty); } }
        public string Name { get { return _name; } set { Set(ref _name, value ?? string.Empty); } }

        /// <summary>
        /// Empties the slot through the property setters rather than the fields, so each change
        /// goes through Set like any other assignment.
        /// </summary>
        public void Reset()
        {
            Address = string.Empty;
            IsChecked = false;
            PinNumber = string.Empty;
            Prefix = string.Empty;
            Suffix = string.Empty;
            Name = string.Empty;
        }
    }
}
