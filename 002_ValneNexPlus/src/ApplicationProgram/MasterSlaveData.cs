namespace ValneNex.ApplicationProgram
{
    /// <summary>
    /// Master/slave collation: the slave barcode is compared with the master barcode from their start positions
    /// over compareLength characters (0: the whole data).
    /// </summary>
    public class MasterSlaveData : BindableData
    {
        public enum Type
        {
            Onetime,
            Continuous
        }

        private int _masterStart = 1;
        private int _slaveStart = 1;
        private int _compareLength = 0;

        public int masterStart { get { return _masterStart; } set { Set(ref _masterStart, value); } }
        public int slaveStart { get { return _slaveStart; } set { Set(ref _slaveStart, value); } }
        public int compareLength { get { return _compareLength; } set { Set(ref _compareLength, value); } }
    }
}
