// Stand-in for the KDC SDK and device: the symbology, barcode-option and MSR-track sets of the SDK
// (ElnoTra.KDC.SDK) that ValneNex Plus uses, written from its callers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElnoTra.KDC.SDK
{
    /// <summary>The symbologies a KDC reads: every one is available, the selected ones are enabled.</summary>
    public class KDCSymbology
    {
        private readonly HashSet<Symbology> _selected = new HashSet<Symbology>();

        public IEnumerable<Symbology> GetAvailableSymbology()
        {
            return Enum.GetValues(typeof(Symbology)).Cast<Symbology>();
        }

        public IEnumerable<Symbology> GetSelectedSymbology()
        {
            return GetAvailableSymbology().Where(_selected.Contains).ToList();
        }

        public void Enable(Symbology symbology)
        {
            _selected.Add(symbology);
        }

        public void Disable(Symbology symbology)
        {
            _selected.Remove(symbology);
        }

        internal KDCSymbology Copy()
        {
            KDCSymbology copy = new KDCSymbology();
            copy._selected.UnionWith(_selected);
            return copy;
        }
    }

    /// <summary>The barcode options of a KDC: each one on or off.</summary>
    public class KDCBarcodeOption
    {
        private readonly HashSet<BarcodeOptions> _enabled = new HashSet<BarcodeOptions>();

        public bool isEnabled(BarcodeOptions option)
        {
            return _enabled.Contains(option);
        }

        public void Enable(BarcodeOptions option)
        {
            _enabled.Add(option);
        }

        public void Disable(BarcodeOptions option)
        {
            _enabled.Remove(option);
        }

        internal KDCBarcodeOption Copy()
        {
            KDCBarcodeOption copy = new KDCBarcodeOption();
            copy._enabled.UnionWith(_enabled);
            return copy;
        }
    }

    /// <summary>The magnetic-card tracks a KDC reads, kept as one bit a track.</summary>
    public class KDCMSRTrack
    {
        private byte _tracks;

        /// <param name="tracks">the track bits as the KDC reports them (bit 0: track 1); null for none</param>
        public KDCMSRTrack(byte[] tracks)
        {
            _tracks = tracks != null && tracks.Length > 0 ? tracks[0] : (byte)0;
        }

        public bool IsTrack1Enabled()
        {
            return (_tracks & 0x01) != 0;
        }

        public bool IsTrack2Enabled()
        {
            return (_tracks & 0x02) != 0;
        }

        public bool IsTrack3Enabled()
        {
            return (_tracks & 0x04) != 0;
        }

        public void Enable(MSRTracks track)
        {
            _tracks |= (byte)(1 << (int)track);
        }

        internal byte[] GetBytes()
        {
            return new byte[] { _tracks };
        }
    }
}
