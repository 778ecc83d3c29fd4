using ElnoTra.KDC.SDK;
using ValneNex.Common;
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using static ValneNex.MainWindow;

namespace ValneNex
{
    // Summary:
    //     Symbology Code Option Menu Class
    public partial class SymbologyCodeOptionMenu : Window
    {
        // KDC Reader Barcode Code Option
        private KDCBarcodeOption _kdcBarcodeCodeOptionEntry;

        // Code Option Entries
        private bool _CodabarConcatenationOnCodeOptionEntry;
        private bool _CodabarConcatenationRequireCodeOptionEntry;
        private bool _CodabarVerifyAndTransmitCheckDigitCodeOptionEntry;
        private bool _CodabarVerifyAndDoNotTransmitCheckDigitCodeOptionEntry;
        private bool _CodabarTransmitStartStopCodeOptionEntry;
        private bool _Code39AppendCodeOptionEntry;
        private bool _Code39FullAsciiCodeOptionEntry;
        private bool _Code39TransmitStartStopCodeOptionEntry;
        private bool _Code39VerifyAndTransmitCheckDigitCodeOptionEntry;
        private bool _Code39VerifyAndDoNotTransmitCheckDigitCodeOptionEntry;
        private bool _UPCAVerifyCheckDigitCodeOptionEntry;
        private bool _UPCANumberSystemCodeOptionEntry;
        private bool _UPCA2DigitAddendaCodeOptionEntry;
        private bool _UPCAAddendaSeparatorCodeOptionEntry;
        private bool _UPCA5DigitAddendaCodeOptionEntry;
        private bool _UPCAAddendaRequiredCodeOptionEntry;
        private bool _UPCAExtendedCouponCodeCodeOptionEntry;
        private bool _UPCEVerifyCheckDigitCodeOptionEntry;
        private bool _UPCENumberSystemCodeOptionEntry;
        private bool _UPCE2DigitAddendaCodeOptionEntry;
        private bool _UPCEExpandCodeOptionEntry;
        private bool _UPCEAddendaRequiredCodeOptionEntry;
        private bool _UPCE5DigitAddendaCodeOptionEntry;
        private bool _UPCEAddendaSeparatorCodeOptionEntry;
        private bool _EAN8VerifyCheckDigitCodeOptionEntry;
        private bool _EAN82DigitAddendaCodeOptionEntry;
        private bool _EAN85DigitAddendaCodeOptionEntry;
        private bool _EAN8AddendaRequiredCodeOptionEntry;
        private bool _EAN8AddendaSeparatorCodeOptionEntry;
        private bool _EAN13VerifyCheckDigitCodeOptionEntry;
        private bool _EAN132DigitAddendaCodeOptionEntry;
        private bool _EAN135DigitAddendaCodeOptionEntry;
        private bool _EAN13AddendaRequiredCodeOptionEntry;
        private bool _EAN13AddendaSeparatorCodeOptionEntry;
        private bool _EAN13ISBNTranslateCodeOptionEntry;
        private bool _I2OF5VerifyAndTransmitCheckDigitCodeOptionEntry;
        private bool _I2OF5VerifyAndDoNotTransmitCheckDigitCodeOptionEntry;
        private bool _Code11VerifyCheck2DigitCodeOptionEntry;
        private bool _Code128ISBTConcatenationCodeOptionEntry;
        private bool _TelepenOriginalOutputCodeOptionEntry;
        private bool _GS1UPCorEANCodeOptionEntry;
        private bool _GS1DatabarEmulationCodeOptionEntry;
        private bool _GS1128EmulationCodeOptionEntry;
        private bool _MSIVerifyAndTransmitCheckDigitCodeOptionEntry;
        private bool _AandBandLimitedAOnCodeOptionEntry;
        private bool _AandBandLimitedBOnCodeOptionEntry;
        private bool _PostnetTransmitCheckDigitCodeOptionEntry;
        private bool _PlanetTransmitCheckDigitCodeOptionEntry;
        private bool _EAN8asEAN13CodeOptionEntry;
        private bool _UPCAasEAN13CodeOptionEntry;
        private bool _UPCEasUPCACodeOptionEntry;
        private bool _UPCEasEAN13CodeOptionEntry;
        private bool _EAN13ShowCheckDigitCodeOptionEntry;
        private bool _EAN8ShowCheckDigitCodeOptionEntry;
        private bool _UPCAShowCheckDigitCodeOptionEntry;
        private bool _UPCEShowCheckDigitCodeOptionEntry;
        private bool _Code39VerifyCheckDigitCodeOptionEntry;
        private bool _Code39ReturnCheckDigitCodeOptionEntry;
        private bool _I2of5VerifyCheckDigitCodeOptionEntry;
        private bool _I2of5ReturnCheckDigitCodeOptionEntry;
        private bool _CodabarStartStopCodeOptionEntry;

        // KDC Reader Wrapper
        private KDCReaderWrapper _kdcReaderWrapper;

        // Summary:
        //     Symbology Code Option Menu Class
        public SymbologyCodeOptionMenu()
        {
            // Resgister Window Loaded / Closing Event
            this.Loaded += SymbologyCodeOptionMenu_Loaded;
            Closing += SymbologyCodeOptionMenu_Closing;

            // Set Component Initialize Function
            this.InitializeComponent();

            // Resgister Window Data Context Event
            this.DataContext = this;
        }

        private void SymbologyCodeOptionMenu_Loaded(object sender, RoutedEventArgs e)
        {

            // Showing Progress Window with Background Task
            ShowProgressWithAction("Getting Symbology Code Option settings...", (window =>
            {
                // Get Symbology Code Option Menu
                GetSymbologyCodeOptionMenu();

            }));
        }
        private void SymbologyCodeOptionMenu_Closing(object sender, CancelEventArgs e)
        {         
            // Clear KDC Reader
            _kdcReaderWrapper = null;
        }

        // Summary:
        //     Show Dialog Function
        public void ShowDialog(Window owner, KDCReaderWrapper kdcReaderWrapper)
        {
            // Set Owner & KDC Reader
            Owner = owner;            
            _kdcReaderWrapper = kdcReaderWrapper;

            // Set KDC Reader Object
            _gridCodeOptionMenuHHP.IsEnabled = (_kdcReaderWrapper.IsNewTypeByte == true) ? true : false;
            _gridCodeOptionMenuHHP.Visibility = (_kdcReaderWrapper.IsNewTypeByte == true) ?
                System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            _gridCodeOptionMenu.IsEnabled = (_kdcReaderWrapper.IsNewTypeByte == true) ? false : true;
            _gridCodeOptionMenu.Visibility = (_kdcReaderWrapper.IsNewTypeByte == true) ?
                System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;

            // Show Dialog
            base.ShowDialog();
        }

        // Summary:
        //     Get Symbology Code Option Menu
        private void GetSymbologyCodeOptionMenu()
        {
            try
            {
                // Get KDC Reader Barcode Code Option
                if (_kdcReaderWrapper.kdcReader != null && _kdcReaderWrapper.kdcReader.IsConnected() == true)
                {
                    _kdcBarcodeCodeOptionEntry = _kdcReaderWrapper.kdcReader.GetBarcodeOption();
                    if (_kdcBarcodeCodeOptionEntry != null)
                    {                        
                        if (_kdcReaderWrapper.IsNewTypeByte == true)
                        {
                            // Set Codabar Code Options Entry
                            _CodabarConcatenationOnCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.CODABAR_CONCATENATION_ON);
                            _CodabarConcatenationRequireCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.CODABAR_CONCATENATION_REQUIRE);
                            _CodabarVerifyAndTransmitCheckDigitCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.CODABAR_CHECK_DIGIT_VERIFY_TRANSMIT);
                            _CodabarVerifyAndDoNotTransmitCheckDigitCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.CODABAR_CHECK_DIGIT_VERIFY_NO_TRANSMIT);
                            _CodabarTransmitStartStopCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.CODABAR_TRANSMIT_START_STOP);

