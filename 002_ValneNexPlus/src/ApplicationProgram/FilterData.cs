/*
 * Holds the settings of one filter as bindable properties. Every setter goes through
 * BindableData.Set, so a bound window hears only of real changes, under the property's own name.
 * Each enable flag and the value it pairs with are separate properties: setting a value leaves its
 * flag as it was, and no value is checked or clamped here. Clone gives an independent copy to
 * edit.
 */
namespace ValneNex.ApplicationProgram
{
    /// <summary>
    /// The filter of an application-generation step and of inventory: which scanned data the KDC takes.
    /// </summary>
    public class FilterData : BindableData
    {
        private bool _isFilterEnable;
        private bool _disableScanButton;
        private bool _displayStartingQuantity;
        private bool _isCollateBeforePartialData;
        private bool _isSymbolEnable;
        private uint _symbol;
        private uint _symbol2;
        private bool _isMinLenEnable;
        private int _minLen;
        private bool _isMaxLenEnable;
        private int _maxLen;
        private bool _isCollationEnable;
        private int _dataPos;
        /// <summary>
        /// Starts empty, and the setter turns null into empty, so dataValue never returns null.
        /// </summary>
        private string _dataValue = string.Empty;
        private bool _isPartialDataEnable;
        private int _partialStart;
        private int _partialLength;
        private bool _isNotSaveDuplicateData;
        private bool _isPreviousScannedData;
        private bool _isAllStoredData;
        private bool _isNonCompliantEnable;
        private bool _isNotMoveToNextStep;

        /// <summary>
        /// Set compares with EqualityComparer, so assigning true to an isFilterEnable that is
        /// already true raises no PropertyChanged. CallerMemberName fills in the name that is sent.
        /// </summary>
        public bool isFilterEnable { get { return _isFilterEnable; } set { Set(ref _isFilterEnable, value); } }
        public bool disableScanButton { get { return _disableScanButton; } set { Set(ref _disableScanButton, value); } }
        public bool displayStartingQuantity { get { return _displayStartingQuantity; } set { Set(ref _displayStartingQuantity, value); } }
        public bool isCollateBeforePartialData { get { return _isCollateBeforePartialData; } set { Set(ref _isCollateBeforePartialData, value); } }
        public bool isSymbolEnable { get { return _isSymbolEnable; } set { Set(ref _isSymbolEnable, value); } }
        public uint symbol { get { return _symbol; } set { Set(ref _symbol, value); } }
        public uint symbol2 { get { return _symbol2; } set { Set(ref _symbol2, value); } }
        public bool isMinLenEnable { get { return _isMinLenEnable; } set { Set(ref _isMinLenEnable, value); } }
        /// <summary>
        /// Any int is stored as given, negative values included, and minLen is never compared with
        /// maxLen.
        /// </summary>
        public int minLen { get { return _minLen; } set { Set(ref _minLen, value); } }
        public bool isMaxLenEnable { get { return _isMaxLenEnable; } set { Set(ref _isMaxLenEnable, value); } }
        public int maxLen { get { return _maxLen; } set { Set(ref _maxLen, value); } }
        public bool isCollationEnable { get { return _isCollationEnable; } set { Set(ref _isCollationEnable, value); } }
        public int dataPos { get { return _dataPos; } set { Set(ref _dataPos, value); } }
        /// <summary>
        /// Null is replaced before Set compares, so setting null while the value is already empty
        /// notifies nobody.
        /// </summary>
        public string dataValue { get { return _dataValue; } set { Set(ref _dataValue, value ?? string.Empty); } }
        public bool isPartialDataEnable { get { return _isPartialDataEnable; } set { Set(ref _isPartialDataEnable, value); } }
        public int partialStart { get { return _partialStart; } set { Set(ref _partialStart, value); } }
        public int partialLength { get { return _partialLength; } set { Set(ref _partialLength, value); } }
        public bool isNotSaveDuplicateData { get { return _isNotSaveDuplicateData; } set { Set(ref _isNotSaveDuplicateData, value); } }
        public bool isPreviousScannedData { get { return _isPreviousScannedData; } set { Set(ref _isPreviousScannedData, value); } }
        public bool isAllStoredData { get { return _isAllStoredData; } set { Set(ref _isAllStoredData, value); } }
        public bool isNonCompliantEnable { get { return _isNonCompliantEnable; } set { Set(ref _isNonCompliantEnable, value); } }
        public bool isNotMoveToNextStep { get { return _isNotMoveToNextStep; } set { Set(ref _isNotMoveToNextStep, value); } }

        /// <summary>
        /// All fields are bool, int, uint or an immutable string, so the memberwise copy shares
        /// nothing that edits could change. The copy also starts with no PropertyChanged
        /// subscribers, so windows bound to the original hear nothing of its changes.
        /// </summary>
        public FilterData Clone()
        {
            return CopyData<FilterData>();
        }
    }
}
