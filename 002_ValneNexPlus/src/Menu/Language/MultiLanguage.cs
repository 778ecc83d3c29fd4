/*
 * Builds byte tables of short menu labels for several languages and hands out two font tables read
 * from embedded resources. Each language property passes its string array and an encoding to
 * Transform. Transform encodes every label, pads each one with zeros to a 16-byte boundary, and
 * then zero-fills the whole table up to TEXT_SIZE. The text properties build a fresh array on
 * every read. The font properties return arrays that are loaded once, during type initialization,
 * by LoadFont. Outside the class, the instance members are reached only through the static
 * Instance, because the constructor is private.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;


namespace ValneNex.Menu.Language
{
    /// <summary>
    /// Has no default access modifier, so it is internal. No code in the class writes to the string
    /// arrays or the font arrays after they are set up. Reading the same text property twice
    /// therefore gives equal bytes each time.
    /// </summary>
    class MultiLanguage
    {
        /// <summary>
        /// Target length of every text table: 12288 bytes. Transform appends zeros until its output
        /// reaches this length. For example, a table whose padded entries take 5000 bytes comes
        /// back as those 5000 bytes followed by 7288 zeros.
        /// </summary>
        private const uint TEXT_SIZE = 1024 * 12; //24*512byte
        private const uint KANJI_FONT_SIZE = 0x36e60;
        /// <summary>
        /// This array is static, unlike the English, Italian, Spanish and Japanese tables, which
        /// are instance fields. Both kinds are used only through Transform. It is encoded with
        /// ISO-8859-1, where an accented letter such as the î in Rafraîchir is one byte. So each
        /// entry's byte length equals its character count, and its padded size follows from that
        /// count alone.
        /// </summary>
        static readonly string[] FRENCH_TEXT =
        {
"         Sortie    ","         V0.3      ","         Reset     ","       Annuler     ","      Rafraîchir   ",
};
        /// <summary>
        /// This array has no entries, so Transform's per-entry loop never runs. The only output is
        /// the final zero fill, and Korean yields 12288 zero bytes whatever the encoding.
        /// </summary>
        static readonly string[] KOREAN_TEXT =
{
};
        /// <summary>
        /// Entries are encoded in array order, and each starts on a 16-byte boundary, so an entry's
        /// position here fixes its offset in the output. Inserting or removing an entry moves every
        /// later one by that entry's padded size. Leading and trailing spaces are part of each
        /// label and are encoded as bytes. For example, "         Exit" is 9 spaces plus 4 letters:
        /// 13 ASCII bytes plus 3 zero bytes. The final empty string adds no bytes.
        /// </summary>
        readonly string[] ENGLISH_TEXT =
        {
            "         Exit", "         V0.3", "        Reset", "       Cancel", "      Refresh",
            "     KT      ", "     No      ", "     Top Menu", "     Yes     ", "    Clear All", "    Exit Menu",
            "    Scan     ", "   Barcode   ", "   Invalid   ", "   Yes & Exit", "   Yes & Save",
            "  No data !!!", "  PASSWORD   ", "  Save & Exit", " 3DES        ", " AES         ", " Alt+Numpad  ", " Application ", " Barcode only", " Beep Warning", " CR          ",
            " CR + LF     ", " Config      ", " ConnectingTo", " Continuous  ", " Data        ", " Data only   ", " DataTime    ", " DataTimeType", " DataType    ", " Disabled    ", " Down Arrow  ", " Eco         ", " Enabled     ", " Encrypted   ", " Enhanced    ", " Erase       ",
            " Extra Long  ", " French      ", " GPS Data    ", " German      ", " Graphic     ", " HID         ", " HID iOS     ", " HID normal  ", " HTTP GET    ", " HTTP POST   ", " High        ", " In Prefix   ", " In Suffix   ", " Interval    ", " Is Ready    ", " Italian     ", " Japanese    ", " Korean      ",
            " LF          ", " Left Arrow  ", " Long        ", " Low         ", " MFi(iPhone) ", " Maximum     ", " Medium      ", " MemoryStatus", " Mobile      ", " Narrow      ", " No          ", " No add data ", " None        ", " Normal      ", " Onetime     ", " PWR OFF Time", " PWR On Time ", " Packet data ", " Power Save  ", " RSA         ", " Recent data ",
            " ReplaceTo | ", " Reread Delay", " Right Arrow ", " SPP         ", " SPP 2.0     ", " SPP N.C     ", " SavIfNotSent", " Save If Sent", " Select      ", " Short       ", " Spanish     ", " Store only  ", " Stored      ", " TCP         ", " Tab         ", " Time&Battery", " Type&Battery", " Type&Time   ", " UDP         ", " US(English) ", " USB Disk    ", " USB HID     ", " USB Serial  ", " Up Arrow    ", " W&S Always  ", " Wedge only  ", " Wide        ", " Window      ", " Yes         ",
            " ^+Character ", " records", "1D Symbology ", "1D Symbols   ", "1st Options  ", "2D Symbology ", "2bytes 2Dcode", "2nd Options  ", "3secs to exit", "ACK Timeout  ",
            "AIM ID       ", "AP           ", "Acquire Test ", "Acquire Time ", "AcquireGPS   ", "Acquired...  ", "Acquiring... ", "Action       ", "Activating...", "Add Data     ", "Add Item     ", "Age Default  ", "Age Verify   ", "Aim & Release", "All OPC Data ", "Already      ", "And Reset?   ", "App. Data    ", "Application  ", "Asset Number ",
            "Auto Connect ", "Auto Disconn.", "Auto Erase   ", "Auto Exit    ", "Auto HID     ", "Auto Pairing ", "Auto Power On", "Auto PowerOff", "Auto Trigger ", "AutoReconnect", "Available..  ", "BCR Mode     ", "BT Config    ", "BT Registry  ", "BT Service   ", "BT Toggle    ", "BT connected ", "BTAP         ", "BTAP List    ", "BTID         ", "BTID LIAC    ", "Barcode      ", "Barcode !!!  ", "Barcode Mode ", "Barcode Type ", "Barcodes are ", "Batch Code   ", "Batch Number ", "Batch data   ", "Battery      ", "Beep Alert   ", "Beep On Scan ", "Beep Sound   ", "Beep Volume  ", "BeepOnConnect", "BeepOnMSRRead", "Bitmap", "Block Postal ", "Bluetooth", "Breadscrumb  ", "Brightness   ", "Buffer full!!", "Button       ", "Button Lock  ", "Bypass Data  ", "CDMA Config  ", "Cancel & Exit", "Cancelled... ", "Cartridge    ", "Cartridge ID ", "Cfg Options  ", "Changed to   ", "Char. Delay  ", "Check OK", "Check failed ", "Checking     ", "Checking if  ", "Checking...  ", "Chk Duplicate", "Code Options ", "Comm. Error!!", "Configuring..", "Confirm ?    ", "ConfirmToSend", "Confirmed    ", "Connect ", "Connect Alert", "Connect Beep ", "Connect Error", "Connect Retry", "ConnectDevice", "Connected", "Connected to ", "Connected... ", "Connecting   ", "Connecting to", "Connecting...", "Connection   ", "Correct      ", "Cutting Beep ",
            "DB Buffer    ", "Data Editor  ", "Data Format  ", "Data Process ", "Data deleted ", "Data is      ", "Data sent!!! ", "Date & Time  ", "Date/Time    ", "Delete & Exit", "Delete Data  ", "Delete Data? ", "Deleted      ", "Deleting     ", "Demo Mode    ", "Detected     ", "Dictionaries ", "Disable", "Disabled     ", "Disabled...  ",
            "DisconnectBtn", "Disconnected", "Disconnecting", "Discovered.. ", "Discovering  ", "Disk Format", "DisplayFormat", "Do you want  ", "Done...      ", "Download     ", "Downloaded...", "Downloading..", "Dual BT Mode ", "Duplicated...", "Duplication  ", "ENQ Timeout  ", "Enable", "Enabled ...  ", "Enabling     ", "Encryption   ", "Enter        ", "Enter Key    ", "Enter Name...", "Enter PinCode",
            "Enter Prefix ", "Enter Suffix ", "Enter or Scan", "Entering Fix ", "Error Count  ", "Error pairing", "ExternalFlash", "Exit         ", "Exiting      ", "Expired      ", "Extend Key   ", "FW Version   ", "FW must be   ", "Fac. Default ", "Failed       ", "Failed !!!   ", "Failed to    ", "Filter       ", "Finding DB...", "FingerTrigger", "Finished ... ", "Flash        ", "Flash Erase  ",
            "GPS Config   ", "GPS Data", "GPS Module   ", "GPS Power    ", "GPS...       ", "Get Cartridge", "Get Config   ", "Get Operator ", "Get Panel    ", "Get patient  ", "Get response.", "Getting GPS  ", "Good Read    ", "Got          ",
            "HID          ", "HID AutoLock ", "HID Ctrl Char", "HID Delay    ", "HID Keyboard ", "HID Option   ", "HID Sync     ", "HID iOS      ", "HID normal   ", "Handshake    ", "ID           ", "IP Address   ", "IP connected ", "Image Capture", "Incorrect    ", "Information  ", "Initial Delay", "Initialize   ", "Initialized..", "Input        ", "Inquiry      ", "Is Done!!!   ",
            "Isn't Loaded ", "Item Added!!!", "Japanese Font", "KB Left", "KDC Menu     ", "KDC Mode     ", "KDC Settings ", "KDC is not   ", "KDC to reset ", "Keep pressing", "Key Tone     ", "Keypad       ", "Keypad Light ", "Korean Font  ", "L or later   ", "Language     ", "Left", "Link Timeout ", "Listen Mode  ", "Location", "Locked !!!   ", "LookUp DB    ", "Low battery  ",
            "MAC Address  ", "MFi Mode     ", "MFi(iPhone)  ", "Masking      ", "Master barcode", "Max Devices  ", "Max. Length  ", "Memory       ", "Memory Isn't ", "Memory Size  ", "Memory Status", "Memory will  ", "Menu Barcode ", "Menu....     ", "Message...   ", "Min. Length  ",
            "Mode Started ", "Mode Stopped ", "Mute is      ", "NFC Config   ", "NFC Mode     ", "NFC Power    ", "New Barcode  ", "No", "No App       ", "No Device    ", "No GPS !!!   ", "No GPS data  ",
            "No Matched   ", "No More Data ", "No NFC !!!   ", "No WiFi      ", "No data      ", "No function  ", "No of Char(s)", "No space     ", "Not Found AP!", "Not Send Data", "Not connected", "OCR          ",
            "OFF", "OK Message   ", "ON", "OPC Data     ", "OPC Data!!!  ", "OnTime       ", "Operator     ", "Operator ID  ", "Other Symbols", "Pages", "Pairing      ", "Parsing DL   ",
            "Partial Data ", "Partial Disp ", "Patient ID   ", "Passcode     ", "Passed       ", "Pin Code     ", "Please       ", "Please Aim   ", "Please charge", "Please enter ", "Please read  ", "Please reset ", "Please scan", "Please set   ", "Please tap   ", "Please try   ", "Please use   ", "Please wait  ", "Port Number  ", "Port Status  ",
            "Postal Codes ", "Power        ", "Power Mgmt   ", "Power Mode   ", "Power On Beep", "Power off    ", "Power on     ", "PowerOff Msg ", "Prefix       ", "Press Scan&Fn", "Press UP+SCAN", "Press button ", "Product Code ", "Protocol     ", "Provisioning ", "Qty:",
            "Quantity...  ", "Quantity:    ", "Radar        ", "Read         ", "Ready to scan", "Record Format", "Registered !!", "Release Time ", "Releasing... ", "Request", "Reset GPS    ", "Reset Memory ", "Resetting    ", "Resetting... ", "Resp. Timeout", "Restarting...", "Retry Number ", "SPP          ", "SPPB_HID mode", "SSID         ", "SSL(Security)", "Scan         ", "Scan Angle   ", "Scan Button  ", "Scan Cert.   ", "Scan Failure ", "Scan Options ", "Scan Result  ", "Scan Success ",
            "ScanBtn to exit", "ScanIfConnect", "Scanned barcode", "Scrolling    ", "Search AP    ", "Search INTV  ", "Search LIAC  ", "Search Number", "Search Period", "Search Time  ", "Searching    ", "Searching... ", "Sec. Level   ", "Secondary BT ", "Select       ", "Select Panel ", "Selected...  ", "Send Barcode ", "Send Data    ", "Send MSR Data", "Send Stored  ", "Sending      ", "Sending data ", "Sent", "Sent OPC Data", "Serial port  ", "Server       ", "Server Info. ", "Server Page  ", "Set          ", "Set Barcodes ", "Site Survey  ", "Sleep Timeout",
            "Start Pos.   ", "Started ...  ", "Status       ", "Step", "Stopped      ", "Stored...    ", "Submit       ", "Succeed !!!  ", "Sucessfully  ", "Suffix       ", "Synchronize  ", "System Config", "T or later   ", "Terminator   ", "Test Info    ", "Timeout      ", "To unlock    ", "Toggling...  ", "Too Big      ", "Trigger Mode ",
            "Turn on GPS  ", "UID Only     ", "URL Address  ", "USB Config   ", "USB Disk     ", "USB Mode     ", "USB port     ", "Unknown", "Unlocked !!  ", "Unpairing    ", "Unsent", "Unsent Data  ", "Update Period", "Update Time  ", "Updated ...  ", "Updating ... ", "Upgrade FW   ", "Upgrading    ",
            "Uploaded...  ", "Uploading    ", "Use Default  ", "Verification ", "Version      ", "Vibrator     ", "View Data    ", "Waiting", "Waiting Time ", "Waiting for  ", "Waiting...   ", "Wakeup Nulls ", "Warning !!!  ", "Wedge/Store  ",
            "WiFi         ", "WiFi Config  ", "WiFi F/W...  ", "Write NFC    ", "Wrong        ", "Wrong Barcode", "Wrong Config.", "Yes", "[Binary]     ", "[Continuous] ", "[HexDecimal] ", "[Onetime]    ", "[Pin Code]   ", "[String]     ", "again !!!    ",
            "already used ", "are found... ", "assigned !!! ", "be erased..  ", "bytes", "chars", "collected    ", "connect AP   ", "connectServer", "correct F/W  ", "data...      ", "deleted...   ", "entered...   ", "for new item ", "for this H/W ",
            "function     ", "hour(s)", "iPhone/iPad  ", "installed..  ", "is full !!!  ", "level", "master data", "minute(s)", "msecs", "open SSL     ", "port number  ", "problem      ", "read data... ", "reading...   ", "request RMA  ", "response...  ", "second(s)", "sending...   ", "server IP    ", "server URL   ", "set protocol ", "store data...", "stored !!!   ", "stored data  ", "tag          ", "time(s)      ", "to cancel    ", "to cancel ?  ", "to downgrade?", "to exit      ", "to host      ", "to send !!   ", "to server    ", "wedge mode   ", ""
        };
        /// <summary>
        /// Passed to Transform with ISO-8859-1, in which letters such as the ù in " Freccia Giù"
        /// and the à in "Quantità... " take one byte each. Each entry is padded to the next
        /// multiple of 16 bytes on its own. So an entry's byte length, not its on-screen width,
        /// decides how many 16-byte slots it takes: 1 to 16 bytes take one slot, and 17 to 32 take
        /// two.
        /// </summary>
        readonly string[] ITALIAN_TEXT =
        {
            "         Esci", "         V001", "        Reset", "      Annulla", "      Refresh",
            "     KT      ", "     No      ", "     Top Menu", "     Yes     ", "    Clear All", "    Fine Menu",
            "    Scan     ", "   Barcode   ", "   Invalid   ", "   Sì & Esci", "Sì & Salvare",
            "  No data !!!", "  PASSWORD   ", " Salva & Esci", " 3DES        ", " AES         ", " Alt+Numpad  ", " Applicazione", " Solo barcode", " Beep Warning", " CR          ",
            " CR + LF     ", " Config      ", " ConnectingTo", " Continuato  ", " Data        ", " Solo Dati   ", " DataTime    ", " DataTimeTipo", " DataTipo    ", " Disabilitato", " Freccia Giù", " Eco         ", " Abilitato   ", " Crittato    ", " Avanzato    ", " Cancella    ",
            " Extra Lungo ", " Francese    ", " GPS Data    ", " Tedesco     ", " Graphic     ", " HID         ", " HID iOS     ", " HID normal  ", " HTTP GET    ", " HTTP POST   ", " High        ", " Prefisso    ", " Suffisso    ", " Intervallo  ", " Pronta      ", " Italiano    ", " Giapponese  ", " Koreano     ",
            " LF          ", " Freccia Sx  ", " Lungo       ", " Scarica     ", " MFi(iPhone) ", " Massimo     ", " Medio       ", " StatoMemoria", " Mobile      ", " Stretto     ", " No          ", " No AltriDati", " Nessuno     ", " Normale     ", " Una volta   ", " PWR OFF Time", " PWR On Time ", " PacchetoDati", " Risp.Energia", " RSA         ", " Dati recenti",
            " Sostituire |", " TempoRitardo", " Freccia Dx  ", " SPP         ", " SPP 2.0     ", " SPP N.C     ", " SalvSeNonInv", " Salva se inv", " Seleziona   ", " Corto       ", " Spagnolo    ", " SalvaSolo   ", " Memorizzato ", " TCP         ", " Tab         ", " Ora&Batteria", " Tipo&Battery", " Tipo&Tempo  ", " UDP         ", " US(English) ", " USB Disk    ", " USB HID     ", " USB Serial  ", " Freccia su  ", " W&S Sempre  ", " Solo Wedge  ", " Esteso      ", " Window      ", " SI          ",
            " ^+Carattere ", " records     ", "1D Symbology ", "Codici 1D    ", "1° Opzione  ", "2D Symbology ", "2bytes 2Dcode", "2° Opzione  ", "3secs to exit", "ACK Timeout  ",
            "AIM ID       ", "AP           ", "Acquisiz.Test", "Acquisiz. Ora", "Acquisiz. GPS", "Acquisiti... ", "In Acquisiz. ", "Scegli       ", "Activating...", "Aggiungi Dati", "Aggiunta cod.", "Age Default  ", "Age Verify   ", "Punta&Rilasci", "All OPC Data ", "Already      ", "  e Reset?   ", "Dati App.    ", "Applicazione ", "Asset Number ",
            "Auto Connect ", "Auto Disconn.", "Auto Cancell.", "Uscita Autom.", "Auto HID     ", "Auto Pairing ", "Auto Power On", "Auto PowerOff", "Auto Trigger ", "AutoReconnect", "Disponibili..", "BCR Mode     ", "BT Config    ", "BT Registry  ", "BT Service   ", "BT Toggle    ", "BT connected ", "BTAP         ", "BTAP List    ", "BTID         ", "BTID LIAC    ", "Cod. a barre ", "Cod. a barre!", "Barcode Mode ", "Barcode Type ", "Barcode sono ", "Codice Lotto ", "Numbero Lotto", "Dati lotto   ", "Batteria     ", "Beep Alert   ", "Beep On Scan ", "Tono acustico", "Volume Tono  ", "BeepOnConnect", "BeepOnMSRRead", "Bitmap", "Block Postal ", "Bluetooth", "Breadscrumb  ", "Luminosità  ", "Buffer pieno!", "Tasto        ", "Blocco Tasto ", "Ignora Dati  ", "CDMA Config  ", "Ignora & Esci", "Annullato... ", "Cartridge    ", "Cartridge ID ", "ConfigOpzioni", "Changed to   ", "Char. Delay  ", "Controllo OK", "Contr.mancato", "Controllo    ", "verifica se  ", "Verifica...  ", "Cont.Duplicat", "OpzioniCodice", "ErroreComunic", "Configua...  ", "Conferma ?   ", "ConfermaInvio", "Confermato   ", "Collegarsi ", "Connect Alert", "Connect Beep ", "Connect Error", "Connect Retry", "ConnectDevice", "Collegato ", "Connesso a   ", "Collegato... ", "Connecting   ", "Collegam. con", "Attendere... ", "Collegamento ", "Correct      ", "Cutting Beep ",
            "DB Buffer    ", "Modifica Dati", "Formatta Dati", "Processo Dati", "Data deleted ", "Dati         ", "Dati inviati!", "Data & Ora   ", "Data/Ora     ", " Annulla&Esci", "Cancel. Dati ", "Cancel. Dati?", "Cancellato   ", "Cancello     ", "Demo Mode    ", "Rilevato     ", "Dizionari    ", "Disabilita", "Disabilitato ", "Disabilitato.",
            "DisconnectBtn", "Scollegato", "Disconessione", "Trovato..    ", "Cerco        ", "Disk Format", "FormatDisplay", "Vuoi...      ", "Eseguito...  ", "Download     ", "Scaricato... ", "Downloading..", "Dual BT Mode ", "Duplicato... ", "Duplicazione ", "ENQ Timeout  ",
            "Abilita", "Abilitato ...", "Attivazione  ", "Crittazione  ", "Enter        ", "Enter Key    ", "Enter Name...", "Enter PinCode", "Inser. Prefix", "Inser. Suffix", "Enter or Scan", "Entrando Fix ", "Error Count  ", "Error pairing", "ExternalFlash", "Exit         ", "Esco         ", "Scaduta      ", "Extend Key   ", "Versione FW  ", "FW almeno    ", "Fac. Default ",
            "Non Riuscita ", "Non Riuscita!", "NonRiuscito a", "Filtro       ", "Finding DB...", "FingerTrigger", "Completata...", "Flash        ", "Flash Erase  ", "Config GPS   ", "Dati GPS", "Modulo GPS   ", "Segnale GPS  ", "GPS...       ",
            "Get Cartridge", "Get Config   ", "Get Operator ", "Get Panel    ", "Get patient  ", "Get response.", "Ottenere GPS ", "Lettura OK   ", "Got          ",
            "HID          ", "HID AutoLock ", "HID Ctrl Char", "HID Delay    ", "Tastiera HID ", "Opzione HID  ", "Sincr HID    ", "HID iOS      ", "HID normal   ", "Handshake    ", "ID           ", "IP Address   ", "IP connected ", "RilevaImagine", "Incorrect    ", "Information  ", "PausaIniziale", "Inizializza  ", "Inizializzato", "Input        ", "Inquiry      ", "Completato!!!",
            "Non Caricato!", "Item Added!!!", "Japanese Font", "KB rimasti", "KDC Menu     ", "Modalità KDC", "KDC Settings ", "KDC non è   ", "Reset al KDC ", "Premere      ", "Key Tone     ", "Tastiera     ", "Luce Tastiera", "Korean Font  ", "L o successiv", "Linguaggio   ", "Sinistra     ", "Link Timeout ", "Listen Mode  ", "Location", "Bloccato !!! ", "Cerca DB     ", "Batte.Scarica",
            "MAC Address  ", "MFi Mode     ", "MFi(iPhone)  ", "Masking      ", "Master barcode", "Max Devices  ", "Max. Length  ", "Memoria      ", "Memoria non  ", "Capacitàmemo", "Stato Memoria", "LaMemoriSarà", "Menù Barcode", "Menu ...     ", "Message...   ", "LunghezzaMin.",
            "Modo Iniziato", "Modo Chiuso  ", "Mute is      ", "NFC Config   ", "NFC Mode     ", "NFC Power    ", "Nuovo barcode", "No", "No App       ", "NoDispositivo", "No GPS !!!   ", "No dato GPS  ",
            "No Matched   ", "Fine Dati    ", "No NFC !!!   ", "No WiFi      ", "Nessun dato  ", "No function  ", "N.diCaratre/i", "Spazio insuff", "Non trovo AP ", "Not Send Data", "Non connesso ", "OCR          ",
            "OFF", "OK Message   ", "ON", "OPC Data     ", "OPC Data!!!  ", "OnTime       ", "Operatore    ", "Operator ID  ", "Altri Symbols", "Pages", "Pairing      ", "Parsing DL   ",
            "Dati Parziali", "Disp Partiali", "Patient ID   ", "Passcode     ", "Passed       ", "Pin Code     ", "Please       ", "Puntare      ", "Caricare     ", "Please enter ", "Leggere      ", "Prego reset  ", "Leggere", "Please set   ", "Please tap   ", "Please try   ", "Prego usare  ", "Attendere    ",
            "Port Number  ", "Port Status  ", "Postal Codes ", "Power        ", "Power Mgmt   ", "Power Mode   ", "Power On Beep", "Spegnimento  ", "Accensione   ", "PowerOff Msg ", "Prefisso     ", "Premi Scan&Fn", "Premi UP+SCAN", "PremiPulsante", "CodiceProdoto", "Protocol     ", "Provisioning ", "Qty:",
            "Quantità... ", "Quantità:   ", "Radar        ", "Lettura      ", "ScannerPronto", "Record Format", "Registrato !!", "Release Time ", "Stacco...    ", "Request", "Riavvio GPS  ", "Aggiorno Mem.", "Aggiorno     ", "Riavvio...   ", "Resp. Timeout", "Restarting...", "Retry Number ", "SPP          ", "SPPB_HID mode", "SSID         ", "SSL(Security)", "Scan         ", "Ang.di scans.", "Tasto Scan   ", "Scan Cert.   ", "Scan fallita ", "Scan Options ", "Scan Result  ", "Scan riuscita",
            "ScanBtn to exit", "ScanIfConnect", "Codici letti", "Scrolling    ", "Search AP    ", "Search INTV  ", "Search LIAC  ", "Search Number", "DurataRicerca", "Search Time  ", "Ricerca      ", "Ricerca...   ", "Livello Sic. ", "Secondary BT ", "Select       ", "Select Panel ", "Selezionato  ", "Send Barcode ", "Send Data    ", "Send MSR Data", "Send Stored  ", "Invio        ", "Invio dati   ", "Inviati", "Sent OPC Data", "Porta seriale", "Server       ", "Server Info. ", "Server Page  ", "Set          ", "Set Barcodes ", "Site Survey  ", "Sleep Timeout",
            "Inizio Pos.  ", "Iniziato ... ", "Status       ", "Step", "Chiuso       ", "Salvati...   ", "Inviato      ", "Riuscito!!!  ", "Con successo ", "Suffix       ", "Sincronizza  ", "System Config", "T or later   ", "Terminator   ", "Test Info    ", "Timeout      ", "Sbloccare    ", "Toggling...  ", "Troppo grande", "Trigger Mode ",
            "Attivo GPS   ", "UID Only     ", "URL Address  ", "USB Config   ", "USB Disk     ", "USB Mode     ", "Porta USB    ", "Sconosciuto", "Sbloccato !! ", "Unpairing    ", "Non inviato  ", "Dati non sped", "Update Period", "Update Time  ", "Agiornato ...", "Aggiorno ... ", "Upgrade FW   ", "Upgrading    ",
            "Caricato...  ", "Uploading    ", "Uso Default  ", "Verifica     ", "Versione     ", "Vibrazione   ", "VisualizaDati", "In attesa", "Tempo attesa ", "Attendo      ", "In attesa... ", "Wakeup Nulls ", "Allarme !!!  ", "Wedge/Store  ",
            "WiFi         ", "WiFi Config  ", "WiFi F/W...  ", "Scrivo NFC   ", "Errato       ", "Codice Errato", "Errata Config", "SI", "[Binary]     ", "[Continuato] ", "[HexDecimal] ", "[Unavolta]   ", "[Pin Code]   ", "[String]     ", "again !!!    ",
            "gia usato    ", "trovati...   ", "assegnat !!! ", "sarà cancell", "bytes", "caratteri", "raccolti     ", "connect AP   ", "connectServer", "correct F/W  ", "data...      ", "annullato….  ", "entered...   ", "per nuova voc", "per questo HW",
            "function     ", "ora/e", "iPhone/iPad  ", "installed..  ", "is full !!!  ", "livello", "dati master", "minuto/i", "msecs", "open SSL     ", "numero porta ", "problema     ", "dati letti...", "sto leggendo.", "request RMA  ", "risposta...  ", "secondo/i", "invio...     ", "server IP    ", "server URL   ", "set protocol ", "memor.  dati ", "salvati !!!  ", "dati salvati ", "tag          ", "time(s)      ", "per annullare", "per annullare", "per downgrade", "per uscire   ", "to host      ", "invio !!     ", "to server    ", "wedge mode   ", ""
        };
        /// <summary>
        /// Encoded with ISO-8859-1, like the French and Italian tables. Worked example: "Código
        /// Barras" has 13 characters, and ó is one byte in that encoding. It becomes 13 bytes plus
        /// 3 zeros, filling one 16-byte slot. The default encoding object from GetEncoding
        /// substitutes a replacement character for anything it cannot map, rather than throwing.
        /// </summary>
        readonly string[] SPANISH_TEXT =
        {
            "        Salir", "         V001", "        Reset", "     Cancelar", "    Refrescar",
            "     KT      ", "     No      ", "Menú anterior", "      Si     ", "  Borrar todo", "   Salir Menu",
            "    Escanear ", "Código Barras", "   Inválido  ", "   Si & Salir", " Si & Guardar",
            "Sin datos !!!", " Contraseña  ", "Salir&Guardar", " 3DES        ", " AES         ", " Alt+Numpad  ", " Aplicación  ", " Sólo código ", " Sonido aviso", " CR          ",
            " CR + LF     ", " Config      ", " Conectando a", " Continuo    ", " Datos       ", " Sólo datos  ", " DataTime    ", " DataTimeType", " DataType    ", " Desactivar  ", " Flecha abajo", " Eco         ", " Activar     ", " Encriptar   ", " Realzar     ", " Borrar      ",
            " Extra Largo ", " Frances     ", " Datos GPS   ", " Alemán      ", " Graphic     ", " HID         ", " HID iOS     ", " HID normal  ", " HTTP GET    ", " HTTP POST   ", " Alto        ", " In Prefix   ", " In Suffix   ", " Intervalo   ", " Está listo  ", " Italiano    ", " Japonés     ", " Koreano     ",
            " LF          ", " Flecha Izq. ", " Largo       ", " Bajo        ", " MFi(iPhone) ", " Máximo      ", " Medio       ", " Estado memor", " Móvil       ", " Reducir     ", " No          ", " NoAñadirDato", " Ninguno     ", " Normal      ", " Una vez     ", " Hora apagado", " HoraEncendid", " Paquete dato", " Modo ahorro ", " RSA         ", " Últimosdatos",
            " Cambiar a | ", " Retrasolectu", " Flecha dcha ", " SPP         ", " SPP 2.0     ", " SPP N.C     ", " SavIfNotSent", " Save If Sent", " Seleccionar ", " Pequeño     ", " Español     ", " Soloalmacena", " Almacenado  ", " TCP         ", " Tab         ", " Fecha&Bateri", " Tipo&Battery", " Tipo&Fecha  ", " UDP         ", " US(English) ", " Disco USB   ", " USB HID     ", " USB Serie   ", " Flechaarriba", " Enviar&salva", " Solo envío  ", " Ancho       ", " Ventana     ", " Si          ",
            " ^+caracter  ", " registros   ", "Simbología 1D", "Símpobolos 1D", "1a opcion    ", "Simbología 2D", "2bytes 2Dcode", "2a opcion    ", "3segparasalir", "ACK Timeout  ",
            "AIM ID       ", "AP           ", "Adquirir Test", "AdquirirFecha", "AdquirirGPS  ", "Adquirido... ", "Acquiring... ", "Accion       ", "Activando... ", "Añadir Dato  ", "Añadirarticul", "Age default  ", "VerificarEdad", "Enfoca&Soltar", "All OPC Data ", "Already      ", "Y resetear?  ", "App. Data    ", "Aplicación   ", "Número activo",
            "Autoconectar ", "Autodesconect", "Autoborrar   ", "Salida auto  ", "Auto HID     ", "Auto Pairing ", "Auto Power On", "Auto PowerOff", "Auto Trigger ", "AutoReconnect", "Disponible.. ", "BCR Mode     ", "Configurar BT", "Registro BT  ", "Servicio BT  ", "BT Toggle    ", "BT conectado ", "BTAP         ", "BTAP Lista   ", "BTID         ", "BTID LIAC    ", "Cód.Barras   ", "Cód.Barras!! ", "Modo CoBarras", "Tipo CoBarras", "Códigos son  ", "Código Lote  ", "Número Lote  ", "Dato Lote    ", "Batería      ", "Sonido alerta", "Sonido alLeer", "Tipo sonido  ", "VolumenSonido", "BeepOnConnect", "BeepOnMSRRead", "Bitmap", "Block Postal ", "Bluetooth", "Breadscrumb  ", "Brillo       ", "MemoriaLLena!", "Botón        ", "Botón Bloqueo", "Bypass Data  ", "CDMA Config  ", "Cancel& Salir", "Cancelado... ", "Cartucho     ", "Cartucho  ID ", "Opciones Conf", "Cambiar a    ", "Retraso Carac", "Check OK", "Check Fallida", "Comprobando  ", "Comprobar si ", "Comprobando..", "DuplicarCheck", "Opciones Cod.", "ErrorComunic!", "Configurando ", "Confirmar?   ", "ConfirmToSend", "Confirmado   ", "Connectar ", "Alerta conect", "Sonido conexi", "ErrorConexión", "Reintentar   ", "ConectAparato", "Conectado", "Conectado a  ", "Conectado... ", "Conectando   ", "Conectando a ", "Conectando...", "Conexión     ", "Correct      ", "Cutting Beep ",
            "BD Buffer    ", "Editor datos ", "Formato datos", "Proceso datos", "DatosBorrados", "Dato es      ", "Dato enviado!", "Dato & Fecha ", "Dato/Fecha   ", "Borrar&Salir ", "Borrar datos ", "Borrar datos?", "Borrado      ", "Borrando     ", "Modo demo    ", "Detectado    ", "Diccionarios ", "Desactivar   ", "Desactivado  ", "Desactivado..",
            "Boton bajar  ", "Desconectado ", "Desconectando", "Encontrado.. ", "Encontrando  ", "Formato disco", "FormatPntalla", "Quieres      ", "Hecho...     ", "Descargar    ", "Descargando..", "Downloading..", "Modo BT Dual ", "Duplicado... ", "Duplicación  ", "ENQ Timeout  ",
            "Activar", "Activado...  ", "Activando    ", "Encripción   ", "Introducir   ", "Introd. Tecla", "Introd.Nombre", "Intro.Cod.PIN", "Intro.Prefijo", "Intro.Sufijo ", "Intro.o escan", "Intro. Fix   ", "Error Conteo ", "Error Sincron", "MemoriaExtern", "Salir        ", "Saliendo     ", "Caducado     ", "Ampliar Tecla", "FW Version   ", "FW must be   ", "Fac. estandar", "Fallo        ", "Fallo!!!     ", "Fallo al     ", "Filtro       ", "Buscando BF..", "Gatillo Dedo ", "Terminado... ", "Memoria      ", "BorrarMemoria", "ConfigurarGPS", "Datos GPS    ", "Modulo GPS   ", "Modo GPS     ", "GPS...       ",
            "Get Cartridge", "Get Config   ", "Get Operator ", "Get Panel    ", "Get patient  ", "ObtenRespuest", "ObteniendoGPS", "Buena lectura", "Conseguir    ",
            "HID          ", "HIDAutobloque", "HIDContrlChar", "HID Retraso  ", "HID Teclado  ", "HID Opcion   ", "HID Sync     ", "HID iOS      ", "HID normal   ", "Handshake    ", "ID           ", "Dirección IP ", "IP conectado ", "CapturaImagen", "Incorrect    ", "Información  ", "RetrasoInicio", "Iniciar      ", "Inicializando", "Introducir   ", "Consulta     ", "Hecho!!!     ",
            "No cargado   ", "Art. Añadido!", "FuenteJaponés", "KB Izq", "Menú KDC     ", "Modo KDC     ", "Config. KDC  ", "KDC no es    ", "Reinicio KDC ", "Siga Pulsando", "Sonido Tecla ", "Teclado      ", "Luz Teclado  ", "Korean Font  ", "L o siguiente", "Lenguaje     ", "Izquierda", "Link Timeout ", "Listen Mode  ", "Localizacion ", "Bloqueado !!!", "Mirar BD     ", "Batería Baja ", "MAC Address  ", "MFi Modo     ", "MFi(iPhone)  ", "Ocultando    ", "Master barcode", "Máx. Aparatos", "Máx. Longitud", "Memoria      ", "Memoria no es", "Tamañomemoria", "EstadoMemoria", "Memoria sera ", "Menú Cod.Bar.", "Menú....     ", "Mensaje..    ", "Longitud Min.",
            "Modo iniciado", "Modo parado  ", "Silencio es  ", "NFC Config.  ", "NFC Modo     ", "Alimentac.NFC", "Nuevo Cod.Bar", "No", "No App       ", "No Aparato   ", "No GPS !!!   ", "No datos GPS ",
            "No Matched   ", "No Mas Datos ", "No NFC !!!   ", "No WiFi      ", "Sin datos    ", "Sin función  ", "N.de Carac(s)", "Sin espacio  ", "NoEncuentraAP", "Not Send Data", "Not connected", "OCR          ",
            "OFF", "OK Message   ", "ON", "OPC Data     ", "OPC Data!!!  ", "OnTime       ", "Operador     ", "ID Operador  ", "OtrosSímbolos", "Páginas", "Emparejando  ", "Parsing DL   ",
            "DatosParcials", "Partial Disp ", "Patient ID   ", "Passcode     ", "Passed       ", "Pin Code     ", "Please       ", "Please Aim   ", "Please charge", "Please enter ", "Please read  ", "Please reset ", "Please scan", "Please set   ", "Please tap   ", "Please try   ", "Please use   ", "Please wait  ",
            "Port Number  ", "Port Status  ", "Postal Codes ", "Power        ", "Power Mgmt   ", "Power Mode   ", "Power On Beep", "Power off    ", "Power on     ", "PowerOff Msg ", "Prefix       ", "Press Scan&Fn", "TocarUP+SCAN ", "Press button ", "C—d.roducto  ", "Protocolo    ", "Provisionando", "Cantidad:",
            "Cantidad     ", "Cantidad:    ", "Radar        ", "Leer         ", "ListoParaScan", "Record Format", "Registrado !!", "TiempoLibera ", "Liberando.   ", "Pedir        ", "Resetear GPS ", "ResetearMemor", "Reseteando   ", "Reseteando...", "TempoExcedido", "Reintentando ", "ReintentarNo.", "SPP          ", "SPPB_HID mode", "SSID         ", "SSL(Security)", "Escanear     ", "çnguloEscaneo", "Bot—m Lectura", "Leer Cert.   ", "Scan Failure ", "OpcionLectura", "Scan Result  ", "Scan Success ",
            "LeerParaSalir", "LeerSiConect.", "C—d.Escaneado", "Desplazando  ", "Buscar PA    ", "Buscar INTV  ", "Buscar LIAC  ", "Buscar Nœmero", "Buscar Fecha ", "Buscar Hora  ", "Buscando     ", "Bucando..    ", "Nivel Secundo", "BT Secundario", "Selleccionado", "Selecc. Panel", "Seleccionado ", "Env’o C—digo ", "Env’o datos  ", "EnviarDatoMSR", "Env’oAlmacena", "Enviando     ", "Enviando dato", "Enviado", "Env’oDato OPC", "Puerto Serie ", "Servidor     ", "Server Info. ", "P‡ginaServido", "Configurar   ", "Config.C—digo", "EncuestaSitio", "Descon.Reposo",
            "Comenzar Pos.", "ComenzadoÉ   ", "Estado       ", "Paso", "Parado       ", "Almacenado...", "Enviar       ", "ƒxito!!!     ", "Con Žxito    ", "Sufijo       ", "Sincronizar  ", "Config.Sistem", "T o superior ", "Terminator   ", "Test info    ", "TiempoAcabado", "Desbloquear  ", "Alternando.. ", "Muy grande   ", "Modo Gatillo ",
            "Encender GPS ", "S—lo UID     ", "Direcci—n URL", "Config. USB  ", "Disco USB    ", "Modo USB     ", "Puerto USB   ", "Desconocido  ", "Desbloqueado!", "Desemparejado", "Sin enviar   ", "Dato sin env.", "Actual.Period", "ActualizaHora", "Actualizado  ", "Actualizando ", "Actualizar FW", "Actualizando ",
            "CargadoÉ     ", "Cargando     ", "UsoPorDefecto", "Verificaci—n ", "Versi—n      ", "Vibraci—n    ", "Ver datos    ", "Esperando    ", "Tiempo espera", "Esperando por", "EsperandoÉ   ", "Wakeup Nulls ", "Aviso !!!    ", "Wedge/Store  ",
            "WiFi         ", "Config.WiFi  ", "WiFi F/W...  ", "Escribir NFC ", "Err—neo      ", "C—digoErr—neo", "ConfigErr—nea", "Si", "[Binary]     ", "[Continuous] ", "[HexDecimal] ", "[Onetime]    ", "[Pin Code]   ", "[String]     ", "otra vez!!!  ",
            "en uso       ", "encontrado...", "asignado !!! ", "A borrar..   ", "bytes", "chars", "Completado   ", "conectar PA  ", "connectServer", "F/W correcto ", "dato...      ", "borrado...   ", "escrito...   ", "paraNuevo art", "para este H/W",
            "funci—n      ", "hora(s)", "iPhone/iPad  ", "instalado..  ", "LLeno!!!     ", "nivel", "master data", "minuto(s)", "msegs", "abrir SSL    ", "Nœmero puerto", "problema     ", "leer datesÉ  ", "leyendoÉ     ", "solicitar RMA", "respuestaÉ   ", "segundo(s)", "enviandoÉ    ", "server IP    ", "server URL   ", "fijarProtocol", "dato guardado", "Guardado!!   ", "dato guardado", "etiqueta     ", "time(s)      ", "cancelar     ", "cancelar?    ", "revertir?    ", "salir        ", "al host      ", "a enviar!!   ", "al servidor  ", "modoPlataform", ""
        };
        /// <summary>
        /// Encoded with Shift-JIS, where ASCII and half-width katakana take one byte, and kanji and
        /// full-width symbols take two. Many labels come to 13 bytes, like the English ones. "
        /// 終了" is 9 spaces plus two kanji: 9 + 4 = 13 bytes. "         ﾘｾｯﾄ" is 9 spaces plus four
        /// half-width katakana, also 13 bytes. "   実行＆終了" is 3 spaces plus five two-byte
        /// characters, again 13. Any edit must therefore be measured in Shift-JIS bytes, not
        /// characters.
        /// </summary>
        readonly string[] JAPANESE_TEXT =
        {
            "         終了", "         V001", "         ﾘｾｯﾄ", "        ｷｬﾝｾﾙ", "       ﾘﾌﾚｯｼｭ",
            "     KT      ", "     いいえ  ", "     ﾄｯﾌﾟﾒﾆｭｰ", "     はい    ", "       ｵｰﾙｸﾘｱ", "     ﾒﾆｭｰ終了",
            "    ｽｷｬﾝ     ", "   ﾊﾞｰｺｰﾄﾞ   ", "    無効     ", "   実行＆終了", "   決定＆保存",
            " ﾃﾞｰﾀなし !!!", "   ﾊﾟｽﾜｰﾄﾞ   ", "   保存＆終了", " 3DES        ", " AES         ", " Altモード   ", " ｱﾌﾟﾘｹｰｼｮﾝ   ", " ﾊﾞｰｺｰﾄﾞのみ ", " ﾋﾞｰﾌﾟ警告音 ", " CR          ",
            " CR + LF     ", " 設定        ", " 接続履歴    ", " なし        ", " ﾃﾞｰﾀ        ", " ﾃﾞｰﾀのみ    ", " 日付時間    ", " 日付時間ﾀｲﾌﾟ", " 日付ﾀｲﾌﾟ    ", " 無効        ", " ↓矢印ｷｰ    ", " エコ        ", " 有効        ", " 暗号化      ", " ﾌﾟﾚｾﾞﾝ強化  ", " 除去        ",
            " 最長        ", " ﾌﾗﾝｽ語      ", " GPS ﾃﾞｰﾀ    ", " ﾄﾞｲﾂ語      ", " グラフィック", " HID         ", " HID iOS     ", " HID ﾉｰﾏﾙ    ", " HTTP GET    ", " HTTP POST   ", " 高          ", " ﾌﾟﾘﾌｨｯｸｽ    ", " ｻﾌｨｯｸｽ      ", " 間隔        ", " 準備完了    ", " ｲﾀﾘｱ語      ", " 日本語      ", " 韓国語      ",
            " LF          ", " ←矢印ｷｰ    ", " 長          ", " 低          ", " MFi(iPhone) ", " 最大        ", " 中          ", " ﾒﾓﾘｰ状態    ", " 携帯画面読み", " 狭く        ", " No          ", " 追加ﾃﾞｰﾀなし", " なし        ", " 標準        ", " 1回         ", " ﾊﾟﾜｰOFF時間 ", " ﾊﾟﾜｰON時間  ", " ﾊﾟｹｯﾄ ﾃﾞｰﾀ  ", " ﾊﾟﾜｰ ｾｰﾌﾞ   ", " RSA         ", " 最新ﾃﾞｰﾀ    ",
            " 「|」へ置換 ", "  再読取ﾃﾞｨﾚｲ", " →矢印ｷｰ    ", " SPP         ", " SPP 2.0     ", " SPP N.C     ", " 未送信時保存", " 送信時保存  ", " 抽出        ", " 短          ", " ｽﾍﾟｲﾝ語     ", " 保存のみ    ", " 保存済      ", " TCP         ", " Tab         ", " 時間 & ﾊﾞｯﾃﾘ", " ﾀｲﾌﾟ & ﾊﾞｯﾃﾘ", " ﾀｲﾌﾟ & 時間 ", " UDP         ", " 英語(US)    ", " USB ﾃﾞｨｽｸ   ", " USB HID     ", " USB ｼﾘｱﾙ    ", " ↑矢印ｷｰ    ", " 送信＆保存  ", " 送信のみ    ", " 広く        ", " ｳｲﾝﾄﾞｳ      ", " Yes         ",
            " ^+文字      ", " ﾚｺｰﾄﾞ", "1D ｼﾝﾎﾞﾙ     ", "1D ｼﾝﾎﾞﾙ     ", "1st ｵﾌﾟｼｮﾝ   ", "2D ｼﾝﾎﾞﾙ     ", "2ﾊﾞｲﾄ文字あり", "2nd ｵﾌﾟｼｮﾝ   ", "3秒後に終了  ", "ACK ﾀｲﾑｱｳﾄ   ",
            "AIM ID       ", "ｱｸｾｽﾎﾟｲﾝﾄ    ", "取得ﾃｽﾄ      ", "取得時間     ", "GPS取得      ", "取得済...    ", "取得中...    ", "抽出/除去    ", "有効中..     ", "追加ﾃﾞｰﾀ     ", "追加ｱｲﾃﾑ     ", "Age ﾃﾞﾌｫﾙﾄ   ", "Age 確認     ", "ｷｰ離すと撮影 ", "All OPC ﾃﾞｰﾀ ", "既に接続済み ", "ﾘｾｯﾄしますか?", "ｱﾌﾟﾘﾃﾞｰﾀ     ", "ｱﾌﾟﾘｹｰｼｮﾝ    ", "資産番号     ",
            "自動接続     ", "自動切断     ", "自動消去     ", "自動終了     ", "自動 HID     ", "自動ﾍﾟｱﾘﾝｸﾞ  ", "自動ﾊﾟﾜｰON   ", "自動ﾊﾟﾜｰOFF  ", "自動ﾄﾘｶﾞｰ    ", "自動再接続   ", "有効化..     ", "BCR ﾓｰﾄﾞ     ", "Bluetooth設定", "BT 登録情報  ", "Bluetooth制御", "BT ﾄｸﾞﾙ      ", "Bluetooth接続", "BTAP         ", "BTAP ﾘｽﾄ     ", "BTID         ", "BTID LIAC    ", "ﾊﾞｰｺｰﾄﾞ      ", "ﾊﾞｰｺｰﾄﾞ !!!  ", "ﾊﾞｰｺｰﾄﾞ ﾓｰﾄﾞ ", "ﾊﾞｰｺｰﾄﾞ ﾀｲﾌﾟ ", "ﾊﾞｰｺｰﾄﾞ      ", "ﾊﾞｯﾁ ｺｰﾄﾞ    ", "ﾊﾞｯﾁ 番号    ", "ﾊﾞｯﾁ ﾃﾞｰﾀ    ", "ﾊﾞｯﾃﾘｰ       ", "ﾋﾞｰﾌﾟ設定    ", "ｽｷｬﾝ時ﾋﾞｰﾌﾟ  ", "ﾋﾞｰﾌﾟ音      ", "ﾋﾞｰﾌﾟ音量    ", "接続時ﾋﾞｰﾌﾟ  ", "MSR読取ﾋﾞｰﾌﾟ ", "ﾋﾞｯﾄﾏｯﾌﾟ", "ﾌﾞﾛｯｸ郵便番号", "Bluetooth", "ﾌﾞﾚｯﾄﾞｸﾗﾑ    ", "文字の明るさ ", "メモリ フル!!", "ﾎﾞﾀﾝ         ", "ｷｰﾛｯｸ        ", "ﾊﾞｲﾊﾟｽ ﾃﾞｰﾀ  ", "CDMA設定     ", "   中止＆終了", "ｷｬﾝｾﾙ...     ", "ｶｰﾄﾘｯｼﾞ      ", "ｶｰﾄﾘｯｼﾞ ID   ", "Cfg ｵﾌﾟｼｮﾝ   ", "変更しました ", "文字間 ﾃﾞｨﾚｲ ", "照合ＯＫ", "照合ＮＧ     ", "ﾁｪｯｸ         ", "Checking if  ", "ﾁｪｯｸ中       ", "重複ﾁｪｯｸ     ", "ｺｰﾄﾞ ｵﾌﾟｼｮﾝ  ", "接続 ｴﾗｰ !!  ", "設定中..     ", "確認 ?       ", "確認して送信 ", "確認済み     ", "接続 ", "接続時警告   ", "接続時ﾋﾞｰﾌﾟ  ", "接続ｴﾗｰ      ", "接続ﾘﾄﾗｲ     ", "接続機器     ", "接続完了", "接続済       ", "接続済...    ", "接続         ", "接続         ", "接続中...    ", "接続         ", "成功         ", "ﾐｭｰﾄ         ",
            "DB ﾊﾞｯﾌｧｰ    ", "ﾃﾞｰﾀ編集     ", "ﾃﾞｰﾀ ﾌｫｰﾏｯﾄ  ", "ﾃﾞｰﾀ処理設定 ", "ﾃﾞｰﾀ削除     ", "Data is      ", "ﾃﾞｰﾀ送信完了!", "日付と時刻   ", "日時設定     ", "   削除＆終了", "ﾃﾞｰﾀ削除     ", "ﾃﾞｰﾀ削除ｼﾏｽｶ?", "削除済       ", "削除中       ", "ﾃﾞﾓ ﾓｰﾄﾞ     ", "発見         ", "辞書         ", "無効", "無効         ", "無効化...    ", "切断(↓)ｷｰ   ", "切断完了", "切断中       ", "検索完了     ", "検索         ", "ﾃﾞｨｽｸ 初期化", "画面表示     ", "             ", "完了...      ", "ﾀﾞｳﾝﾛｰﾄﾞ     ", "ﾀﾞｳﾝﾛｰﾄﾞ済...", "ﾀﾞｳﾝﾛｰﾄﾞ中...", "ﾃﾞｭｱﾙ BT ﾓｰﾄﾞ", "重複...      ", "重複         ", "ENQ ﾀｲﾑｱｳﾄ   ", "有効", "有効 ...     ", "有効中       ", "暗号化       ", "Enter        ", "ｷｰ入力       ", "実行名...    ", "PINｺｰﾄﾞ入力  ", "ﾌﾟﾘﾌｨｯｸｽ入力 ", "ｻﾌｨｯｸｽ入力   ", "Enter or SCAN", "修正中       ", "接続 ｴﾗｰ     ", "ﾍﾟｱﾘﾝｸﾞ ｴﾗｰ  ", "外部ﾌﾗｯｼｭ    ", "終了         ", "終了中       ", "終了         ", "拡張ｷｰ       ",
            "FW ﾊﾞｰｼﾞｮﾝ   ", "ﾌｧｰﾑｳｪｱ条件  ", "工場出荷設定 ", "失敗         ", "失敗 !!!     ", "失敗         ", "ﾌｨﾙﾀｰ        ", "DB検索...    ", "ﾌｨﾝｶﾞｰﾄﾘｶﾞｰ  ", "終了...      ", "ﾌﾗｯｼｭ        ", "ﾌﾗｯｼｭ削除    ", "GPS 設定     ", "GPS ﾃﾞｰﾀ", "GPS ﾓｼﾞｭｰﾙ   ", "GPS ﾊﾟﾜｰ     ", "GPS...       ",
            "ｶｰﾄﾘｯｼﾞ取得  ", "設定取得     ", "ｵﾍﾟﾚｰﾀ取得   ", "ﾊﾟﾈﾙ取得     ", "患者取得     ", "応答取得...  ", "GPS取得中    ", "読込完了     ", "取得         ",
            "HID          ", "HID 自動ﾛｯｸ  ", "HID Ctrl文字 ", "HID ﾃﾞｨﾚｲ    ", "HID ｷｰﾎﾞｰﾄﾞ  ", "HID ｵﾌﾟｼｮﾝ   ", "HID 同期     ", "HID iOS      ", "HID ﾉｰﾏﾙ     ", "ﾊﾝﾄﾞｼｪｲｸ     ", "ID           ", "IPｱﾄﾞﾚｽ      ", "IP接続中     ", "画像撮影     ", "失敗         ", "ｲﾝﾌｫﾒｰｼｮﾝ    ", "初期 ﾃﾞｨﾚｲ   ", "初期化       ", "初期化完了...", "入力         ", "探査         ", "完了!!!      ",
            "未ﾀﾞｳﾝﾛｰﾄﾞ   ", "ｱｲﾃﾑ追加!!!  ", "日本語 ﾌｫﾝﾄ  ", "KB 残", "KDCﾒﾆｭｰ      ", "KDCﾓｰﾄﾞ      ", "KDC設定      ", "KDC is not   ", "ﾘｾｯﾄ         ", "長押し       ", "ｷｰ ｸﾘｯｸ音    ", "ｷｰﾊﾟｯﾄﾞ      ", "ﾊﾞｯｸﾗｲﾄ ｷｰ   ", "韓国語 ﾌｫﾝﾄ  ", "Lﾊﾞｰｼﾞｮﾝ以降 ", "言語         ", "残量", "ﾘﾝｸﾀｲﾑｱｳﾄ    ", "ﾘｯｽﾝﾓｰﾄﾞ     ", "ﾛｹｰｼｮﾝ", "ﾛｯｸ中 !!!    ", "DB検索中     ", "ﾊﾞｯﾃﾘｰ低下   ", "MACｱﾄﾞﾚｽ     ", "MFi ﾓｰﾄﾞ     ", "MFi (iPhone) ", "ﾏｽｷﾝｸﾞ       ", "ﾏｽﾀｰﾊﾞｰｺｰﾄﾞ  ", "最大ﾃﾞﾊﾞｲｽ数 ", "最大桁数     ", "ﾒﾓﾘｰ         ", "Memory Isn't ", "ﾒﾓﾘｰｻｲｽﾞ     ", "ﾒﾓﾘｰ状態     ", "ﾒﾓﾘｰ         ", "ﾒﾆｭｰﾊﾞｰｺｰﾄﾞ  ", "ﾒﾆｭｰ...      ", "ﾒｯｾｰｼﾞ...    ", "最小桁数     ",
            "ﾓｰﾄﾞ開始     ", "ﾓｰﾄﾞ停止     ", "ﾐｭｰﾄ         ", "NFC 設定     ", "NFC ﾓｰﾄﾞ     ", "NFC ﾊﾟﾜｰ     ", "新規ﾊﾞｰｺｰﾄﾞ  ", "いいえ", "ｱﾌﾟﾘｹｰｼｮﾝなし", "ﾃﾞﾊﾞｲｽなし   ", "GPSなし!!!   ", "GPSﾃﾞｰﾀなし  ",
            "不一致       ", "ﾃﾞｰﾀ-ｵｰﾊﾞｰ   ", "NFCなし!!!   ", "WiFiなし     ", "ﾃﾞｰﾀなし     ", "機能なし     ", "桁数         ", "空容量なし   ", "ｱﾌﾟﾘｹｰｼｮﾝなし", "送信ﾃﾞｰﾀなし ", "未接続       ", "OCR          ",
            "OFF", "OKﾒｯｾｰｼﾞ     ", "ON", "OPCﾃﾞｰﾀ      ", "OPCﾃﾞｰﾀ!!!   ", "ｵﾝﾀｲﾑ        ", "ｵﾍﾟﾚｰﾀｰ      ", "ｵﾍﾟﾚｰﾀｰID    ", "他のﾊﾞｰｺｰﾄﾞ  ", "ﾍﾟｰｼﾞ", "ﾍﾟｱﾘﾝｸﾞ      ",
            "Parsing DL   ", "ﾃﾞｰﾀ抽出     ", "ﾃﾞｰﾀ抽出表示 ", "患者ID       ", "ﾊﾟｽｺｰﾄﾞ      ", "Passed       ", "Pinｺｰﾄﾞ      ", "Please       ", "狙ってｸﾀﾞｻｲ  ", "充電ｼﾃｸﾀﾞｻｲ  ", "入力ｼﾃｸﾀﾞｻｲ  ", "読取ｼﾃｸﾀﾞｻｲ  ", "ﾘｾｯﾄ ｼﾃｸﾀﾞｻｲ ", "ｽｷｬﾝ ｼﾃｸﾀﾞｻｲ ", "ｾｯﾄ ｼﾃｸﾀﾞｻｲ  ", "ﾀｯﾌﾟ ｼﾃｸﾀﾞｻｲ ", "試みてｸﾀﾞｻｲ  ", "使用 ｼﾃｸﾀﾞｻｲ ", "お待ちｸﾀﾞｻｲ  ",
            "ﾎﾟｰﾄ番号     ", "ﾎﾟｰﾄ ｽﾃｰﾀｽ   ", "郵便ｺｰﾄﾞ     ", "ﾊﾟﾜｰ         ", "電源管理     ", "ﾊﾟﾜｰﾓｰﾄﾞ     ", "電源投入音   ", "ﾊﾟﾜｰ OFF     ", "ﾊﾟﾜｰ ON      ",
            "ﾊﾟﾜｰOFFﾒｯｾｰｼﾞ", "ﾌﾟﾘﾌｨｯｸｽ     ", "Fn+SCAN 押下 ", "↑+SCAN 押下 ", "SCANｷｰ 押下  ", "製品ｺｰﾄﾞ     ", "ﾌﾟﾛﾄｺﾙ       ", "Provisioning ", "数:", "数量...      ", "数量:        ", "Radar        ",
            "読取り       ", "ｽｷｬﾝできます ", "ﾚｺｰﾄﾞﾌｫｰﾏｯﾄ  ", "登録済       ", "ﾘﾘｰｽ時間     ", "ﾘﾘｰｽ中...    ", "要求", "GPSﾘｾｯﾄ      ", "ﾒﾓﾘｰﾘｾｯﾄ     ", "ﾘｾｯﾄ中       ", "ﾘｾｯﾄ中...    ",
            "応答ﾀｲﾑｱｳﾄ   ", "再起動中...  ", "再試行番号   ", "SPP          ", "SPPB_HIDﾓｰﾄﾞ ", "SSID         ", "SSL(ｾｷｭﾘﾃｨ)  ", "ｽｷｬﾝ         ", "ｽｷｬﾝ角度     ", "SCANｷｰ       ", "証明書ｽｷｬﾝ   ",
            "読取失敗     ", "ｽｷｬﾝ ｵﾌﾟｼｮﾝ  ", "読取結果     ", "読取成功     ", "SCANｷｰ 終了  ", "読取 接続のみ", "ｽｷｬﾝﾊﾞｰｺｰﾄﾞ  ", "ｽｸﾛｰﾙ        ", "ｱｸｾｽﾎﾟｲﾝﾄ検索", "INTV 検索    ", "LIAC 検索    ", "ﾅﾝﾊﾞｰ 検索   ", "検索 終了    ", "検索時間     ", "検索中       ", "検索中...    ", "ｾｷｭﾘﾃｨｰﾚﾍﾞﾙ  ", "ｾｶﾝﾀﾞﾘ BT    ", "選択         ", "選択ﾊﾟﾈﾙ     ", "選択済み...  ", "ﾊﾞｰｺｰﾄﾞ送信  ", "ﾃﾞｰﾀ 送信    ", "MSRﾃﾞｰﾀ送信  ", "保存ﾃﾞｰﾀ送信 ", "送信中       ", "ﾃﾞｰﾀ送信中   ", "送信済", "OPCﾃﾞｰﾀ送信済", "ｼﾘｱﾙﾎﾟｰﾄ     ", "ｻｰﾊﾞｰ        ", "ｻｰﾊﾞｰ情報    ", "ｻｰﾊﾞｰﾍﾟｰｼﾞ   ", "ｾｯﾄ          ", "ﾊﾞｰｺｰﾄﾞ設定  ", "ｻｲﾄｻｰﾍﾞｲ     ", "ｽﾘｰﾌﾟ ﾀｲﾑｱｳﾄ ", "開始桁       ", "実行中...    ", "ｽﾃｰﾀｽ        ", "ｽﾃｯﾌﾟ", "停止済み     ", "保存済み...  ", "送信         ", "成功 !!!     ", "成功         ", "ｻﾌｨｯｸｽ       ", "同期         ", "ｼｽﾃﾑ設定     ", "Tﾊﾞｰｼﾞｮﾝ以降 ", "ﾀｰﾐﾈｰﾀｰ      ", "ﾃｽﾄ情報      ", "ﾀｲﾑｱｳﾄ       ", "ﾛｯｸ解除      ", "ﾄｸﾞﾙ中...    ", "桁ｵｰﾊﾞｰです  ", "ﾄﾘｶﾞｰﾓｰﾄﾞ    ", "GPS ON       ", "UID のみ     ", "URL ｱﾄﾞﾚｽ    ", "USB設定      ", "USB ﾃﾞｨｽｸ    ", "USB ﾓｰﾄﾞ     ", "USB ﾎﾟｰﾄ     ", "不明", "ﾛｯｸ解除済み!!", "ﾍﾟｱﾘﾝｸﾞ解除  ", "未送信", "未送信ﾃﾞｰﾀ   ", "Update Period", "時刻更新     ", "更新 ...     ", "更新中 ...   ", "ｱｯﾌﾟｸﾞﾚｰﾄﾞFW ", "ｱｯﾌﾟｸﾞﾚｰﾄﾞ中 ",
            "ｱｯﾌﾟﾛｰﾄﾞ済...", "ｱｯﾌﾟﾛｰﾄﾞ中   ", "ﾃﾞﾌｫﾙﾄを使用 ", "照合する     ", "ﾊﾞｰｼﾞｮﾝ      ", "ﾊﾞｲﾌﾞﾚｰﾀ     ", "ﾃﾞｰﾀ表示     ", "待機中", "待機時間     ", "待機中       ", "待機中...    ", "Null 起動    ", "警告 !!!     ", "送信と保存   ",
            "WiFi         ", "WiFi設定     ", "WiFi F/W...  ", "NFC 書込み   ", "間違い       ", "誤ったﾊﾞｰｺｰﾄﾞ", "誤った設定   ", "はい", "[ﾊﾞｲﾅﾘｰ]     ", "[1対N]       ", "[16進]       ", "[1対1]       ", "[PINｺｰﾄﾞ]    ", "[文字列]     ", "再度 !!!     ",
            "既に使用中   ", "発見ｻﾚﾏｼﾀ... ", "割当て済み!!!", "消去済み..   ", "ﾊﾞｲﾄ", "桁", "collected    ", "ｱｸｾｽﾎﾟｲﾝﾄ接続", "ｻｰﾊﾞｰ接続    ", "correct F/W  ", "ﾃﾞｰﾀ...      ", "消去済み...  ", "入力済み...  ", "新規ｱｲﾃﾑ用   ", "このﾊｰﾄﾞｳｪｱ用",
            "機能         ", "時間", "iPhone/iPad  ", "ｲﾝｽﾄｰﾙ済み.. ", "いっぱいです ", "ﾚﾍﾞﾙ", "ﾏｽﾀｰﾃﾞｰﾀ", "分", "ﾐﾘ秒", "SSL ｵｰﾌﾟﾝ    ", "ﾎﾟｰﾄ番号     ", "問題         ", "読取りﾃﾞｰﾀ...", "読取り中...  ", "RMA問合ｸﾀﾞｻｲ ", "応答...      ", "秒", "送信中...    ", "ｻｰﾊﾞｰ IP     ", "ｻｰﾊﾞｰ URL    ", "ｾｯﾄ ﾌﾟﾛﾄｺﾙ   ", "ﾃﾞｰﾀ保存...  ",
            "保存済み !!! ", "保存済み ﾃﾞｰﾀ", "ﾀｸﾞ          ", "time(s)      ", "ｷｬﾝｾﾙ        ", "ｷｬﾝｾﾙ?       ", "ﾀﾞｳﾝｸﾞﾚｰﾄﾞ?  ", "終了します   ", "ﾎｽﾄへ        ", "送信!!       ", "ｻｰﾊﾞｰﾍ       ", "ｳｪｯｼﾞﾓｰﾄﾞ    ", ""
        };
        /// <summary>
        /// Has no access modifier, so it is private. The only instance this class creates is
        /// Instance. The instance field initializers for the English, Italian, Spanish and Japanese
        /// tables run before this empty body, so those arrays exist as soon as the object does.
        /// </summary>
        MultiLanguage()
        {
        }
        /// <summary>
        /// Builds the table again on every read, and each caller gets a separate array. Changing a
        /// returned array therefore has no effect on later reads. ASCII uses one byte per
        /// character, and the encoder writes '?' for any character outside the ASCII range.
        /// </summary>
        public byte[] English
        {
            get
            {
                return Transform(ENGLISH_TEXT, Encoding.ASCII);
            }
        }
        /// <summary>
        /// Follows the same ISO-8859-1 path as Italian and Spanish. FRENCH_TEXT has five entries.
        /// The result begins with their padded bytes, and everything after them up to TEXT_SIZE is
        /// zero.
        /// </summary>
        public byte[] French
        {
            get
            {
                return Transform(FRENCH_TEXT, Encoding.GetEncoding("iso-8859-1"));
            }
        }
        /// <summary>
        /// Each read encodes every Italian entry again and allocates a new list and array. Every
        /// call returns at least TEXT_SIZE bytes, so a caller that needs the table repeatedly can
        /// keep the returned array.
        /// </summary>
        public byte[] Italian
        {
            get
            {
                return Transform(ITALIAN_TEXT, Encoding.GetEncoding("iso-8859-1"));
            }
        }
        /// <summary>
        /// The encoding is looked up by name on each read. ISO-8859-1 maps the first 256 Unicode
        /// code points one-to-one to single bytes. This is why the Spanish, Italian and French
        /// labels keep a byte count equal to their character count.
        /// </summary>
        public byte[] Spanish
        {
            get
            {
                return Transform(SPANISH_TEXT, Encoding.GetEncoding("iso-8859-1"));
            }
        }
        /// <summary>
        /// Code page 949 is the Windows Korean double-byte code page. If the runtime cannot supply
        /// it, GetEncoding throws before Transform runs. Otherwise the empty table produces
        /// TEXT_SIZE zero bytes.
        /// </summary>
        public byte[] Korean
        {
            get
            {
                return Transform(KOREAN_TEXT, Encoding.GetEncoding(949));
            }
        }
        /// <summary>
        /// If the runtime cannot supply the encoding named "Shift-JIS", GetEncoding throws and no
        /// table is built. Otherwise the bytes follow the one- and two-byte rules described above
        /// the Japanese table.
        /// </summary>
        public byte[] Japanese
        {
            get
            {
                return Transform(JAPANESE_TEXT, Encoding.GetEncoding("Shift-JIS"));
            }
        }

        /// <summary>
        /// Static initializers run in textual order. So this font is read during type
        /// initialization, before kanjifont and before Instance is created, and only once. The name
        /// given here must match the end of the embedded resource's name exactly, because LoadFont
        /// only adds a fixed prefix.
        /// </summary>
        static readonly byte[] ksfont = LoadFont("KsFont.bin");
        /// <summary>
        /// Returns the stored array itself, not a copy. A caller that writes into it changes the
        /// bytes that every later caller sees. The text properties behave differently: they build a
        /// new array on each read.
        /// </summary>
        public byte[] KsFont
        {
            get { return ksfont; }
        }
        /// <summary>
        /// Loaded right after ksfont. If either resource cannot be read, the static initializer
        /// throws. Every later use of MultiLanguage, including Instance, then fails with a
        /// TypeInitializationException.
        /// </summary>
        static readonly byte[] kanjifont = LoadFont("KanjiFont.bin");
        /// <summary>
        /// Follows the same sharing rule as KsFont: the one array read at type initialization is
        /// handed out on every read. Its length is exactly the length of the embedded resource.
        /// </summary>
        public byte[] KanjiFont
        {
            get { return kanjifont; }
        }

        /// <summary>
        /// Set by a static auto-property initializer that comes after ksfont and kanjifont. By C#'s
        /// textual-order rule, both fonts are therefore loaded before this constructor call runs.
        /// This is the one shared object through which the language and font properties are
        /// reached.
        /// </summary>
        public static MultiLanguage Instance { get; } = new MultiLanguage();

        /// <summary>
        /// A font table embedded from src/Fonts (blank placeholders of the font sizes; the real tables are the maker's).
        /// </summary>
        static byte[] LoadFont(string fileName)
        {
            // The resource name is a fixed prefix plus the file name; for example, KsFont.bin is
            // looked up as "ValneNex.Fonts.KsFont.bin". GetManifestResourceStream returns null
            // when no resource has that name. CopyTo below then throws, which aborts type
            // initialization. The using blocks dispose both streams even when copying fails.
            using (Stream stream = typeof(MultiLanguage).Assembly.GetManifestResourceStream("ValneNex.Fonts." + fileName))
            using (MemoryStream memory = new MemoryStream())
            {
                // CopyTo reads from the resource stream's current position to its end. The whole
                // resource ends up in memory, however large it is.
                stream.CopyTo(memory);
                // ToArray returns a new array holding exactly the bytes written, sized to the data
                // rather than to the MemoryStream's internal buffer. That array is what ksfont or
                // kanjifont keeps.
                return memory.ToArray();
            }
        }

        /// <summary>
        /// Worked example with two entries, "Yes" and "         Exit". "Yes" gives 3 bytes plus 13
        /// zeros, reaching 16. The second gives 13 bytes plus 3 zeros, reaching 32. The final fill
        /// then adds 12256 zeros, for 12288 bytes in all. Every non-empty entry thus starts at an
        /// offset that is a multiple of 16, in array order.
        /// </summary>
        byte[] Transform(string[] data, Encoding encoding)
        {
            // Collects the whole output. It grows as entries are added, and nothing limits its
            // size before the final fill.
            List<byte> bytes = new List<byte>();
            // Invariant at the top of each pass: bytes.Count is a multiple of 16. After each
            // entry, zeros are added until that holds again. An entry of 13 bytes gains 3 zeros,
            // 16 bytes gains none, and 17 bytes gains 15. An empty string adds nothing, so it
            // takes no slot at all.
            foreach (string item in data)
            {
                // Byte counts differ from character counts where the encoding uses two bytes per
                // character, as for kanji in Shift-JIS. The alignment below works on bytes, so
                // each entry's slot count comes from this array's length.
                byte[] array = encoding.GetBytes(item);
                // Because the list length is a multiple of 16 before this call, the entry's first
                // byte lands on a 16-byte boundary. An entry of exactly 16 or 32 bytes gets no
                // zero after it. The next entry then follows it directly.
                bytes.AddRange(array);
                while (bytes.Count % 16 != 0) bytes.Add(0);
            }
            // j is an int and TEXT_SIZE is a uint; both are widened to long for the comparison, so
            // it is exact. The loop adds TEXT_SIZE minus the current count of zeros. If the
            // entries already fill 12288 bytes or more, it adds nothing, and the result keeps its
            // full length.
            for (int j = bytes.Count; j < TEXT_SIZE; j++)
                bytes.Add(0);
            // ToArray copies the list into a new array. This is why each read of a text property
            // returns an independent array.
            return bytes.ToArray();
        }
    }
}
