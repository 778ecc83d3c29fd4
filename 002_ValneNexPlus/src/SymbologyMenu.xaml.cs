/*
 * Lets the user view and change which barcode symbologies a connected reader decodes, using one of
 * two layouts chosen by the wrapper's IsNewTypeByte flag. ShowDialog(owner, wrapper) must be used
 * so the shared _kdcReaderWrapper field is set before Loaded fires. On load a background worker
 * behind a modal ProgressWindow reads the reader's settings, then queues a UI update that clears
 * every control and ticks the reported symbologies. Saving reverses the path: the worker blocks on
 * Dispatcher.Invoke while the controls are turned into a new KDCSymbology, sends it with
 * SetSymbology and queues Close. Controls are matched to symbologies purely by comparing each
 * control's Name with the symbology's string form, so XAML names and symbology values must stay
 * aligned.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using ElnoTra.KDC.SDK;
using ValneNex.Common;

namespace ValneNex
{
    /// <summary>
    /// Interaction logic for SymbologyMenu.xaml
    /// </summary>
    public partial class SymbologyMenu : Window
    {
        /// <summary>
        /// Reader wrapper used by the worker-thread methods and the UI handlers alike; set by
        /// ShowDialog(owner, wrapper) and cleared on Closing. Its IsNewTypeByte flag picks the
        /// layout and code path everywhere in this class: true selects the HHP grid with the
        /// OCR/MRZ groups, false the two-column grid with underscore-prefixed names.
        /// </summary>
        private KDCReaderWrapper _kdcReaderWrapper = null;

        public SymbologyMenu()
        {
            // Handlers are attached before InitializeComponent runs; the Loaded handler is what
            // starts reading the reader's current settings.
            Loaded += SymbologyMenu_Loaded;
            this.Closing += SymbologyMenu_Closing;
            InitializeComponent();
            // The window is its own binding source, so XAML bindings resolve against members of
            // this class.
            this.DataContext = this;
        }

        private void SymbologyMenu_Loaded(object sender, RoutedEventArgs e)
        {
            // ShowProgressWithAction blocks here until the worker finishes and the progress window
            // closes. The UI update that GetSymbologyMenu queues with BeginInvoke may still be
            // pending at that point.
            ShowProgressWithAction("Getting Barcode Symbology settings...", (window) =>
            {
                GetSymbologyMenu();
            });
        }

        private void SymbologyMenu_Closing(object sender, CancelEventArgs e)
        {
            // Drops this window's reference to the wrapper when it closes; the next
            // ShowDialog(owner, wrapper) call sets it again.
            _kdcReaderWrapper = null;
        }

        /// <summary>
        /// Shows dialog
        /// </summary>
        public void ShowDialog(Window owner, KDCReaderWrapper kdcReaderWrapper)
        {
            // Makes the calling window the owner of this modal dialog.
            Owner = owner;

            // kdcReaderWrapper must not be null: the next line reads IsNewTypeByte from it before
            // the dialog is shown.
            _kdcReaderWrapper = kdcReaderWrapper as KDCReaderWrapper;
            // The layout is chosen before the window appears so only the grid for this reader type
            // shows while settings load; GetSymbologyMenu applies the same choice again on the UI
            // thread. The OCR and MRZ groups start collapsed because the reader's MRZ mode is not
            // known yet.
            _gridSetBarcodeMenuHHP.IsEnabled = _kdcReaderWrapper.IsNewTypeByte;
            _gridSetBarcodeMenuHHP.Visibility = _kdcReaderWrapper.IsNewTypeByte ? Visibility.Visible : Visibility.Collapsed;
            _gridSetBarcodeMenu.IsEnabled = _kdcReaderWrapper.IsNewTypeByte == false;
            _gridSetBarcodeMenu.Visibility = _kdcReaderWrapper.IsNewTypeByte ? Visibility.Collapsed : Visibility.Visible;
            _grpOcrSymbology.Visibility = Visibility.Collapsed;
            _grpMrzSymbology.Visibility = Visibility.Collapsed;

            // Blocks until the dialog closes; Loaded fires during this call and starts the read.
            base.ShowDialog();
        }

        /// <summary>
        /// Gets reader barcode symbology settings
        /// </summary>
        private void GetSymbologyMenu()
        {
            // Runs on the progress window's worker thread. Reads the symbology selection, the
            // PDF417 flag (older type only) and the MRZ mode (HHP type only), then queues one UI
            // update. If kdcReader is null or not connected, nothing is queued and the controls
            // keep their XAML state. A null _kdcReaderWrapper throws here and is handled by the
            // catch below.
            try
            {
                if (_kdcReaderWrapper.kdcReader != null)
                {
                    if (_kdcReaderWrapper.kdcReader.IsConnected() == true)
                    {
                        KDCSymbology kdcSymbology = null;
                        Boolean isPDF417Enabled = false;

                        // GetSymbology returns the reader's current selection; ReadSymbologiesHHP
                        // or ReadSymbologies later walk its GetSelectedSymbology list to tick
                        // boxes.
                        kdcSymbology = _kdcReaderWrapper.kdcReader.GetSymbology();

                        // For the HHP type the flag stays false; only ReadSymbologies uses it, to
                        // enable or grey out the _PDF417 box.
                        if (_kdcReaderWrapper.IsNewTypeByte == false)
                            isPDF417Enabled = _kdcReaderWrapper.kdcReader.IsPDF417Enabled();

                        // Read here, not on the UI thread, where a reader error would escape the catch below
                        MRZMode mrzMode = _kdcReaderWrapper.IsNewTypeByte ? _kdcReaderWrapper.kdcReader.GetMRZMode() : default(MRZMode);

                        {
                            // BeginInvoke queues the update and returns at once, so the captured
                            // locals kdcSymbology, isPDF417Enabled and mrzMode are read later on
                            // the UI thread. An exception thrown inside this delegate is raised on
                            // the UI thread, not caught by the try around it.
                            this.Dispatcher.BeginInvoke((Action)(() =>
                            {
                                // Resets the checked state of the four select-all and deselect-all
                                // buttons so every fresh read starts with none of them shown as
                                // checked.
                                _btnSelectAllSymbologiesHHP.IsChecked = false;
                                _btnDeselectAllSymbologiesHHP.IsChecked = false;
                                _btnSelectAllSymbologies.IsChecked = false;
                                _btnDeselectAllSymbologies.IsChecked = false;

                                if (_kdcReaderWrapper.IsNewTypeByte)
                                {
                                    _gridSetBarcodeMenu.IsEnabled = false;
                                    _gridSetBarcodeMenu.Visibility = Visibility.Collapsed;
                                    _gridSetBarcodeMenuHHP.IsEnabled = true;
                                    _gridSetBarcodeMenuHHP.Visibility = Visibility.Visible;
                                    // Shows at most one of the two groups: the OCR group for
                                    // MRZ_MODE_OCR, the MRZ group for MRZ_MODE_MRZ, neither for
                                    // any other mode. SelectAllSymbologiesHHP, ReadSymbologiesHHP
                                    // and SetSymbologiesHHP all branch on these IsEnabled values,
                                    // so they must be set before the two calls below.
                                    _grpOcrSymbology.IsEnabled = mrzMode == MRZMode.MRZ_MODE_OCR;
                                    _grpOcrSymbology.Visibility = mrzMode == MRZMode.MRZ_MODE_OCR ? Visibility.Visible : Visibility.Collapsed;
                                    _grpMrzSymbology.IsEnabled = mrzMode == MRZMode.MRZ_MODE_MRZ;
                                    _grpMrzSymbology.Visibility = mrzMode == MRZMode.MRZ_MODE_MRZ ? Visibility.Visible : Visibility.Collapsed;

                                    // Clearing first is required because ReadSymbologiesHHP only
                                    // ever checks controls, never unchecks them. With the OCR
                                    // group enabled this clear leaves OCR_OFF as the one checked
                                    // OCR button.
                                    SelectAllSymbologiesHHP(false);
                                    ReadSymbologiesHHP(kdcSymbology);
                                }
                                else
                                {
                                    _gridSetBarcodeMenuHHP.IsEnabled = false;
                                    _gridSetBarcodeMenuHHP.Visibility = Visibility.Collapsed;
                                    _gridSetBarcodeMenu.IsEnabled = true;
                                    _gridSetBarcodeMenu.Visibility = Visibility.Visible;

                                    // Same clear-then-tick order for the older layout;
                                    // ReadSymbologies also sets _PDF417.IsEnabled from the flag
                                    // read above.
                                    SelectAllSymbologies(false);
                                    ReadSymbologies(kdcSymbology, isPDF417Enabled);
                                }
                            }));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The reader error is shown as a warning box titled with the application's
                // "warning" resource, then the dialog is closed, since no settings were loaded to
                // edit.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    MessageBox.Show(this, ex.Message, (string)Application.Current.TryFindResource("warning"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    Close();
                }));
            }
        }

        /// <summary>
        /// Sets barcode symbologies
        /// </summary>
        private void SetSymbologiesHHP()
        {
            // Runs on the progress window's worker thread. Builds a new KDCSymbology from the
            // controls on the UI thread, writes it to the reader and queues Close. When kdcReader
            // is null or disconnected nothing is written but the dialog still closes. On an
            // exception the message is shown and the dialog stays open, so the user can try again
            // or cancel.
            try
            {
                if (_kdcReaderWrapper.kdcReader != null)
                {
                    if (_kdcReaderWrapper.kdcReader.IsConnected() == true)
                    {
                        Boolean readingDone = false;
                        KDCSymbology kdcSymbology = null;

                        // Controls may only be read on the UI thread, so the whole walk runs
                        // inside Dispatcher.Invoke, which returns only after the delegate has
                        // finished; kdcSymbology is assigned inside and used after the call.
                        this.Dispatcher.Invoke((Action)(() =>
                        {
                            CheckBox cb = null;
                            RadioButton rb = null;
                            Boolean found = false;
                            
                            kdcSymbology = new KDCSymbology();

                            // Each available symbology is looked up in a fixed order: 1D left, 1D
                            // right, 2D left, 2D right, postal left, postal right, then the OCR or
                            // MRZ group. The first control whose Name equals the symbology's
                            // string form decides Enable or Disable, and found skips the remaining
                            // panels. Example: a box sitting in 2D right is reached after three
                            // panels with no match. A symbology with no matching control gets
                            // neither call.
                            foreach (Symbology symbology in kdcSymbology.GetAvailableSymbology())
                            {
                                found = false;

                                for (int i = 0; i < _1DSymbologyLeft.Children.Count; i++)
                                {
                                    // Every child of these panels must be a CheckBox: for any
                                    // other control `as` yields null, the Name access throws, and
                                    // the exception leaves Invoke and reaches the outer catch.
                                    cb = _1DSymbologyLeft.Children[i] as CheckBox;

                                    if (cb.Name == symbology.ToString())
                                    {
                                        found = true;

                                        // IsChecked.Value throws when the state is null, so these
                                        // boxes must stay two-state.
                                        if (cb.IsChecked.Value.Equals(true))
                                            kdcSymbology.Enable(symbology);
                                        else
                                            kdcSymbology.Disable(symbology);

                                        break;
                                    }
                                }

                                if (!found)
                                {
                                    for (int i = 0; i < _1DSymbologyRight.Children.Count; i++)
                                    {
                                        cb = _1DSymbologyRight.Children[i] as CheckBox;

                                        if (cb.Name == symbology.ToString())
                                        {
                                            found = true;

                                            if (cb.IsChecked.Value.Equals(true))
                                                kdcSymbology.Enable(symbology);
                                            else
                                                kdcSymbology.Disable(symbology);

                                            break;
                                        }
                                    }
                                }

                                if (!found)
                                {
                                    for (int i = 0; i < _2DSymbologyLeft.Children.Count; i++)
                                    {
                                        cb = _2DSymbologyLeft.Children[i] as CheckBox;

                                        if (cb.Name == symbology.ToString())
                                        {
                                            found = true;

                                            if (cb.IsChecked.Value.Equals(true))
                                                kdcSymbology.Enable(symbology);
                                            else
                                                kdcSymbology.Disable(symbology);

                                            break;
                                        }
                                    }
                                }

                                if (!found)
                                {
                                    for (int i = 0; i < _2DSymbologyRight.Children.Count; i++)
                                    {
                                        cb = _2DSymbologyRight.Children[i] as CheckBox;

                                        if (cb.Name == symbology.ToString())
                                        {
                                            found = true;

                                            if (cb.IsChecked.Value.Equals(true))
                                                kdcSymbology.Enable(symbology);
                                            else
                                                kdcSymbology.Disable(symbology);

                                            break;
                                        }
                                    }
                                }

                                if (!found)
                                {
                                    for (int i = 0; i < _postalCodeLeft.Children.Count; i++)
                                    {
                                        cb = _postalCodeLeft.Children[i] as CheckBox;

                                        if (cb.Name == symbology.ToString())
                                        {
                                            found = true;

                                            if (cb.IsChecked.Value.Equals(true))
                                                kdcSymbology.Enable(symbology);
                                            else
                                                kdcSymbology.Disable(symbology);

                                            break;
                                        }
                                    }
                                }

                                if (!found)
                                {
                                    for (int i = 0; i < _postalCodeRight.Children.Count; i++)
                                    {
                                        cb = _postalCodeRight.Children[i] as CheckBox;

                                        if (cb.Name == symbology.ToString())
                                        {
                                            found = true;

                                            if (cb.IsChecked.Value.Equals(true))
                                                kdcSymbology.Enable(symbology);
                                            else
                                                kdcSymbology.Disable(symbology);

                                            break;
                                        }
                                    }
                                }

                                if (!found)
                                {
                                    // Only the group made visible from the MRZ mode is consulted;
                                    // symbologies that belong to the hidden group get neither
                                    // Enable nor Disable.
                                    if (_grpOcrSymbology.IsEnabled)
                                    {
                                        // Each OCR radio button maps to one symbology: the checked
                                        // button enables its symbology, every unchecked one
                                        // disables its own.
                                        for (int i = 0; i < _ocr.Children.Count; i++)
                                        {
                                            rb = _ocr.Children[i] as RadioButton;

                                            if (rb.Name == symbology.ToString())
                                            {
                                                found = true;

                                                if (rb.IsChecked.Value.Equals(true))
                                                    kdcSymbology.Enable(symbology);
                                                else
                                                    kdcSymbology.Disable(symbology);

                                                break;
                                            }
                                        }
                                    }
                                    else if (_grpMrzSymbology.IsEnabled)
                                    {
                                        // The single MRZ box is compared directly rather than
                                        // through a loop.
                                        if (MRZ.Name == symbology.ToString())
                                        {
                                            found = true;

                                            if (MRZ.IsChecked.Value.Equals(true))
                                                kdcSymbology.Enable(symbology);
                                            else
                                                kdcSymbology.Disable(symbology);
                                        }
                                    }
                                }
                            }

                            readingDone = true;
                        }));

                        // Polls readingDone every 100 ms for at most 2000 ms (20 sleeps), then
                        // carries on whether or not it was set.
                        Int32 waitingTime = 2000;
                        while (readingDone == false)
                        {
                            Thread.Sleep(100);
                            waitingTime -= 100;

                            if (waitingTime <= 0)
                                break;
                        }

                        // kdcSymbology is null only if the Invoke delegate never reached its first
                        // assignment; otherwise the whole selection goes to the reader in one
                        // SetSymbology call.
                        if (kdcSymbology != null)
                        {
                            _kdcReaderWrapper.kdcReader.SetSymbology(kdcSymbology);
                        }
                    }
                }

                // Close is queued to the UI thread because this method runs on the worker; it is
                // reached after a write and also when the reader was null or disconnected.
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    Close();
                }));
            }
            catch (Exception ex)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    MessageBox.Show(this, ex.Message, (string)Application.Current.TryFindResource("warning"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }));
            }
        }

        /// <summary>
        /// Older-layout counterpart of SetSymbologiesHHP with the same Invoke, poll, SetSymbology
        /// and Close sequence, but only two panels are searched and no OCR or MRZ group is
        /// involved.
        /// </summary>
        private void SetSymbologies()
        {
            try
            {
                if (_kdcReaderWrapper.kdcReader != null)
                {
                    if (_kdcReaderWrapper.kdcReader.IsConnected() == true)
                    {
                        Boolean readingDone = false;
                        KDCSymbology kdcSymbology = null;

                        this.Dispatcher.Invoke((Action)(() =>
                        {
                            CheckBox cb = null;
                            Boolean found = false;
                            
                            kdcSymbology = new KDCSymbology();

                            foreach (Symbology symbology in kdcSymbology.GetAvailableSymbology())
                            {
                                found = false;

                                for (int i = 0; i < _setBarcodeMenuLeft.Children.Count; i++)
                                {
                                    cb = _setBarcodeMenuLeft.Children[i] as CheckBox;

                                    // Names in this layout carry a leading underscore: a symbology
                                    // whose string form is PDF417 matches the box _PDF417.
                                    if (cb.Name == "_" + symbology.ToString())
                                    {
                                        found = true;

                                        if (cb.IsChecked.Value.Equals(true))
                                            kdcSymbology.Enable(symbology);
                                        else
                                            kdcSymbology.Disable(symbology);

                                        break;
                                    }
                                }

                                if (!found)
                                {
                                    for (int i = 0; i < _setBarcodeMenuRight.Children.Count; i++)
                                    {
                                        cb = _setBarcodeMenuRight.Children[i] as CheckBox;

                                        if (cb.Name == "_" + symbology.ToString())
                                        {
                                            found = true;

                                            if (cb.IsChecked.Value.Equals(true))
                                                kdcSymbology.Enable(symbology);
                                            else
                                                kdcSymbology.Disable(symbology);

                                            break;
                                        }
                                    }
                                }
                            }

                            readingDone = true;
                        }));

                        Int32 waitingTime = 2000;
                        while (readingDone == false)
                        {
                            Thread.Sleep(100);
                            waitingTime -= 100;

                            if (waitingTime <= 0)
                                break;
                        }

                        if (kdcSymbology != null)
                        {
                            _kdcReaderWrapper.kdcReader.SetSymbology(kdcSymbology);
                        }
                    }
                }

                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    Close();
                }));
            }
            catch (Exception ex)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    MessageBox.Show(this, ex.Message, (string)Application.Current.TryFindResource("warning"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }));
            }
        }

        /// <summary>
        /// Selects or deselecs all symbologies
        /// </summary>
        private void SelectAllSymbologiesHHP(Boolean select)
        {
            // Sets every box in the six HHP panels to select, then the visible OCR or MRZ group. A
            // child that is not a CheckBox makes the cast throw, and the empty catch silently
            // skips every loop after it.
            try
            {
                for (int i = 0; i < _1DSymbologyLeft.Children.Count; i++)
                {
                    ((CheckBox)_1DSymbologyLeft.Children[i]).IsChecked = select;
                }

                for (int i = 0; i < _1DSymbologyRight.Children.Count; i++)
                {
                    ((CheckBox)_1DSymbologyRight.Children[i]).IsChecked = select;
                }

                for (int i = 0; i < _2DSymbologyLeft.Children.Count; i++)
                {
                    ((CheckBox)_2DSymbologyLeft.Children[i]).IsChecked = select;
                }

                for (int i = 0; i < _2DSymbologyRight.Children.Count; i++)
                {
                    ((CheckBox)_2DSymbologyRight.Children[i]).IsChecked = select;
                }

                for (int i = 0; i < _postalCodeLeft.Children.Count; i++)
                {
                    ((CheckBox)_postalCodeLeft.Children[i]).IsChecked = select;
                }

                for (int i = 0; i < _postalCodeRight.Children.Count; i++)
                {
                    ((CheckBox)_postalCodeRight.Children[i]).IsChecked = select;
                }

                if (_grpOcrSymbology.IsEnabled)
                {
                    // With select true OCR_A ends up the only checked OCR option; with false only
                    // OCR_OFF is checked. The other four options are cleared in both cases.
                    OCR_OFF.IsChecked = !select;
                    OCR_B.IsChecked = false;
                    OCR_SEMI_FONT.IsChecked = false;
                    OCR_A.IsChecked = select;
                    OCR_US_CURRENCY.IsChecked = false;
                    OCR_MICR_E13B.IsChecked = false;
                }
                else if (_grpMrzSymbology.IsEnabled)
                {
                    // The MRZ box simply follows select.
                    MRZ.IsChecked = select;
                }
            }
            catch (Exception)
            {
            }
        }

        private void SelectAllSymbologies(Boolean select)
        {
            // Every box in the left panel follows select; in the right panel only enabled boxes
            // do, so a disabled one keeps its state. ReadSymbologies disables _PDF417 when the
            // reader reports PDF417 off.
            try
            {
                for (int i = 0; i < _setBarcodeMenuLeft.Children.Count; i++)
                {
                    ((CheckBox)_setBarcodeMenuLeft.Children[i]).IsChecked = select;
                }

                for (int i = 0; i < _setBarcodeMenuRight.Children.Count; i++)
                {
                    if (((CheckBox)_setBarcodeMenuRight.Children[i]).IsEnabled == true)
                        ((CheckBox)_setBarcodeMenuRight.Children[i]).IsChecked = select;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reads reader symbologies and update dialog accordingly
        /// </summary>
        private void ReadSymbologiesHHP(KDCSymbology kdcSymbology)
        {
            // Ticks the control for each symbology in the reader's GetSelectedSymbology list,
            // searching panels in the same order as SetSymbologiesHHP. It never unchecks, so the
            // caller clears everything first. Selected symbologies without a matching control are
            // ignored, and any exception ends the walk silently with only part of the controls
            // ticked.
            try
            {
                if (kdcSymbology != null)
                {
                    CheckBox cb = null;
                    RadioButton rb = null;
                    Boolean found = false;

                    foreach (Symbology symbology in kdcSymbology.GetSelectedSymbology())
                    {
                        found = false;

                        for (int i = 0; i < _1DSymbologyLeft.Children.Count; i++)
                        {
                            cb = _1DSymbologyLeft.Children[i] as CheckBox;

                            if (cb.Name == symbology.ToString())
                            {
                                found = true;
                                cb.IsChecked = true;
                                break;
                            }
                        }

                        if (!found)
                        {
                            for (int i = 0; i < _1DSymbologyRight.Children.Count; i++)
                            {
                                cb = _1DSymbologyRight.Children[i] as CheckBox;

                                if (cb.Name == symbology.ToString())
                                {
                                    found = true;
                                    cb.IsChecked = true;
                                    break;
                                }
                            }
                        }

                        if (!found)
                        {
                            for (int i = 0; i < _2DSymbologyLeft.Children.Count; i++)
                            {
                                cb = _2DSymbologyLeft.Children[i] as CheckBox;

                                if (cb.Name == symbology.ToString())
                                {
                                    // The HANXIN_CODE box is enabled only when the wrapper's
                                    // IsHanXinEnabled is true, and this runs only when the reader
                                    // reports that symbology as selected. When it is false,
                                    // `continue` moves to the next child without checking the box
                                    // and found stays false, so the later panels are searched for
                                    // the same name. Traced: reader reports HANXIN_CODE selected
                                    // and IsHanXinEnabled is false, so the box is greyed and
                                    // unchecked, and a later save sends Disable for it.
                                    if(cb.Name == "HANXIN_CODE")
                                    { 
                                        cb.IsEnabled = _kdcReaderWrapper.IsHanXinEnabled;

                                        if (!_kdcReaderWrapper.IsHanXinEnabled)
                                            continue;
                                    }

                                    found = true;
                                    cb.IsChecked = true;
                                    break;
                                }
                            }
                        }

                        if (!found)
                        {
                            for (int i = 0; i < _2DSymbologyRight.Children.Count; i++)
                            {
                                cb = _2DSymbologyRight.Children[i] as CheckBox;

                                if (cb.Name == symbology.ToString())
                                {
                                    found = true;
                                    cb.IsChecked = true;
                                    break;
                                }
                            }
                        }

                        if (!found)
                        {
                            for (int i = 0; i < _postalCodeLeft.Children.Count; i++)
                            {
                                cb = _postalCodeLeft.Children[i] as CheckBox;

                                if (cb.Name == symbology.ToString())
                                {
                                    found = true;
                                    cb.IsChecked = true;
                                    break;
                                }
                            }
                        }

                        if (!found)
                        {
                            for (int i = 0; i < _postalCodeRight.Children.Count; i++)
                            {
                                cb = _postalCodeRight.Children[i] as CheckBox;

                                if (cb.Name == symbology.ToString())
                                {
                                    found = true;
                                    cb.IsChecked = true;
                                    break;
                                }
                            }
                        }

                        // As in SetSymbologiesHHP, only the group enabled for the current MRZ mode
                        // can receive a tick.
                        if (!found)
                        {
                            if (_grpOcrSymbology.IsEnabled)
                            {
                                for (int i = 0; i < _ocr.Children.Count; i++)
                                {
                                    rb = _ocr.Children[i] as RadioButton;

                                    if (rb.Name == symbology.ToString())
                                    {
                                        found = true;
                                        rb.IsChecked = true;
                                        break;
                                    }
                                }
                            }
                            else if (_grpMrzSymbology.IsEnabled)
                            {
                                if (MRZ.Name == symbology.ToString() )
                                {
                                    found = true;
                                    MRZ.IsChecked = true;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Older-layout counterpart of ReadSymbologiesHHP: ticks boxes in the two panels by their
        /// underscore-prefixed names, only ever checking them, after SelectAllSymbologies(false)
        /// has cleared them.
        /// </summary>
        private void ReadSymbologies(KDCSymbology kdcSymbology, Boolean isPDF417Enabled)
        {
            try
            {
                if (kdcSymbology != null)
                {
                    CheckBox cb = null;
                    Boolean found = false;
                    
                    foreach (Symbology symbology in kdcSymbology.GetSelectedSymbology())
                    {
                        found = false;

                        for (int i = 0; i < _setBarcodeMenuLeft.Children.Count; i++)
                        {
                            cb = _setBarcodeMenuLeft.Children[i] as CheckBox;

                            if (cb.Name == "_" + symbology.ToString())
                            {
                                found = true;
                                cb.IsChecked = true;
                                break;
                            }
                        }

                        if (!found)
                        {
                            for (int i = 0; i < _setBarcodeMenuRight.Children.Count; i++)
                            {
                                cb = _setBarcodeMenuRight.Children[i] as CheckBox;

                                if (cb.Name == "_" + symbology.ToString())
                                {
                                    found = true;
                                    cb.IsChecked = true;
                                    break;
                                }
                            }
                        }
                    }
                }
                
                // Runs even when kdcSymbology is null; a false flag greys out the _PDF417 box.
                _PDF417.IsEnabled = isPDF417Enabled;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Shows modal progress window with worker thread and action
        /// </summary>
        private void ShowProgressWithAction(string text, Action<ProgressWindow> action)
        {
            // Shows a modal ProgressWindow centred on the application's main window. When it
            // loads, a BackgroundWorker runs the action off the UI thread. ShowDialog blocks the
            // calling handler until the worker completes and closes the window, so callers
            // continue only after the action has finished.
            var pw = new ProgressWindow { Text = text };
            pw.Loaded += (w, args) =>
            {
                // The sender is the progress window itself; the action receives that instance.
                var _pw = (ProgressWindow)w;
                var bw = new BackgroundWorker();
                bw.DoWork += (s, workerArgs) =>
                {
                    action(_pw);
                };
                bw.RunWorkerCompleted += (s, workerArgs) =>
                {
                    // RunWorkerCompleted is raised on the UI thread because the worker was started
                    // there, so the progress window can be closed directly. Done is set before
                    // Close.
                    _pw.Done = true;
                    _pw.Close();
                };
                bw.RunWorkerAsync();
            };
            // The owner is the main window, not this dialog, so the progress window centres on the
            // main window.
            pw.Owner = Application.Current.MainWindow;
            pw.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            pw.ShowDialog();
        }

        /// <summary>
        /// Select all symbologies event (HHP)
        /// </summary>
        private void _btnSelectAllSymbologiesHHP_Click(object sender, RoutedEventArgs e)
        {
            // Only changes the controls; nothing reaches the reader until Save is clicked.
            SelectAllSymbologiesHHP(true);
        }

        /// <summary>
        /// Deselect all symbologies event (HHP)
        /// </summary>
        private void _btnDeselectAllSymbologiesHHP_Click(object sender, RoutedEventArgs e)
        {
            SelectAllSymbologiesHHP(false);
        }

        /// <summary>
        /// Update the setting to the reader (HHP)
        /// </summary>
        private void _btnSaveSetBarcodesHHP_Click(object sender, RoutedEventArgs e)
        {
            // The save runs on the worker because SetSymbologiesHHP blocks on Dispatcher.Invoke to
            // read the controls; that method closes the dialog itself when it finishes without an
            // exception.
            ShowProgressWithAction("Barcode Symbologies HHP settings being updated...", (window) =>
            {
                SetSymbologiesHHP();
            });
        }

        /// <summary>
        /// Cancel button click event (HHP)
        /// </summary>
        private void _btnCancelSetBarcodesHHP_Click(object sender, RoutedEventArgs e)
        {
            // Closes without writing, so any box changes are discarded.
            Close();
        }

        /// <summary>
        /// Select all symbologies event
        /// </summary>
        private void _btnSelectAllSymbologies_Click(object sender, RoutedEventArgs e)
        {
            // Right-panel boxes that are disabled are left as they are.
            SelectAllSymbologies(true);
        }

        /// <summary>
        /// Deselect all symbologies event
        /// </summary>
        private void _btnDeselectAllSymbologies_Click(object sender, RoutedEventArgs e)
        {
            SelectAllSymbologies(false);
        }

        /// <summary>
        /// Update the setting to the reader
        /// </summary>
        private void _btnSaveSetBarcodes_Click(object sender, RoutedEventArgs e)
        {
            // Same worker-based save as the HHP button, using the two-panel layout's
            // SetSymbologies.
            ShowProgressWithAction("Barcode Symbologies settings being updated...", (window) =>
            {
                SetSymbologies();
            });
        }

        /// <summary>
        /// Cancel button click event
        /// </summary>
        private void _btnCancelSetBarcodes_Click(object sender, RoutedEventArgs e)
        {
            // Closes without sending anything to the reader.
            Close();
        }
    }
}