                            // Set Code39 Code Options Entry
                            _Code39AppendCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.CODE39_APPEND_ON);
                            _Code39FullAsciiCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.CODE39_FULL_ASCII_ON);
                            _Code39TransmitStartStopCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.CODE39_TRANSMIT_START_STOP);
                            _Code39VerifyAndTransmitCheckDigitCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.CODE39_CHECK_DIGIT_VERIFY_TRANSMIT);
                            _Code39VerifyAndDoNotTransmitCheckDigitCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.CODE39_CHECK_DIGIT_VERIFY_NO_TRANSMIT);

                            // Set UPC/EAN Code Option Entry
                            _UPCAVerifyCheckDigitCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.UPCA_CHECK_DIGIT_VERIFY);
                            _UPCANumberSystemCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.UPCA_NUMBER_SYSTEM_ON);
                            _UPCA2DigitAddendaCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.UPCA_2DIGIT_ADDENDA_ON);
                            _UPCAAddendaSeparatorCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.UPCA_ADDENDA_SEPARATOR_ON);
                            _UPCA5DigitAddendaCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.UPCA_5DIGIT_ADDENDA_ON);
                            _UPCAAddendaRequiredCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.UPCA_ADDENDA_REQUIRED);
                            _UPCAExtendedCouponCodeCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.UPCA_EXTENDED_COUPON_CODE_ON);
                            _UPCEVerifyCheckDigitCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.UPCE_CHECK_DIGIT_ON);
                            _UPCENumberSystemCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.UPCE_NUMBER_SYSTEM_ON);
                            _UPCE2DigitAddendaCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.UPCE_2DIGIT_ADDENDA_ON);
                            _UPCEExpandCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.UPCE_EXPAND_ON);
                            _UPCEAddendaRequiredCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.UPCE_ADDENDA_REQUIRED);
                            _UPCE5DigitAddendaCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.UPCE_5DIGIT_ADDENDA_ON);
                            _UPCEAddendaSeparatorCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.UPCE_ADDENDA_SEPARATOR_ON);
                            _EAN8VerifyCheckDigitCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.EAN8_VERIFY_CHECK_DIGIT);
                            _EAN82DigitAddendaCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.EAN8_2DIGIT_ADDENDA_ON);
                            _EAN85DigitAddendaCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.EAN8_5DIGIT_ADDENDA_ON);
                            _EAN8AddendaRequiredCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.EAN8_ADDENDA_REQUIRED);
                            _EAN8AddendaSeparatorCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.EAN8_ADDENDA_SEPARATOR_ON);
                            _EAN13VerifyCheckDigitCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.EAN13_CHECK_DIGIT_VERIFY);
                            _EAN132DigitAddendaCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.EAN13_2DIGIT_ADDENDA_ON);
                            _EAN135DigitAddendaCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.EAN13_5DIGIT_ADDENDA_ON);
                            _EAN13AddendaRequiredCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.EAN13_ADDENDA_REQUIRED);
                            _EAN13AddendaSeparatorCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.EAN13_ADDENDA_SEPARATOR_ON);
                            _EAN13ISBNTranslateCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.EAN13_ISBN_TRANSLATOR_ON);

                            // Set ITF Code Option Entry
                            _I2OF5VerifyAndTransmitCheckDigitCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.I2OF5_CHECK_DIGIT_VERIFY_TRANSMIT);
                            _I2OF5VerifyAndDoNotTransmitCheckDigitCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.I2OF5_CHECK_DIGIT_VERIFY_NO_TRANSMIT);

                            // Set Code11 Code Option Entry
                            _Code11VerifyCheck2DigitCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.CODE11_CHECK_DIGIT);

                            // Set Code128 Code Options Entry
                            _Code128ISBTConcatenationCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.CODE128_ISBT_CONCATENATION_ON);

                            // Set Telepen Code Options Entry
                            _TelepenOriginalOutputCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.TELEPEN_AIM_OUTPUT_AIM);                          

                            // Set GS1 Code Options Entry
                            _GS1UPCorEANCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.MSI_VERSION_ON);
                            _GS1DatabarEmulationCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.MSI_RSS_EMULATION);
                            _GS1128EmulationCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.MSI_128_EMULATION);

                            // Set MSI Code Options Entry
                            _MSIVerifyAndTransmitCheckDigitCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.MSI_VERIFY_CHECK_CHARACTER_TRANSMIT);

                            // Set Posi Code Options Entry
                            _AandBandLimitedAOnCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.POSI_CODE_AB_LIMITED_A_ON);
                            _AandBandLimitedBOnCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.POSI_CODE_AB_LIMITED_B_ON);

                            // Set USPS Code Options Entry
                            _PostnetTransmitCheckDigitCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.POSTNET_CHECK_DIGIT_TRANSMIT);
                            _PlanetTransmitCheckDigitCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.PLANETCODE_CHECK_DIGIT_TRANSMIT);

                            // Set Symbology Class Additional Options                                 
                            _UPCEasUPCACodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.LINEAR_UPCE_AS_UPCA);
                            _EAN8asEAN13CodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.LINEAR_EAN8_AS_EAN13);
                            _UPCEasEAN13CodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.LINEAR_UPCE_AS_EAN13);
                            _UPCAasEAN13CodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.LINEAR_UPCA_AS_EAN13);
                        }
                        else
                        {
                            // Set Symbology Class Options
                            _EAN8asEAN13CodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.LINEAR_EAN8_AS_EAN13);
                            _UPCAasEAN13CodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.LINEAR_UPCA_AS_EAN13);
                            _UPCEasUPCACodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.LINEAR_UPCE_AS_UPCA);
                            _UPCEasEAN13CodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.LINEAR_UPCE_AS_EAN13);
                            _EAN13ShowCheckDigitCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.LINEAR_EAN13_RETURNCHECKDIGIT);
                            _EAN8ShowCheckDigitCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.LINEAR_EAN8_RETURNCHECKDIGIT);
                            _UPCAShowCheckDigitCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.LINEAR_UPCA_RETURNCHECKDIGIT);
                            _UPCEShowCheckDigitCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.LINEAR_UPCE_RETURNCHECKDIGIT);
                            _Code39VerifyCheckDigitCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.LINEAR_CODE39_VERIFYCHECKDIGIT);
                            _Code39ReturnCheckDigitCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.LINEAR_CODE39_RETURNCHECKDIGIT);
                            _I2of5VerifyCheckDigitCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.LINEAR_I2OF5_VERIFYCHECKDIGIT);
                            _I2of5ReturnCheckDigitCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.LINEAR_I2OF5_RETURNCHECKDIGIT);
                            _CodabarStartStopCodeOptionEntry = _kdcBarcodeCodeOptionEntry.isEnabled(BarcodeOptions.CODABAR_TRANSMIT_START_STOP);
                        }

                        // Update Symbology Code Option Menu Panel
                        Dispatcher.BeginInvoke(new System.Action(() =>
                        {
                            // Set KDC Reader Object
                            if (_kdcReaderWrapper.IsNewTypeByte == true)
                            {
                                // Set Grid Code Option Menu HHP Panel
                                _gridCodeOptionMenu.IsEnabled = false;
                                _gridCodeOptionMenu.Visibility = System.Windows.Visibility.Collapsed;
                                _gridCodeOptionMenuHHP.IsEnabled = true;
                                _gridCodeOptionMenuHHP.Visibility = System.Windows.Visibility.Visible;

                                // Set Codabar Code Option Menu Panel
                                _btnCodabarConcatenationOn.IsChecked = _CodabarConcatenationOnCodeOptionEntry;
                                _btnCodabarConcatenationRequire.IsChecked = _CodabarConcatenationRequireCodeOptionEntry;
                                _btnCodabarConcatenationOff.IsChecked = (!_CodabarConcatenationOnCodeOptionEntry && !_CodabarConcatenationRequireCodeOptionEntry);
                                _btnCodabarVerifyAndTransmitCheckDigit.IsChecked = _CodabarVerifyAndTransmitCheckDigitCodeOptionEntry;
                                _btnCodabarVerifyAndDoNotTransmitCheckDigit.IsChecked = _CodabarVerifyAndDoNotTransmitCheckDigitCodeOptionEntry;
                                _btnCodabarDoNotVerifyAndTransmitCheckDigit.IsChecked = (!_CodabarVerifyAndTransmitCheckDigitCodeOptionEntry && !_CodabarVerifyAndDoNotTransmitCheckDigitCodeOptionEntry);
                                _chkBoxCodabarTransmitStartStopCode.IsChecked = _CodabarTransmitStartStopCodeOptionEntry;

                                // Set Code39 Code Option Menu Panel
                                _chkBoxCode39Append.IsChecked = _Code39AppendCodeOptionEntry;
                                _chkBoxCode39FullAscii.IsChecked = _Code39FullAsciiCodeOptionEntry;
                                _chkBoxCode39TransmitStartStop.IsChecked = _Code39TransmitStartStopCodeOptionEntry;
                                _btnCode39VerifyAndTransmitCheckDigit.IsChecked = _Code39VerifyAndTransmitCheckDigitCodeOptionEntry;
                                _btnCode39VerifyAndDoNotTransmitCheckDigit.IsChecked = _Code39VerifyAndDoNotTransmitCheckDigitCodeOptionEntry;
                                _btnCode39DoNotVerifyCheckDigit.IsChecked = (!_Code39VerifyAndTransmitCheckDigitCodeOptionEntry && !_Code39VerifyAndDoNotTransmitCheckDigitCodeOptionEntry);

                                // Set UPC/EAN Code Option Menu Panel
                                _chkBoxUPCAVerifyCheckDigit.IsChecked = _UPCAVerifyCheckDigitCodeOptionEntry;
                                _chkBoxUPCANumberSystem.IsChecked = _UPCANumberSystemCodeOptionEntry;
                                _chkBoxUPCA2DigitAddenda.IsChecked = _UPCA2DigitAddendaCodeOptionEntry;
                                _chkBoxUPCAAddendaSeparator.IsChecked = _UPCAAddendaSeparatorCodeOptionEntry;
                                _chkBoxUPCA5DigitAddenda.IsChecked = _UPCA5DigitAddendaCodeOptionEntry;
                                _chkBoxUPCAAddendaRequired.IsChecked = _UPCAAddendaRequiredCodeOptionEntry;
                                _chkBoxUPCAExtendedCoupon.IsChecked = _UPCAExtendedCouponCodeCodeOptionEntry;
                                _chkBoxUPCEVerifyCheckDigit.IsChecked = _UPCEVerifyCheckDigitCodeOptionEntry;
                                _chkBoxUPCENumberSystem.IsChecked = _UPCENumberSystemCodeOptionEntry;
                                _chkBoxUPCE2DigitAddenda.IsChecked = _UPCE2DigitAddendaCodeOptionEntry;
                                _chkBoxUPCEExpand.IsChecked = _UPCEExpandCodeOptionEntry;
                                _chkBoxUPCEAddendaRequired.IsChecked = _UPCEAddendaRequiredCodeOptionEntry;
                                _chkBoxUPCE5DigitAddenda.IsChecked = _UPCE5DigitAddendaCodeOptionEntry;
                                _chkBoxUPCEAddendaSeparator.IsChecked = _UPCEAddendaSeparatorCodeOptionEntry;
                                _chkBoxEAN8VerifyCheckDigit.IsChecked = _EAN8VerifyCheckDigitCodeOptionEntry;
                                _chkBoxEAN82DigitAddenda.IsChecked = _EAN82DigitAddendaCodeOptionEntry;
                                _chkBoxEAN85DigitAddenda.IsChecked = _EAN85DigitAddendaCodeOptionEntry;
                                _chkBoxEAN8AddendaRequired.IsChecked = _EAN8AddendaRequiredCodeOptionEntry;
                                _chkBoxEAN8AddendaSeparator.IsChecked = _EAN8AddendaSeparatorCodeOptionEntry;
                                _chkBoxEAN13VerifyCheckDigit.IsChecked = _EAN13VerifyCheckDigitCodeOptionEntry;
                                _chkBoxEAN132DigitAddenda.IsChecked = _EAN132DigitAddendaCodeOptionEntry;
                                _chkBoxEAN135DigitAddenda.IsChecked = _EAN135DigitAddendaCodeOptionEntry;
                                _chkBoxEAN13AddendaRequired.IsChecked = _EAN13AddendaRequiredCodeOptionEntry;
                                _chkBoxEAN13AddendaSeparator.IsChecked = _EAN13AddendaSeparatorCodeOptionEntry;
                                _chkBoxEAN13ISBNTranslate.IsChecked = _EAN13ISBNTranslateCodeOptionEntry;

                                // Set ITF Code Option Menu Panel
                                _btnI2OF5VerifyAndTransmitCheckDigit.IsChecked = _I2OF5VerifyAndTransmitCheckDigitCodeOptionEntry;
                                _btnI2OF5VerifyAndDoNotTransmitCheckDigit.IsChecked = _I2OF5VerifyAndDoNotTransmitCheckDigitCodeOptionEntry;
                                _btnI2OF5DoNotVerifyCheckDigit.IsChecked = (!_I2OF5VerifyAndTransmitCheckDigitCodeOptionEntry && !_I2OF5VerifyAndDoNotTransmitCheckDigitCodeOptionEntry);

                                // Set Code11 Code Option Menu Panel
                                _btnCode11VerifyCheck2Digit.IsChecked = _Code11VerifyCheck2DigitCodeOptionEntry;
                                _btnCode11VerifyCheck1Digit.IsChecked = !_Code11VerifyCheck2DigitCodeOptionEntry;

                                // Set Code128 Code Option Menu Panel
                                _chkBoxCode128ISBTConcatenation.IsChecked = _Code128ISBTConcatenationCodeOptionEntry;

                                // Set Telepen Code Options Entry
                                _btnTelepenOriginalOutput.IsChecked = _TelepenOriginalOutputCodeOptionEntry;
                                _btnTelepenAMOutput.IsChecked = !_TelepenOriginalOutputCodeOptionEntry;

                                // Set GS1 Code Option Menu Panel
                                _chkBoxGS1UPCorEAN.IsChecked = _GS1UPCorEANCodeOptionEntry;
                                _btnGS1DatabarEmulation.IsChecked = _GS1DatabarEmulationCodeOptionEntry;
                                _btnGS1128Emulation.IsChecked = _GS1128EmulationCodeOptionEntry;
                                _btnGS1EmulationOff.IsChecked = (!_GS1DatabarEmulationCodeOptionEntry && !_GS1128EmulationCodeOptionEntry);

                                //// Set MSI Code Option Menu Panel
                                _chkBoxMSIVerifyAndTransmitCheckDigit.IsChecked = _MSIVerifyAndTransmitCheckDigitCodeOptionEntry;

                                // Set Posi Code Option Menu Panel
                                _btnAandBandLimitedAOn.IsChecked = _AandBandLimitedAOnCodeOptionEntry;
                                _btnAandBandLimitedBOn.IsChecked = _AandBandLimitedBOnCodeOptionEntry;
                                _btnAandBandOn.IsChecked = (!_AandBandLimitedAOnCodeOptionEntry && !_AandBandLimitedBOnCodeOptionEntry);

                                //// Set USPS Code Options Entry
                                _chkBoxPostnetTransmitCheckDigit.IsChecked = _PostnetTransmitCheckDigitCodeOptionEntry;
                                _chkBoxPlanetTransmitCheckDigit.IsChecked = _PlanetTransmitCheckDigitCodeOptionEntry;

                                // Set Symbology Class Additional Options
                                _chkBoxShowUPCEasUPCA.IsChecked = _UPCEasUPCACodeOptionEntry;
                                _chkBoxShowEAN8asEAN13.IsChecked = _EAN8asEAN13CodeOptionEntry;
                                _chkBoxShowUPCEasEAN13.IsChecked = _UPCEasEAN13CodeOptionEntry;
                                _chkBoxShowUPCAasEAN13.IsChecked = _UPCAasEAN13CodeOptionEntry;
                            }
                            else
                            {
                                // Set Grid Code Option Menu Panel
                                _gridCodeOptionMenuHHP.IsEnabled = false;
                                _gridCodeOptionMenuHHP.Visibility = System.Windows.Visibility.Collapsed;
                                _gridCodeOptionMenu.IsEnabled = true;
                                _gridCodeOptionMenu.Visibility = System.Windows.Visibility.Visible;

                                // Set Symbology Class Code Option Menu Panel
                                _chkBoxEAN8asEAN13.IsChecked = _EAN8asEAN13CodeOptionEntry;
                                _chkBoxUPCAasEAN13.IsChecked = _UPCAasEAN13CodeOptionEntry;
                                _chkBoxUPCEasUPCA.IsChecked = _UPCEasUPCACodeOptionEntry;
                                _chkBoxUPCEasEAN13.IsChecked = _UPCEasEAN13CodeOptionEntry;
                                _chkBoxEAN13ShowCheckDigit.IsChecked = _EAN13ShowCheckDigitCodeOptionEntry;
                                _chkBoxEAN8ShowCheckDigit.IsChecked = _EAN8ShowCheckDigitCodeOptionEntry;
                                _chkBoxUPCAShowCheckDigit.IsChecked = _UPCAShowCheckDigitCodeOptionEntry;
                                _chkBoxUPCEShowCheckDigit.IsChecked = _UPCEShowCheckDigitCodeOptionEntry;
                                _chkBoxCode39VerifyCheckDigit.IsChecked = _Code39VerifyCheckDigitCodeOptionEntry;
                                _chkBoxCode39ReturnCheckDigit.IsChecked = _Code39ReturnCheckDigitCodeOptionEntry;
                                _chkBoxI2of5VerifyCheckDigit.IsChecked = _I2of5VerifyCheckDigitCodeOptionEntry;
                                _chkBoxI2of5ReturnCheckDigit.IsChecked = _I2of5ReturnCheckDigitCodeOptionEntry;
                                _chkBoxCodabarStartStop.IsChecked = _CodabarStartStopCodeOptionEntry;
                            }
                        }), null);
                    }
                }
            }
            catch (Exception ex)
            {
#if DEBUG
                System.Diagnostics.Debug.WriteLine("Exception ValneNex (SymbologyCodeOptionMenu) (" + "Get Symbology Code Option Menu" + ")");
#endif
                this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    MessageBox.Show(this, ex.Message, (string)Application.Current.TryFindResource("warning"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    Close();
                }));
            }

            // Reset Wakeup Required
            if (_kdcReaderWrapper.kdcReader != null)
                _kdcReaderWrapper.kdcReader.IsWakeupRequired = true;
        }

        // Summary:
        //     Set Symbology Code Option Menu
        private void SetSymbologyCodeOptionMenu()
        {
            try
            {
                // Get KDC Reader Barcode Code Option
                if (_kdcReaderWrapper.kdcReader != null && _kdcReaderWrapper.kdcReader.IsConnected() == true)
                {
                    // Set Reading Done to False
                    bool readingDone = false;

                    // Get Symbology Code Option Menu Panel
                    Dispatcher.Invoke(new System.Action(() =>
                    {
                        if (_kdcReaderWrapper.IsNewTypeByte == true)
                        {
                            // Get Codabar Code Option Menu Panel
                            bool CodabarConcatenationOnCodeOptionEntry = (bool)_btnCodabarConcatenationOn.IsChecked;
                            bool CodabarConcatenationRequireCodeOptionEntry = (bool)_btnCodabarConcatenationRequire.IsChecked;
                            bool CodabarVerifyAndTransmitCheckDigitCodeOptionEntry = (bool)_btnCodabarVerifyAndTransmitCheckDigit.IsChecked;
                            bool CodabarVerifyAndDoNotTransmitCheckDigitCodeOptionEntry = (bool)_btnCodabarVerifyAndDoNotTransmitCheckDigit.IsChecked;
                            bool CodabarTransmitStartStopCodeOptionEntry = (bool)_chkBoxCodabarTransmitStartStopCode.IsChecked;

                            // Get Code39 Code Option Menu Panel
                            bool Code39AppendCodeOptionEntry = (bool)_chkBoxCode39Append.IsChecked;
                            bool Code39FullAsciiCodeOptionEntry = (bool)_chkBoxCode39FullAscii.IsChecked;
                            bool Code39TransmitStartStopCodeOptionEntry = (bool)_chkBoxCode39TransmitStartStop.IsChecked;
                            bool Code39VerifyAndTransmitCheckDigitCodeOptionEntry = (bool)_btnCode39VerifyAndTransmitCheckDigit.IsChecked;
                            bool Code39VerifyAndDoNotTransmitCheckDigitCodeOptionEntry = (bool)_btnCode39VerifyAndDoNotTransmitCheckDigit.IsChecked;

                            // Get UPC/EAN Code Option Menu Panel                          
                            bool UPCAVerifyCheckDigitCodeOptionEntry = (bool)_chkBoxUPCAVerifyCheckDigit.IsChecked;
                            bool UPCANumberSystemCodeOptionEntry = (bool)_chkBoxUPCANumberSystem.IsChecked;
                            bool UPCA2DigitAddendaCodeOptionEntry = (bool)_chkBoxUPCA2DigitAddenda.IsChecked;
                            bool UPCAAddendaSeparatorCodeOptionEntry = (bool)_chkBoxUPCAAddendaSeparator.IsChecked;
                            bool UPCA5DigitAddendaCodeOptionEntry = (bool)_chkBoxUPCA5DigitAddenda.IsChecked;
                            bool UPCAAddendaRequiredCodeOptionEntry = (bool)_chkBoxUPCAAddendaRequired.IsChecked;
                            bool UPCAExtendedCouponCodeCodeOptionEntry = (bool)_chkBoxUPCAExtendedCoupon.IsChecked;
                            bool UPCEVerifyCheckDigitCodeOptionEntry = (bool)_chkBoxUPCEVerifyCheckDigit.IsChecked;
                            bool UPCENumberSystemCodeOptionEntry = (bool)_chkBoxUPCENumberSystem.IsChecked;
                            bool UPCE2DigitAddendaCodeOptionEntry = (bool)_chkBoxUPCE2DigitAddenda.IsChecked;

                            bool UPCEExpandCodeOptionEntry = (bool)_chkBoxUPCEExpand.IsChecked;
                            bool UPCEAddendaRequiredCodeOptionEntry = (bool)_chkBoxUPCEAddendaRequired.IsChecked;
                            bool UPCE5DigitAddendaCodeOptionEntry = (bool)_chkBoxUPCE5DigitAddenda.IsChecked;
                            bool UPCEAddendaSeparatorCodeOptionEntry = (bool)_chkBoxUPCEAddendaSeparator.IsChecked;
                            bool EAN8VerifyCheckDigitCodeOptionEntry = (bool)_chkBoxEAN8VerifyCheckDigit.IsChecked;
                            bool EAN82DigitAddendaCodeOptionEntry = (bool)_chkBoxEAN82DigitAddenda.IsChecked;
                            bool EAN85DigitAddendaCodeOptionEntry = (bool)_chkBoxEAN85DigitAddenda.IsChecked;
                            bool EAN8AddendaRequiredCodeOptionEntry = (bool)_chkBoxEAN8AddendaRequired.IsChecked;
                            bool EAN8AddendaSeparatorCodeOptionEntry = (bool)_chkBoxEAN8AddendaSeparator.IsChecked;
                            bool EAN13VerifyCheckDigitCodeOptionEntry = (bool)_chkBoxEAN13VerifyCheckDigit.IsChecked;
                            bool EAN132DigitAddendaCodeOptionEntry = (bool)_chkBoxEAN132DigitAddenda.IsChecked;
                            bool EAN135DigitAddendaCodeOptionEntry = (bool)_chkBoxEAN135DigitAddenda.IsChecked;
                            bool EAN13AddendaRequiredCodeOptionEntry = (bool)_chkBoxEAN13AddendaRequired.IsChecked;
                            bool EAN13AddendaSeparatorCodeOptionEntry = (bool)_chkBoxEAN13AddendaSeparator.IsChecked;
                            bool EAN13ISBNTranslateCodeOptionEntry = (bool)_chkBoxEAN13ISBNTranslate.IsChecked;

                            // Get ITF Code Option Menu Panel
                            bool I2OF5VerifyAndTransmitCheckDigitCodeOptionEntry = (bool)_btnI2OF5VerifyAndTransmitCheckDigit.IsChecked;
                            bool I2OF5VerifyAndDoNotTransmitCheckDigitCodeOptionEntry = (bool)_btnI2OF5VerifyAndDoNotTransmitCheckDigit.IsChecked;

                            // Get Code11 Code Option Menu Panel
                            bool Code11VerifyCheck2DigitCodeOptionEntry = (bool)_btnCode11VerifyCheck2Digit.IsChecked;

                            // Get Code128 Code Option Menu Panel
                            bool Code128ISBTConcatenationCodeOptionEntry = (bool)_chkBoxCode128ISBTConcatenation.IsChecked;

                            // Get Telepen Code Options Entry
                            bool TelepenOriginalOutputCodeOptionEntry = _btnTelepenOriginalOutput.IsChecked.Value;

                            // Get GS1 Code Option Menu Panel
                            bool GS1UPCorEANCodeOptionEntry = (bool)_chkBoxGS1UPCorEAN.IsChecked;
                            bool GS1DatabarEmulationCodeOptionEntry = (bool)_btnGS1DatabarEmulation.IsChecked;
                            bool GS1128EmulationCodeOptionEntry = (bool)_btnGS1128Emulation.IsChecked;

                            //// Get MSI Code Option Menu Panel
                            bool MSIVerifyAndTransmitCheckDigitCodeOptionEntry = (bool)_chkBoxMSIVerifyAndTransmitCheckDigit.IsChecked;

                            // Get Posi Code Option Menu Panel
                            bool AandBandLimitedAOnCodeOptionEntry = (bool)_btnAandBandLimitedAOn.IsChecked;
                            bool AandBandLimitedBOnCodeOptionEntry = (bool)_btnAandBandLimitedBOn.IsChecked;

                            //// Get USPS Code Option Menu Panel
                            bool PostnetTransmitCheckDigitCodeOptionEntry = (bool)_chkBoxPostnetTransmitCheckDigit.IsChecked;
                            bool PlanetTransmitCheckDigitCodeOptionEntry = (bool)_chkBoxPlanetTransmitCheckDigit.IsChecked;

                            // Get Symbology Class Additional Options
                            bool UPCEasUPCACodeOptionEntry = (bool)_chkBoxShowUPCEasUPCA.IsChecked;
                            bool EAN8asEAN13CodeOptionEntry = (bool)_chkBoxShowEAN8asEAN13.IsChecked;
                            bool UPCEasEAN13CodeOptionEntry = (bool)_chkBoxShowUPCEasEAN13.IsChecked;
                            bool UPCAasEAN13CodeOptionEntry = (bool)_chkBoxShowUPCAasEAN13.IsChecked;

                            // Set Symbology Code Option Data
                            if (_kdcBarcodeCodeOptionEntry != null)
                            {
                                // Check to minimize write operation
                                if (CodabarConcatenationOnCodeOptionEntry != _CodabarConcatenationOnCodeOptionEntry ||
                                    CodabarConcatenationRequireCodeOptionEntry != _CodabarConcatenationRequireCodeOptionEntry ||
                                    CodabarVerifyAndTransmitCheckDigitCodeOptionEntry != _CodabarVerifyAndTransmitCheckDigitCodeOptionEntry ||
                                    CodabarVerifyAndDoNotTransmitCheckDigitCodeOptionEntry != _CodabarVerifyAndDoNotTransmitCheckDigitCodeOptionEntry ||
                                    CodabarTransmitStartStopCodeOptionEntry != _CodabarTransmitStartStopCodeOptionEntry ||
                                    Code39AppendCodeOptionEntry != _Code39AppendCodeOptionEntry ||
                                    Code39FullAsciiCodeOptionEntry != _Code39FullAsciiCodeOptionEntry ||
                                    Code39TransmitStartStopCodeOptionEntry != _Code39TransmitStartStopCodeOptionEntry ||
                                    Code39VerifyAndTransmitCheckDigitCodeOptionEntry != _Code39VerifyAndTransmitCheckDigitCodeOptionEntry ||
                                    Code39VerifyAndDoNotTransmitCheckDigitCodeOptionEntry != _Code39VerifyAndDoNotTransmitCheckDigitCodeOptionEntry ||
                                    UPCAVerifyCheckDigitCodeOptionEntry != _UPCAVerifyCheckDigitCodeOptionEntry ||
                                    UPCANumberSystemCodeOptionEntry != _UPCANumberSystemCodeOptionEntry ||
                                    UPCA2DigitAddendaCodeOptionEntry != _UPCA2DigitAddendaCodeOptionEntry ||
                                    UPCAAddendaSeparatorCodeOptionEntry != _UPCAAddendaSeparatorCodeOptionEntry ||
                                    UPCA5DigitAddendaCodeOptionEntry != _UPCA5DigitAddendaCodeOptionEntry ||
                                    UPCAAddendaRequiredCodeOptionEntry != _UPCAAddendaRequiredCodeOptionEntry ||
                                    UPCAExtendedCouponCodeCodeOptionEntry != _UPCAExtendedCouponCodeCodeOptionEntry ||
                                    UPCEVerifyCheckDigitCodeOptionEntry != _UPCEVerifyCheckDigitCodeOptionEntry ||
                                    UPCENumberSystemCodeOptionEntry != _UPCENumberSystemCodeOptionEntry ||
                                    UPCE2DigitAddendaCodeOptionEntry != _UPCE2DigitAddendaCodeOptionEntry ||
                                    UPCEExpandCodeOptionEntry != _UPCEExpandCodeOptionEntry ||
                                    UPCEAddendaRequiredCodeOptionEntry != _UPCEAddendaRequiredCodeOptionEntry ||
                                    UPCE5DigitAddendaCodeOptionEntry != _UPCE5DigitAddendaCodeOptionEntry ||
                                    UPCEAddendaSeparatorCodeOptionEntry != _UPCEAddendaSeparatorCodeOptionEntry ||
                                    EAN8VerifyCheckDigitCodeOptionEntry != _EAN8VerifyCheckDigitCodeOptionEntry ||
                                    EAN82DigitAddendaCodeOptionEntry != _EAN82DigitAddendaCodeOptionEntry ||
                                    EAN85DigitAddendaCodeOptionEntry != _EAN85DigitAddendaCodeOptionEntry ||
                                    EAN8AddendaRequiredCodeOptionEntry != _EAN8AddendaRequiredCodeOptionEntry ||
                                    EAN8AddendaSeparatorCodeOptionEntry != _EAN8AddendaSeparatorCodeOptionEntry ||
                                    EAN13VerifyCheckDigitCodeOptionEntry != _EAN13VerifyCheckDigitCodeOptionEntry ||
                                    EAN132DigitAddendaCodeOptionEntry != _EAN132DigitAddendaCodeOptionEntry ||
                                    EAN135DigitAddendaCodeOptionEntry != _EAN135DigitAddendaCodeOptionEntry ||
                                    EAN13AddendaRequiredCodeOptionEntry != _EAN13AddendaRequiredCodeOptionEntry ||
                                    EAN13AddendaSeparatorCodeOptionEntry != _EAN13AddendaSeparatorCodeOptionEntry ||
                                    EAN13ISBNTranslateCodeOptionEntry != _EAN13ISBNTranslateCodeOptionEntry ||
                                    I2OF5VerifyAndTransmitCheckDigitCodeOptionEntry != _I2OF5VerifyAndTransmitCheckDigitCodeOptionEntry ||
                                    I2OF5VerifyAndDoNotTransmitCheckDigitCodeOptionEntry != _I2OF5VerifyAndDoNotTransmitCheckDigitCodeOptionEntry ||
                                    Code11VerifyCheck2DigitCodeOptionEntry != _Code11VerifyCheck2DigitCodeOptionEntry ||
                                    Code128ISBTConcatenationCodeOptionEntry != _Code128ISBTConcatenationCodeOptionEntry ||
                                    TelepenOriginalOutputCodeOptionEntry != _TelepenOriginalOutputCodeOptionEntry ||
                                    GS1UPCorEANCodeOptionEntry != _GS1UPCorEANCodeOptionEntry ||
                                    GS1DatabarEmulationCodeOptionEntry != _GS1DatabarEmulationCodeOptionEntry ||
                                    GS1128EmulationCodeOptionEntry != _GS1128EmulationCodeOptionEntry ||
                                    MSIVerifyAndTransmitCheckDigitCodeOptionEntry != _MSIVerifyAndTransmitCheckDigitCodeOptionEntry ||
                                    AandBandLimitedAOnCodeOptionEntry != _AandBandLimitedAOnCodeOptionEntry ||
                                    AandBandLimitedBOnCodeOptionEntry != _AandBandLimitedBOnCodeOptionEntry ||
                                    PostnetTransmitCheckDigitCodeOptionEntry != _PostnetTransmitCheckDigitCodeOptionEntry ||
                                    PlanetTransmitCheckDigitCodeOptionEntry != _PlanetTransmitCheckDigitCodeOptionEntry ||
                                    UPCEasUPCACodeOptionEntry != _UPCEasUPCACodeOptionEntry ||
                                    EAN8asEAN13CodeOptionEntry != _EAN8asEAN13CodeOptionEntry ||
                                    UPCEasEAN13CodeOptionEntry != _UPCEasEAN13CodeOptionEntry ||
                                    UPCAasEAN13CodeOptionEntry != _UPCAasEAN13CodeOptionEntry)
                                {
                                    // Set Codabar Code Options Entry
                                    if (CodabarConcatenationOnCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.CODABAR_CONCATENATION_ON);
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.CODABAR_CONCATENATION_REQUIRE);
                                    }
                                    else if (CodabarConcatenationRequireCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.CODABAR_CONCATENATION_ON);
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.CODABAR_CONCATENATION_REQUIRE);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.CODABAR_CONCATENATION_ON);
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.CODABAR_CONCATENATION_REQUIRE);
                                    }

                                    // Set Codabar Check Digit Code Options Entry
                                    if (CodabarVerifyAndTransmitCheckDigitCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.CODABAR_CHECK_DIGIT_VERIFY_TRANSMIT);
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.CODABAR_CHECK_DIGIT_VERIFY_NO_TRANSMIT);
                                    }
                                    else if (CodabarVerifyAndDoNotTransmitCheckDigitCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.CODABAR_CHECK_DIGIT_VERIFY_TRANSMIT);
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.CODABAR_CHECK_DIGIT_VERIFY_NO_TRANSMIT);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.CODABAR_CHECK_DIGIT_VERIFY_TRANSMIT);
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.CODABAR_CHECK_DIGIT_VERIFY_NO_TRANSMIT);
                                    }

                                    // Set Codabar Code Options Entry
                                    if (CodabarTransmitStartStopCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.CODABAR_TRANSMIT_START_STOP);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.CODABAR_TRANSMIT_START_STOP);
                                    }

                                    // Set Code39 Code Options Entry
                                    if (Code39AppendCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.CODE39_APPEND_ON);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.CODE39_APPEND_ON);
                                    }

                                    // Set Code39 Full ASCII Code Options Entry
                                    if (Code39FullAsciiCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.CODE39_FULL_ASCII_ON);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.CODE39_FULL_ASCII_ON);
                                    }

                                    // Set Code39 Transmit Start Stop Code Options Entry
                                    if (Code39TransmitStartStopCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.CODE39_TRANSMIT_START_STOP);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.CODE39_TRANSMIT_START_STOP);
                                    }

                                    // Set Code39 Check Digit Code Options Entry
                                    if (Code39VerifyAndTransmitCheckDigitCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.CODE39_CHECK_DIGIT_VERIFY_TRANSMIT);
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.CODE39_CHECK_DIGIT_VERIFY_NO_TRANSMIT);
                                    }
                                    else if (Code39VerifyAndDoNotTransmitCheckDigitCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.CODE39_CHECK_DIGIT_VERIFY_TRANSMIT);
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.CODE39_CHECK_DIGIT_VERIFY_NO_TRANSMIT);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.CODE39_CHECK_DIGIT_VERIFY_TRANSMIT);
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.CODE39_CHECK_DIGIT_VERIFY_NO_TRANSMIT);
                                    }

                                    // Set UPC/EAN Code Options Entry
                                    if (UPCAVerifyCheckDigitCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.UPCA_CHECK_DIGIT_VERIFY);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.UPCA_CHECK_DIGIT_VERIFY);
                                    }

                                    // Check and Set UPCA Parameters 
                                    if (UPCANumberSystemCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.UPCA_NUMBER_SYSTEM_ON);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.UPCA_NUMBER_SYSTEM_ON);
                                    }
                                    if (UPCA2DigitAddendaCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.UPCA_2DIGIT_ADDENDA_ON);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.UPCA_2DIGIT_ADDENDA_ON);
                                    }
                                    if (UPCAAddendaSeparatorCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.UPCA_ADDENDA_SEPARATOR_ON);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.UPCA_ADDENDA_SEPARATOR_ON);
                                    }
                                    if (UPCA5DigitAddendaCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.UPCA_5DIGIT_ADDENDA_ON);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.UPCA_5DIGIT_ADDENDA_ON);
                                    }
                                    if (UPCAAddendaRequiredCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.UPCA_ADDENDA_REQUIRED);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.UPCA_ADDENDA_REQUIRED);
                                    }
                                    if (UPCAExtendedCouponCodeCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.UPCA_EXTENDED_COUPON_CODE_ON);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.UPCA_EXTENDED_COUPON_CODE_ON);
                                    }

                                    // Check and Set UPCE Parameters 
                                    if (UPCEVerifyCheckDigitCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.UPCE_CHECK_DIGIT_ON);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.UPCE_CHECK_DIGIT_ON);
                                    }
                                    if (UPCENumberSystemCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.UPCE_NUMBER_SYSTEM_ON);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.UPCE_NUMBER_SYSTEM_ON);
                                    }
                                    if (UPCE2DigitAddendaCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.UPCE_2DIGIT_ADDENDA_ON);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.UPCE_2DIGIT_ADDENDA_ON);
                                    }
                                    if (UPCEExpandCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.UPCE_EXPAND_ON);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.UPCE_EXPAND_ON);
                                    }
                                    if (UPCEAddendaRequiredCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.UPCE_ADDENDA_REQUIRED);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.UPCE_ADDENDA_REQUIRED);
                                    }
                                    if (UPCE5DigitAddendaCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.UPCE_5DIGIT_ADDENDA_ON);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.UPCE_5DIGIT_ADDENDA_ON);
                                    }
                                    if (UPCEAddendaSeparatorCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.UPCE_ADDENDA_SEPARATOR_ON);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.UPCE_ADDENDA_SEPARATOR_ON);
                                    }

                                    // Check and Set EAN8 Parameters 
                                    if (EAN8VerifyCheckDigitCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.EAN8_VERIFY_CHECK_DIGIT);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.EAN8_VERIFY_CHECK_DIGIT);
                                    }
                                    if (EAN82DigitAddendaCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.EAN8_2DIGIT_ADDENDA_ON);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.EAN8_2DIGIT_ADDENDA_ON);
                                    }
                                    if (EAN85DigitAddendaCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.EAN8_5DIGIT_ADDENDA_ON);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.EAN8_5DIGIT_ADDENDA_ON);
                                    }
                                    if (EAN8AddendaRequiredCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.EAN8_ADDENDA_REQUIRED);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.EAN8_ADDENDA_REQUIRED);
                                    }
                                    if (EAN8AddendaSeparatorCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.EAN8_ADDENDA_SEPARATOR_ON);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.EAN8_ADDENDA_SEPARATOR_ON);
                                    }

                                    // Check and Set EAN13 Parameters 
                                    if (EAN13VerifyCheckDigitCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.EAN13_CHECK_DIGIT_VERIFY);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.EAN13_CHECK_DIGIT_VERIFY);
                                    }
                                    if (EAN132DigitAddendaCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.EAN13_2DIGIT_ADDENDA_ON);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.EAN13_2DIGIT_ADDENDA_ON);
                                    }
                                    if (EAN135DigitAddendaCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.EAN13_5DIGIT_ADDENDA_ON);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.EAN13_5DIGIT_ADDENDA_ON);
                                    }
                                    if (EAN13AddendaRequiredCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.EAN13_ADDENDA_REQUIRED);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.EAN13_ADDENDA_REQUIRED);
                                    }
                                    if (EAN13AddendaSeparatorCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.EAN13_ADDENDA_SEPARATOR_ON);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.EAN13_ADDENDA_SEPARATOR_ON);
                                    }
                                    if (EAN13ISBNTranslateCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.EAN13_ISBN_TRANSLATOR_ON);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.EAN13_ISBN_TRANSLATOR_ON);
                                    }

                                    // Set ITF Code Option Menu Panel
                                    if (I2OF5VerifyAndTransmitCheckDigitCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.I2OF5_CHECK_DIGIT_VERIFY_TRANSMIT);
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.I2OF5_CHECK_DIGIT_VERIFY_NO_TRANSMIT);
                                    }
                                    else if (I2OF5VerifyAndDoNotTransmitCheckDigitCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.I2OF5_CHECK_DIGIT_VERIFY_TRANSMIT);
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.I2OF5_CHECK_DIGIT_VERIFY_NO_TRANSMIT);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.I2OF5_CHECK_DIGIT_VERIFY_TRANSMIT);
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.I2OF5_CHECK_DIGIT_VERIFY_NO_TRANSMIT);
                                    }

                                    // Set Code11 Code Options Entry
                                    if (Code11VerifyCheck2DigitCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.CODE11_CHECK_DIGIT);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.CODE11_CHECK_DIGIT);
                                    }

                                    // Set Code128 Code Options Entry
                                    if (Code128ISBTConcatenationCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.CODE128_ISBT_CONCATENATION_ON);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.CODE128_ISBT_CONCATENATION_ON);
                                    }

                                    // Set Telepen Code Options Entry
                                    if (TelepenOriginalOutputCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.TELEPEN_AIM_OUTPUT_AIM);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.TELEPEN_AIM_OUTPUT_AIM);
                                    }

                                    // Set GS1 Code Options Entry
                                    if (GS1UPCorEANCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.MSI_VERSION_ON);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.MSI_VERSION_ON);
                                    }
                                    if (GS1DatabarEmulationCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.MSI_RSS_EMULATION);
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.MSI_128_EMULATION);
                                    }
                                    else if (GS1128EmulationCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.MSI_RSS_EMULATION);
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.MSI_128_EMULATION);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.MSI_RSS_EMULATION);
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.MSI_128_EMULATION);
                                    }

                                    // Set MSI Code Options Entry
                                    if (MSIVerifyAndTransmitCheckDigitCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.MSI_VERIFY_CHECK_CHARACTER_TRANSMIT);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.MSI_VERIFY_CHECK_CHARACTER_TRANSMIT);
                                    }

                                    // Set Posi Code Options Entry
                                    if (AandBandLimitedAOnCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.POSI_CODE_AB_LIMITED_A_ON);
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.POSI_CODE_AB_LIMITED_B_ON);
                                    }
                                    else if (AandBandLimitedBOnCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.POSI_CODE_AB_LIMITED_A_ON);
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.POSI_CODE_AB_LIMITED_B_ON);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.POSI_CODE_AB_LIMITED_A_ON);
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.POSI_CODE_AB_LIMITED_B_ON);
                                    }

                                    // Set USPS Code Options Entry
                                    if (PostnetTransmitCheckDigitCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.POSTNET_CHECK_DIGIT_TRANSMIT);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.POSTNET_CHECK_DIGIT_TRANSMIT);
                                    }
                                    if (PlanetTransmitCheckDigitCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.PLANETCODE_CHECK_DIGIT_TRANSMIT);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.PLANETCODE_CHECK_DIGIT_TRANSMIT);
                                    }

                                    // Set Symbology Class Additional Options
                                    if (UPCEasUPCACodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.LINEAR_UPCE_AS_UPCA);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.LINEAR_UPCE_AS_UPCA);
                                    }
                                    if (EAN8asEAN13CodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.LINEAR_EAN8_AS_EAN13);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.LINEAR_EAN8_AS_EAN13);
                                    }
                                    if (UPCEasEAN13CodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.LINEAR_UPCE_AS_EAN13);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.LINEAR_UPCE_AS_EAN13);
                                    }
                                    if (UPCAasEAN13CodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.LINEAR_UPCA_AS_EAN13);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.LINEAR_UPCA_AS_EAN13);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Get Symbology Class Code Option Menu Panel
                            bool EAN8asEAN13CodeOptionEntry = (bool)_chkBoxEAN8asEAN13.IsChecked;
                            bool UPCAasEAN13CodeOptionEntry = (bool)_chkBoxUPCAasEAN13.IsChecked;
                            bool UPCEasUPCACodeOptionEntry = (bool)_chkBoxUPCEasUPCA.IsChecked;
                            bool UPCEasEAN13CodeOptionEntry = (bool)_chkBoxUPCEasEAN13.IsChecked;
                            bool EAN13ShowCheckDigitCodeOptionEntry = (bool)_chkBoxEAN13ShowCheckDigit.IsChecked;
                            bool EAN8ShowCheckDigitCodeOptionEntry = (bool)_chkBoxEAN8ShowCheckDigit.IsChecked;
                            bool UPCAShowCheckDigitCodeOptionEntry = (bool)_chkBoxUPCAShowCheckDigit.IsChecked;
                            bool UPCEShowCheckDigitCodeOptionEntry = (bool)_chkBoxUPCEShowCheckDigit.IsChecked;
                            bool Code39VerifyCheckDigitCodeOptionEntry = (bool)_chkBoxCode39VerifyCheckDigit.IsChecked;
                            bool Code39ReturnCheckDigitCodeOptionEntry = (bool)_chkBoxCode39ReturnCheckDigit.IsChecked;
                            bool I2of5VerifyCheckDigitCodeOptionEntry = (bool)_chkBoxI2of5VerifyCheckDigit.IsChecked;
                            bool I2of5ReturnCheckDigitCodeOptionEntry = (bool)_chkBoxI2of5ReturnCheckDigit.IsChecked;
                            bool CodabarStartStopCodeOptionEntry = (bool)_chkBoxCodabarStartStop.IsChecked;

                            // Set Symbology Code Option Data
                            if (_kdcBarcodeCodeOptionEntry != null)
                            {
                                // Check to minimize write operation
                                if (EAN8asEAN13CodeOptionEntry != _EAN8asEAN13CodeOptionEntry ||
                                    UPCAasEAN13CodeOptionEntry != _UPCAasEAN13CodeOptionEntry ||
                                    UPCEasUPCACodeOptionEntry != _UPCEasUPCACodeOptionEntry ||
                                    UPCEasEAN13CodeOptionEntry != _UPCEasEAN13CodeOptionEntry ||
                                    EAN13ShowCheckDigitCodeOptionEntry != _EAN13ShowCheckDigitCodeOptionEntry ||
                                    EAN8ShowCheckDigitCodeOptionEntry != _EAN8ShowCheckDigitCodeOptionEntry ||
                                    UPCAShowCheckDigitCodeOptionEntry != _UPCAShowCheckDigitCodeOptionEntry ||
                                    UPCEShowCheckDigitCodeOptionEntry != _UPCEShowCheckDigitCodeOptionEntry ||
                                    Code39VerifyCheckDigitCodeOptionEntry != _Code39VerifyCheckDigitCodeOptionEntry ||
                                    Code39ReturnCheckDigitCodeOptionEntry != _Code39ReturnCheckDigitCodeOptionEntry ||
                                    I2of5VerifyCheckDigitCodeOptionEntry != _I2of5VerifyCheckDigitCodeOptionEntry ||
                                    I2of5ReturnCheckDigitCodeOptionEntry != _I2of5ReturnCheckDigitCodeOptionEntry ||
                                    CodabarStartStopCodeOptionEntry != _CodabarStartStopCodeOptionEntry)
                                {
                                    // Set Symbology Class Additional Options
                                    if (EAN8asEAN13CodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.LINEAR_EAN8_AS_EAN13);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.LINEAR_EAN8_AS_EAN13);
                                    }
                                    if (UPCAasEAN13CodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.LINEAR_UPCA_AS_EAN13);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.LINEAR_UPCA_AS_EAN13);
                                    }
                                    if (UPCEasUPCACodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.LINEAR_UPCE_AS_UPCA);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.LINEAR_UPCE_AS_UPCA);
                                    }
                                    if (UPCEasEAN13CodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.LINEAR_UPCE_AS_EAN13);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.LINEAR_UPCE_AS_EAN13);
                                    }
                                    if (EAN13ShowCheckDigitCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.LINEAR_EAN13_RETURNCHECKDIGIT);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.LINEAR_EAN13_RETURNCHECKDIGIT);
                                    }
                                    if (EAN8ShowCheckDigitCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.LINEAR_EAN8_RETURNCHECKDIGIT);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.LINEAR_EAN8_RETURNCHECKDIGIT);
                                    }
                                    if (UPCAShowCheckDigitCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.LINEAR_UPCA_RETURNCHECKDIGIT);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.LINEAR_UPCA_RETURNCHECKDIGIT);
                                    }
                                    if (UPCEShowCheckDigitCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.LINEAR_UPCE_RETURNCHECKDIGIT);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.LINEAR_UPCE_RETURNCHECKDIGIT);
                                    }
                                    if (Code39VerifyCheckDigitCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.LINEAR_CODE39_VERIFYCHECKDIGIT);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.LINEAR_CODE39_VERIFYCHECKDIGIT);
                                    }
                                    if (Code39ReturnCheckDigitCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.LINEAR_CODE39_RETURNCHECKDIGIT);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.LINEAR_CODE39_RETURNCHECKDIGIT);
                                    }
                                    if (I2of5VerifyCheckDigitCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.LINEAR_I2OF5_VERIFYCHECKDIGIT);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.LINEAR_I2OF5_VERIFYCHECKDIGIT);
                                    }
                                    if (I2of5ReturnCheckDigitCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.LINEAR_I2OF5_RETURNCHECKDIGIT);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.LINEAR_I2OF5_RETURNCHECKDIGIT);
                                    } 
                                    if (CodabarStartStopCodeOptionEntry == true)
                                    {
                                        _kdcBarcodeCodeOptionEntry.Enable(BarcodeOptions.CODABAR_TRANSMIT_START_STOP);
                                    }
                                    else
                                    {
                                        _kdcBarcodeCodeOptionEntry.Disable(BarcodeOptions.CODABAR_TRANSMIT_START_STOP);
                                    }
                                }
                            }
                        }

                        // Set Reading Done
                        readingDone = true;

                    }), null);

                    // Wait For Reading is Done
                    int count = 2000;
                    while (readingDone == false)
                    {
                        Thread.Sleep(100);
                        count -= 100;
                        if (count <= 0)
                            break; 
                    }
                    
                    // Set Symbology Code Option Data
                    if (_kdcBarcodeCodeOptionEntry != null)
                    {
                        _kdcReaderWrapper.kdcReader.SetBarcodeOption(_kdcBarcodeCodeOptionEntry);
                    }
                }

                // Close the Symbology Code Option Menu
                Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    // Close
                    Close();

                }), null);
            }
            catch (Exception ex)
            {
#if DEBUG
                System.Diagnostics.Debug.WriteLine("Exception ValneNex (SymbologyCodeOptionMenu) (" + "Set Symbology Code Option Menu" + ")");
#endif
                this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    MessageBox.Show(this, ex.Message, (string)Application.Current.TryFindResource("warning"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }));
            }
        }

        // Summary:
        //     Select All Code Option Menu
        private void SelectAllCodeOption(bool select)
        {
            // Set Codabar Code Option Menu Panel
            if (_kdcReaderWrapper.IsNewTypeByte == true)
            {
                _btnCodabarConcatenationOn.IsChecked = select;
                _btnCodabarConcatenationRequire.IsChecked = !(select);
                _btnCodabarConcatenationOff.IsChecked = !(select);
                _btnCodabarVerifyAndTransmitCheckDigit.IsChecked = select;
                _btnCodabarVerifyAndDoNotTransmitCheckDigit.IsChecked = select;
                _btnCodabarDoNotVerifyAndTransmitCheckDigit.IsChecked = !(select);
                _chkBoxCodabarTransmitStartStopCode.IsChecked = select;

                // Set Code39 Code Option Menu Panel
                _chkBoxCode39Append.IsChecked = select;
                _chkBoxCode39FullAscii.IsChecked = select;
                _chkBoxCode39TransmitStartStop.IsChecked = select;
                _btnCode39VerifyAndTransmitCheckDigit.IsChecked = select;
                _btnCode39VerifyAndDoNotTransmitCheckDigit.IsChecked = select;
                _btnCode39DoNotVerifyCheckDigit.IsChecked = !(select);

                // Set UPC/EAN Code Option Menu Panel
                _chkBoxUPCAVerifyCheckDigit.IsChecked = select;
                _chkBoxUPCANumberSystem.IsChecked = select;
                _chkBoxUPCA2DigitAddenda.IsChecked = select;
                _chkBoxUPCAAddendaSeparator.IsChecked = select;
                _chkBoxUPCA5DigitAddenda.IsChecked = select;
                _chkBoxUPCAAddendaRequired.IsChecked = select;
                _chkBoxUPCAExtendedCoupon.IsChecked = select;

                _chkBoxUPCEVerifyCheckDigit.IsChecked = select;
                _chkBoxUPCENumberSystem.IsChecked = select;
                _chkBoxUPCE2DigitAddenda.IsChecked = select;
                _chkBoxUPCEExpand.IsChecked = select;
                _chkBoxUPCEAddendaRequired.IsChecked = select;
                _chkBoxUPCE5DigitAddenda.IsChecked = select;
                _chkBoxUPCEAddendaSeparator.IsChecked = select;
                _chkBoxEAN8VerifyCheckDigit.IsChecked = select;
                _chkBoxEAN82DigitAddenda.IsChecked = select;
                _chkBoxEAN85DigitAddenda.IsChecked = select;
                _chkBoxEAN8AddendaRequired.IsChecked = select;
                _chkBoxEAN8AddendaSeparator.IsChecked = select;
                _chkBoxEAN13VerifyCheckDigit.IsChecked = select;
                _chkBoxEAN132DigitAddenda.IsChecked = select;
                _chkBoxEAN135DigitAddenda.IsChecked = select;
                _chkBoxEAN13AddendaRequired.IsChecked = select;
                _chkBoxEAN13AddendaSeparator.IsChecked = select;
                _chkBoxEAN13ISBNTranslate.IsChecked = select;

                // Set Interleave 2 Of 5 Code Option Menu Panel
                _btnI2OF5VerifyAndTransmitCheckDigit.IsChecked = select;
                _btnI2OF5VerifyAndDoNotTransmitCheckDigit.IsChecked = select;
                _btnI2OF5DoNotVerifyCheckDigit.IsChecked = !(select);

                // Set Code11 Code Option Menu Panel
                _btnCode11VerifyCheck2Digit.IsChecked = select;
                _btnCode11VerifyCheck1Digit.IsChecked = !(select);

                // Set Code128 Code Option Menu Panel
                _chkBoxCode128ISBTConcatenation.IsChecked = select;

                // Set Telepen Code Options Entry
                _btnTelepenAMOutput.IsChecked = select;
                _btnTelepenOriginalOutput.IsChecked = !(select);

                // Set GS1 Code Option Menu Panel
                _chkBoxGS1UPCorEAN.IsChecked = select;
                _btnGS1DatabarEmulation.IsChecked = select;
                _btnGS1128Emulation.IsChecked = select;
                _btnGS1EmulationOff.IsChecked = !(select);

                // Set MSI Code Option Menu Panel
                _chkBoxMSIVerifyAndTransmitCheckDigit.IsChecked = select;

                // Set Posi Code Option Menu Panel
                _btnAandBandLimitedAOn.IsChecked = select;
                _btnAandBandLimitedBOn.IsChecked = !(select);
                _btnAandBandOn.IsChecked = !(select);

                // Set USPS Code Option Menu Panel
                _chkBoxPostnetTransmitCheckDigit.IsChecked = select;
                _chkBoxPlanetTransmitCheckDigit.IsChecked = select;

                // Set Symbology Class Additional Options
                _chkBoxShowUPCEasUPCA.IsChecked = select;
                _chkBoxShowEAN8asEAN13.IsChecked = select;
                _chkBoxShowUPCEasEAN13.IsChecked = select;
                _chkBoxShowUPCAasEAN13.IsChecked = select;
            }
            else
            {
                // Set UPC/EAN Code Option Menu Panel
                _chkBoxEAN8asEAN13.IsChecked = select;
                _chkBoxUPCAasEAN13.IsChecked = select;
                _chkBoxUPCEasUPCA.IsChecked = select;
                _chkBoxUPCEasEAN13.IsChecked = select;
                _chkBoxEAN13ShowCheckDigit.IsChecked = select;
                _chkBoxEAN8ShowCheckDigit.IsChecked = select;
                _chkBoxUPCAShowCheckDigit.IsChecked = select;
                _chkBoxUPCEShowCheckDigit.IsChecked = select;

                // Set Code39 Code Option Menu Panel
                _chkBoxCode39VerifyCheckDigit.IsChecked = select;
                _chkBoxCode39ReturnCheckDigit.IsChecked = select;

                // Set Interleave 2 Of 5 Code Option Menu Panel
                _chkBoxI2of5VerifyCheckDigit.IsChecked = select;
                _chkBoxI2of5ReturnCheckDigit.IsChecked = select;

                // Set Codabar Code Option Menu Panel
                _chkBoxCodabarStartStop.IsChecked = select;
            }
        }

        // Summary:
        //     Show Progress with Work Function
        private void ShowProgressWithAction(String text, Action<ProgressWindow> action)
        {
            ProgressWindow window = new ProgressWindow() { Text = text };
            window.Loaded += (w, args) =>
            {
                ProgressWindow pw = (ProgressWindow)w;

                // Create New Background Worker
                BackgroundWorker backgroundWorker = new BackgroundWorker();
                backgroundWorker.DoWork += (s, workerArgs) =>
                {
                    action(pw);
                };
                
                // Register background Worker Completed
                backgroundWorker.RunWorkerCompleted += (s, workerArgs) =>
                {
                    pw.Done = true;
                    pw.Close();
                };
                backgroundWorker.RunWorkerAsync();
            };
            window.Owner = Application.Current.MainWindow;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.ShowDialog();
        }

        // Summary:
        //     On Click Event Function
        private void _btnOKCodeOptions_Click(object sender, RoutedEventArgs e)
        {
            // Showing Progress Window with Background Task
            ShowProgressWithAction("Symbology Code Option settings being updated...", (window =>
            {
                // Set Symbology Code Option Menu
                SetSymbologyCodeOptionMenu();

            }));
        }

        // Summary:
        //     On Click Event Function
        private void _btnSelectAllCodeOption_Click(object sender, RoutedEventArgs e)
        {          
            // Select All Code Option Menu
            SelectAllCodeOption(true);
        }

        // Summary:
        //     On Click Event Function
        private void _btnDeselectAllCodeOption_Click(object sender, RoutedEventArgs e)
        {
            // Deselect All Code Option Menu
            SelectAllCodeOption(false);
        }

        // Summary:
        //     On Click Event Function
        private void _btnCancelCodeOptions_Click(object sender, RoutedEventArgs e)
        {
            // Close
            Close();
        }
    }
}
