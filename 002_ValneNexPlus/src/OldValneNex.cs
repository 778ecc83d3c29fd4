/*
 * Holds two public static tables of barcode type display names, indexed by position: one of 20
 * entries and one of 48.
 */
using System;

namespace ValneNex
{
    public class OldValneNex
    {
        #region External Method(s)

        /// <summary>
        /// Positions 12 and 13 both hold "Unknown" and position 18 holds "Unknown Type", so several
        /// positions share a name.
        /// </summary>
        public static string[] BarcodeTypeNames = { "EAN 13", "EAN 8", "UPCA", "UPCE", "Code 39", "ITF-14", "Code 128", "Interleaved 2of5", "CodaBar", "GS1-128", "Code 93", "Code 35", "Unknown", "Unknown", "Bookland EAN", "GS1 Omni", "GS1 Limited", "GS1 Expanded", "Unknown Type", "Social" };
        /// <summary>
        /// This table has its own order: "Code 39" is at position 19 here but at 4 in
        /// BarcodeTypeNames.
        /// </summary>
        public static string[] HHP_BarcodeTypeNames = { "Code 32", "Trioptic", "Korea Post", "Aus. Post", "British Post", "Canada Post", "EAN-8", "UPC-E", "GS1-128", "Japan Post", "KIX Post", "Planet Code", "OCR", "Postnet", "China Post", "Micro PDF417", "TLC 39", "PosiCode", "Codabar", "Code 39", "UPC-A", "EAN-13", "I2of5", "IATA", "MSI", "Code 11", "Code 93", "Code 128", "Code 49", "Matrix2of5", "Plessey", "Code 16K", "Codablock F", "PDF417", "QR/Micro QR", "Telepen", "VeriCode", "Data Matrix", "MaxiCode", "GS1 Omni", "GS1 Limited", "Aztec Code", "GS1 Expanded", "HanXin Code", "Unknown", "Driver License", "GS1 Data Matrix", "Social" };
 
        #endregion
    }
}
