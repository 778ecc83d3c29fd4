using System;

namespace ValneNex.ApplicationProgram
{
    /// <summary>
    /// The symbologies a filter takes, as bit masks in the order of the KDC's barcode type names
    /// (OldValneNex.BarcodeTypeNames for 1D engines, OldValneNex.HHP_BarcodeTypeNames for 2D engines: bit n of
    /// symbol, then of symbol2 from n = 32 on).
    /// </summary>
    public abstract class SymbolData : BindableData
    {
        private uint _symbol;
        private uint _symbol2;

        protected SymbolData(uint symbol1, uint symbol2)
        {
            _symbol = symbol1;
            _symbol2 = symbol2;
        }

        public uint symbol { get { return _symbol; } set { Set(ref _symbol, value); } }
        public uint symbol2 { get { return _symbol2; } set { Set(ref _symbol2, value); } }

        protected abstract string[] TypeNames { get; }

        public virtual void SelectAll(bool hanxinSupported)
        {
            uint mask1 = 0, mask2 = 0;
            string[] names = TypeNames;
            for (int i = 0; i < names.Length && i < 64; i++)
            {
                if (!names[i].StartsWith("Unknown", StringComparison.Ordinal))
                {
                    if (i < 32)
                        mask1 |= 1u << i;
                    else
                        mask2 |= 1u << (i - 32);
                }
            }
            symbol = mask1;
            symbol2 = mask2;
        }

        public void UnselectAll()
        {
            symbol = 0;
            symbol2 = 0;
        }
    }

    /// <summary>
    /// The symbologies of a 1D engine.
    /// </summary>
    public class Symbol1Data : SymbolData
    {
        public Symbol1Data(uint symbol1, uint symbol2)
            : base(symbol1, symbol2)
        {
        }

        protected override string[] TypeNames { get { return OldValneNex.BarcodeTypeNames; } }
    }

    /// <summary>
    /// The symbologies of a 2D engine, Han Xin among them where the engine reads it.
    /// </summary>
    public class Symbol2Data : SymbolData
    {
        private static readonly int HanxinBit = Array.IndexOf(OldValneNex.HHP_BarcodeTypeNames, "HanXin Code") - 32;

        public Symbol2Data(uint symbol1, uint symbol2, bool hanxinSupported)
            : base(symbol1, symbol2)
        {
            if (!hanxinSupported)
            {
                hanxin = false;
            }
        }

        protected override string[] TypeNames { get { return OldValneNex.HHP_BarcodeTypeNames; } }

        public bool hanxin
        {
            get { return (symbol2 & (1u << HanxinBit)) != 0; }
            set { symbol2 = value ? symbol2 | (1u << HanxinBit) : symbol2 & ~(1u << HanxinBit); }
        }

        public override void SelectAll(bool hanxinSupported)
        {
            base.SelectAll(hanxinSupported);
            hanxin = hanxinSupported;
        }
    }
}
