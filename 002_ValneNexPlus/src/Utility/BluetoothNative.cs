/*
 * Declares, for P/Invoke, managed copies of the Windows Bluetooth and device-setup structures,
 * enums and error codes, plus a safe handle for an authentication registration. The sequential
 * structs follow the native field order, so the order and types of their fields must not change.
 * Structures with a size field need it set to their marshalled size before they are passed to the
 * API, and their Initialize methods do this. The registration handle unregisters itself through
 * Bluetooth.BluetoothUnregisterAuthentication when it is disposed or finalized.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace ElnoTra.Utility
{
    #region Win32 structures

    /// <summary>
    /// SYSTEMTIME
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SYSTEMTIME
    {
        /// <summary>
        /// Eight 16-bit fields in native order, 16 bytes in all. BluetoothDeviceInfo embeds two of
        /// these, so any change here moves every later field there.
        /// </summary>
        public ushort wYear;
        public ushort wMonth;
        public ushort wDayOfWeek;
        public ushort wDay;
        public ushort wHour;
        public ushort wMinute;
        public ushort wSecond;
        public ushort wMilliseconds;
    }

    /// <summary>
    /// BLUETOOTH_DEVICE_INFO
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct BluetoothDeviceInfo
    {
        /// <summary>
        /// Zero until Initialize sets it to the marshalled size, and the API rejects a size it does
        /// not expect. Because the field is internal, another assembly can set it only through
        /// Initialize.
        /// </summary>
        internal uint dwSize;
        public ulong address;
        public uint ulClassofDevice;
        /// <summary>
        /// These bools marshal as 4-byte Win32 BOOLs by default, matching the native fields;
        /// one-byte marshalling would misplace every field after them.
        /// </summary>
        public bool fConnected;
        public bool fRemembered;
        public bool fAuthenticated;
        public SYSTEMTIME stLastSeen;
        public SYSTEMTIME stLastUsed;
        /// <summary>
        /// Marshalled as an inline array of 248 UTF-16 characters, which the struct's Unicode
        /// CharSet selects, not as a pointer. It makes up most of the size Initialize measures.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 248)]
        public string szName;

        /// <summary>
        /// Sets the size of the structure; the address already set is kept.
        /// </summary>
        public void Initialize()
        {
            dwSize = (uint)Marshal.SizeOf(typeof(BluetoothDeviceInfo));
        }
    }

    /// <summary>
    /// BLUETOOTH_DEVICE_SEARCH_PARAMS
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct BluetoothDeviceSearchParams
    {
        internal uint dwSize;
        internal bool fReturnAuthenticated;
        internal bool fReturnRemembered;
        internal bool fReturnUnknown;
        internal bool fReturnConnected;
        internal bool fIssueInquiry;
        internal byte cTimeoutMultiplier;
        /// <summary>
        /// With IntPtr.Zero, the default, the search covers every local radio. Sequential layout
        /// pads after the one-byte multiplier so that this pointer sits on its natural boundary, as
        /// in the native struct.
        /// </summary>
        internal IntPtr hRadio;

        internal void Initialize()
        {
            dwSize = (uint)Marshal.SizeOf(typeof(BluetoothDeviceSearchParams));
        }
    }

    /// <summary>
    /// BLUETOOTH_FIND_RADIO_PARAMS
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct BluetoothFindRadioParams
    {
        internal uint dwSize;

        internal void Initialize()
        {
            dwSize = (uint)Marshal.SizeOf(typeof(BluetoothFindRadioParams));
        }
    }

    /// <summary>
    /// SP_DEVINFO_DATA
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SP_DEVINFO_DATA
    {
        /// <summary>
        /// There is no Initialize here, so callers must set cbSize themselves to Marshal.SizeOf of
        /// this struct. That is 28 bytes in a 32-bit process and 32 in a 64-bit one, because
        /// Reserved is pointer-sized.
        /// </summary>
        public uint cbSize;
        public Guid ClassGuid;
        public uint DevInst;
        public IntPtr Reserved;
    }

    /// <summary>
    /// DEVPROPKEY
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct DEVPROPKEY
    {
        internal Guid fmtid;
        internal uint pid;
    }

    /// <summary>
    /// BLUETOOTH_AUTHENTICATION_CALLBACK_PARAMS
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct BLUETOOTH_AUTHENTICATION_CALLBACK_PARAMS
    {
        /// <summary>
        /// Embedded by value, so the whole marshalled BluetoothDeviceInfo comes first and the
        /// offset of every later field depends on its size.
        /// </summary>
        internal BluetoothDeviceInfo deviceInfo;
        internal BluetoothAuthenticationMethod authenticationMethod;
        internal BluetoothIoCapability ioCapability;
        internal BluetoothAuthenticationRequirements authenticationRequirements;
        /// <summary>
        /// One uint covers the native union of numeric value and passkey, since both members are
        /// 32-bit.
        /// </summary>
        internal uint Numeric_Value_Passkey;
    }

    /// <summary>
    /// BLUETOOTH_AUTHENTICATE_RESPONSE with the numeric comparison / passkey information in its union
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 48)]
    internal struct BLUETOOTH_AUTHENTICATE_RESPONSE__NUMERIC_COMPARISON_PASSKEY_INFO
    {
        /// <summary>
        /// Offsets follow the native layout: the address takes 0 to 7, the method 8 to 11, and the
        /// union 12 to 43. That puts negativeResponse at 44, and Size rounds the 45 bytes up to 48
        /// for the 8-byte alignment of the address. Only the union's first 4 bytes, the numeric
        /// value or passkey, are mapped.
        /// </summary>
        [FieldOffset(0)]
        internal ulong bthAddressRemote;
        [FieldOffset(8)]
        internal BluetoothAuthenticationMethod authMethod;
        [FieldOffset(12)]
        internal uint numericComp_passkey;
        [FieldOffset(44)]
        internal byte negativeResponse;
    }

    #endregion

    #region Win32 enumerations and error codes

    /// <summary>
    /// BLUETOOTH_AUTHENTICATION_METHOD
    /// </summary>
    internal enum BluetoothAuthenticationMethod
    {
        /// <summary>
        /// Numbering starts at 1, so OutOfBand is 2, NumericComparison 3, PasskeyNotification 4 and
        /// Passkey 5; a zeroed field is none of these.
        /// </summary>
        Legacy = 1,
        OutOfBand,
        NumericComparison,
        PasskeyNotification,
        Passkey
    }

    /// <summary>
    /// BLUETOOTH_IO_CAPABILITY
    /// </summary>
    internal enum BluetoothIoCapability
    {
        DisplayOnly = 0,
        DisplayYesNo = 1,
        KeyboardOnly = 2,
        NoInputNoOutput = 3,
        Undefined = 0xff
    }

    /// <summary>
    /// BLUETOOTH_AUTHENTICATION_REQUIREMENTS
    /// </summary>
    internal enum BluetoothAuthenticationRequirements
    {
        MITMProtectionNotRequired = 0,
        MITMProtectionRequired = 1,
        MITMProtectionNotRequiredBonding = 2,
        MITMProtectionRequiredBonding = 3,
        MITMProtectionNotRequiredGeneralBonding = 4,
        MITMProtectionRequiredGeneralBonding = 5,
        MITMProtectionNotDefined = 0xff
    }

    /// <summary>
    /// The Win32 error codes Bluetooth compares with.
    /// </summary>
    internal static class ErrorCode
    {
        internal const uint ERROR_SUCCESS = 0;
        internal const uint ERROR_INSUFFICIENT_BUFFER = 122;
    }

    #endregion

    #region Authentication callbacks and registration handle

    /// <summary>
    /// PFN_AUTHENTICATION_CALLBACK
    /// </summary>
    internal delegate bool BluetoothAuthenticationCallback(IntPtr pvParam, ref BluetoothDeviceInfo pDevice);

    /// <summary>
    /// PFN_AUTHENTICATION_CALLBACK_EX
    /// </summary>
    internal delegate bool BluetoothAuthenticationCallbackEx(IntPtr pvParam, ref BLUETOOTH_AUTHENTICATION_CALLBACK_PARAMS pAuthCallbackParams);

    /// <summary>
    /// HBLUETOOTH_AUTHENTICATION_REGISTRATION, released with BluetoothUnregisterAuthentication.
    /// </summary>
    internal sealed class BluetoothAuthenticationRegistrationHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        /// <summary>
        /// Parameterless so that the interop marshaller can create the handle when a native call
        /// returns this type. Passing true makes the handle owned, so ReleaseHandle runs for it.
        /// </summary>
        public BluetoothAuthenticationRegistrationHandle()
            : base(true)
        {
        }

        /// <summary>
        /// The runtime calls this at most once, and only for a valid handle, one that is neither 0
        /// nor -1. Returning the unregister result reports a failed release to the runtime.
        /// </summary>
        protected override bool ReleaseHandle()
        {
            return Bluetooth.BluetoothUnregisterAuthentication(handle);
        }
    }

    #endregion
}
