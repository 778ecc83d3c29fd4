using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace ElnoTra.Utility
{
    /// <summary>
    /// Static wrappers over the Windows Bluetooth and SetupAPI functions. They cover device search,
    /// pairing with an automatic numeric comparison reply, enabling and disabling services, radio
    /// state, and mapping between COM port names, instance IDs, Bluetooth addresses and friendly
    /// names. All state is static, so pairing calls share one registration handle and one set of
    /// result fields.
    /// </summary>
    public class Bluetooth
    {
        #region Native Method Declarations

        /// <summary>
        /// Closes an open object handle.
        /// https://msdn.microsoft.com/en-us/library/windows/desktop/ms724211(v=vs.85).aspx
        /// </summary>
        /// <param name="hObject">A valid handle to an open object.</param>
        /// <returns></returns>
        [DllImport("Kernel32.dll", EntryPoint = "CloseHandle", SetLastError = true)]
        internal static extern bool CloseHandle(IntPtr handle);

        /// <summary>
        /// Returns a handle which will be used in subsequent Bluetooth device enumerations.
        /// https://msdn.microsoft.com/en-us/library/windows/desktop/aa363464(v=vs.85).aspx
        /// </summary>
        /// <param name="pbtdsp">Points to a caller-allocated BLUETOOTH_DEVICE_SEARCH_PARAMS structure containing search criteria.</param>	
        /// <param name="pDeviceInfo">Points to a caller-allocated BLUETOOTH_DEVICE_INFO structure that receives device information.</param>
        /// <returns></returns>
        [DllImport("Irprops.cpl", EntryPoint = "BluetoothFindFirstDevice", SetLastError = true)]
        internal static extern IntPtr BluetoothFindFirstDevice(ref BluetoothDeviceSearchParams pbtdsp, ref BluetoothDeviceInfo pDeviceInfo);

        /// <summary>
        /// Returns one device at a time, which exist in the handle established by BluetoothFindFirstDevice function.
        /// https://msdn.microsoft.com/en-us/library/windows/desktop/aa363460(v=vs.85).aspx
        /// </summary>
        /// <param name="hFind">Handle which identifies the enumeration.</param>
        /// <param name="pDeviceInfo">Point to a caller-allocated BLUETOOTH_DEVICE_INFO structure that receives device information.</param>
        /// <returns></returns>
        [DllImport("Irprops.cpl", EntryPoint = "BluetoothFindNextDevice", SetLastError = true)]
        internal static extern bool BluetoothFindNextDevice(IntPtr hRadio, ref BluetoothDeviceInfo pDeviceInfo);

        /// <summary>
        /// Closes an open Bluetooth device enumeration handle.
        /// https://msdn.microsoft.com/en-us/library/windows/desktop/aa363455(v=vs.85).aspx
        /// </summary>
        /// <param name="hFind">>A valid Bluetooth device search handle obtained by a previous call to the BluetoothFindFirstDevice function.</param>
        /// <returns></returns>
        [DllImport("Irprops.cpl", EntryPoint = "BluetoothFindDeviceClose", SetLastError = true)]
        internal static extern bool BluetoothFindDeviceClose(IntPtr hFind);

        /// <summary>
        /// Registers to be notified when a Bluetooth device requests authentication.
        /// https://msdn.microsoft.com/en-us/library/windows/desktop/aa363475(v=vs.85).aspx
        /// </summary>
        /// <param name="pbtdi">Points to a BLUETOOTH_DEVICE_INFO structure that contains information about the remote device requesting authentication. </param>
        /// <param name="phRegHandle">Receives a handle to the registered callback.</param>
        /// <param name="BluetoothAuthenticationCallback">Points to a BluetoothAuthenticationCallback structure that defines the application-provided callback function.</param>
        /// <param name="pvParam">Points to an application-defined structure that contains data to be passed to the callback function.</param>
        /// <returns></returns>
        [DllImport("Irprops.cpl", EntryPoint = "BluetoothRegisterForAuthentication", SetLastError = true)]
        internal static extern uint BluetoothRegisterForAuthentication(ref BluetoothDeviceInfo pbtdi, out BluetoothAuthenticationRegistrationHandle phRegHandle, BluetoothAuthenticationCallback pfnCallback, IntPtr pvParam);

        /// <summary>
        /// Registers an application-provided callback function that the Bluetooth stack calls when a Bluetooth device requests authentication
        /// https://docs.microsoft.com/en-us/windows/desktop/api/bthprops/nf-bthprops-bluetoothregisterforauthenticationex
        /// </summary>
        /// <param name="pbtdi">Points to a BLUETOOTH_DEVICE_INFO structure that contains information about the remote device requesting authentication.</param>
        /// <param name="phRegHandle">Receives a handle to the registered callback.</param>
        /// <param name="pfnCallbackEx">Points to an application-defined function to call when a Bluetooth device requests authentication.</param>
        /// <param name="pvParam">Points to an application-defined structure that contains data to be passed to the callback function.</param>
        /// <returns></returns>
        [DllImport("Bthprops.cpl", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern uint BluetoothRegisterForAuthenticationEx(ref BluetoothDeviceInfo pbtdi, out BluetoothAuthenticationRegistrationHandle phRegHandle, BluetoothAuthenticationCallbackEx pfnCallbackEx, IntPtr pvParam);

        /// <summary>
        /// Initiates pairing a Bluetooth device.
        /// https://msdn.microsoft.com/en-us/library/windows/desktop/aa363443(v=vs.85).aspx
        /// </summary>
        /// <param name="hwndParentIn">Handle of the window on which you want to display UI.</param>
        /// <param name="hRadio">Handle of the radio to use for connection.</param>
        /// <param name="pbtdiInout">BLUETOOTH_DEVICE_INFO structure that defines the device to pair with.</param>
        /// <param name="pszPasskey">Pointer to a Unicode string that contains the passkey. You may need the actual passkey of the Bluetooth device.</param>
        /// <param name="ulPasskeyLength">Length of pszPasskey.</param>
        /// <returns></returns>
        [DllImport("Irprops.cpl", SetLastError = true)]
        internal static extern uint BluetoothAuthenticateDevice(IntPtr hwndParent, IntPtr hRadio, ref BluetoothDeviceInfo pDeviceInfo, [MarshalAs(UnmanagedType.LPWStr)] string pszPasskey, uint ulPasskeyLength);

        /// <summary>
        /// Initiates pairing a Bluetooth device.
        /// </summary>
        /// <param name="hwndParentIn">Handle of the window on whichyou want to display UI.</param>
        /// <param name="hRadioIn">Handle of the radio to use for connection.</param>
        /// <param name="pbtdiInout">BLUETOOTH_DEVICE_INFO structure that defines the device to pair with.</param>
        /// <param name="pbtOobData">This parameter is reserved. Pass NULL to this parameter.</param>
        /// <param name="authenticationRequirement">This parameter is reserved. Pass MITMProtectionNotDefined to this parameter.</param>
        /// <returns>ERROR_SUCCESS for success. Otherwise, returns an error.</returns>
        [DllImport("Bthprops.cpl", SetLastError = true)]
        internal static extern uint BluetoothAuthenticateDeviceEx(IntPtr hwndParentIn, IntPtr hRadioIn, ref BluetoothDeviceInfo pbtdiInout, byte[] pbtOobData, uint authenticationRequirement);

        /// <summary>
        /// Receives the responses for displaying a passkey and for confirming two six-digit numbers match.
        /// https://msdn.microsoft.com/en-us/library/windows/desktop/aa363449(v=vs.85).aspx
        /// </summary>
        /// <param name="handle">Unused. Set this parameter to NULL.</param>
        /// <param name="pbtdi">Points to a BLUETOOTH_DEVICE_INFO structure that specifies the device with which to authenticate.</param>
        /// <param name="pszPassKey">Points to the Unicode string containing the passkey if the device uses a passkey. Otherwise, this parameter should be set to NULL.</param>
        /// <returns></returns>
        [DllImport("Irprops.cpl", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern uint BluetoothSendAuthenticationResponse(IntPtr handle, ref BluetoothDeviceInfo pbtdi, [MarshalAs(UnmanagedType.LPWStr)] string pszPassKey);

        /// <summary>
        /// Sends the responses for displaying a passkey and for confirming two six-digit numbers match.
        /// https://docs.microsoft.com/en-us/windows/desktop/api/bthprops/nf-bthprops-bluetoothsendauthenticationresponseex
        /// </summary>
        /// <param name="hRadio">Unused. Set this parameter to NULL.</param>
        /// <param name="pauthResponse">Points to a BLUETOOTH_AUTHENTICATE_RESPONSE structure that specifies the result of authenticating the device.</param>
        /// <returns></returns>
        [DllImport("Bthprops.cpl", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern uint BluetoothSendAuthenticationResponseEx(IntPtr hRadio, ref BLUETOOTH_AUTHENTICATE_RESPONSE__NUMERIC_COMPARISON_PASSKEY_INFO pauthResponse);

        /// <summary>
        /// Unregisters the authentication callback.
        /// https://msdn.microsoft.com/en-us/library/windows/desktop/aa363476(v=vs.85).aspx
        /// </summary>
        /// <param name="hRegHandle">Callback handle </param>
        /// <returns></returns>
        [DllImport("Irprops.cpl", EntryPoint = "BluetoothUnregisterAuthentication", SetLastError = true)]
        internal static extern bool BluetoothUnregisterAuthentication(IntPtr hRegHandle);

        /// <summary>
        /// Removes a paired Bluetooth device from the remembered devices cache.
        /// https://msdn.microsoft.com/en-us/library/windows/desktop/aa363447(v=vs.85).aspx
        /// </summary>
        /// <param name="pAddress">>Points to a ULONGLONG containing the Bluetooth address of the device information entry to remove.</param>
        /// <returns></returns>
        [DllImport("Irprops.cpl", EntryPoint = "BluetoothRemoveDevice", SetLastError = true)]
        internal static extern uint BluetoothRemoveDevice(ref ulong pAddress);

        /// <summary>
        /// dwServiceFlags takes 1 to enable and 0 to disable the service. The wrappers below pass
        /// only those two values.
        /// </summary>
        [DllImport("irprops.cpl", SetLastError = true)]
        private static extern uint BluetoothSetServiceState(IntPtr hRadio, ref BluetoothDeviceInfo pbtdi, ref Guid pGuidService, uint dwServiceFlags);

        /// <summary>
        /// Returns the list of devices specified by the setup class GUID.
        /// http://msdn.microsoft.com/en-us/library/windows/hardware/ff551069(v=vs.85).aspx
        /// </summary>
        /// <param name="ClassGuid">A class GUID that specifies which device information set is to be returned.</param>
        /// <param name="Enumerator">Indicates either an instance ID or a device enumerator string.</param>
        /// <param name="hwndParent">This parameter is optional, and can be NULL.</param>
        /// <param name="Flags">Indicates either an instance ID or a device enumerator string.</param>
        /// <returns></returns>
        [DllImport("setupapi.dll", EntryPoint = "SetupDiGetClassDevs", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr SetupDiGetClassDevs(IntPtr ClassGuid, [MarshalAs(UnmanagedType.LPTStr)] string Enumerator, IntPtr hwndParent, uint Flags);

        /// <summary>
        /// Returns the list of devices specified by the setup class GUID.
        /// http://msdn.microsoft.com/en-us/library/windows/hardware/ff551069(v=vs.85).aspx
        /// </summary>
        /// <param name="ClassGuid">A class GUID that specifies which device information set is to be returned.</param>
        /// <param name="Enumerator">Indicates either an instance ID or a device enumerator string.</param>
        /// <param name="hwndParent">This parameter is optional, and can be NULL.</param>
        /// <param name="Flags">Indicates either an instance ID or a device enumerator string.</param>        
        /// <returns></returns>
        [DllImport("setupapi.dll", EntryPoint = "SetupDiGetClassDevs", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr SetupDiGetClassDevs(ref Guid ClassGuid, [MarshalAs(UnmanagedType.LPTStr)] string Enumerator, IntPtr hwndParent, uint Flags);

        /// <summary>
        /// Returns a list of indices of device information in a device information set.
        /// http://msdn.microsoft.com/en-us/library/windows/hardware/ff551010(v=vs.85).aspx
        /// </summary>
        /// <param name="DeviceInfoSet">A pointer to a device information set for which an enumeration of device information structures is requested.</param>
        /// <param name="DeviceInfoData">A pointer to an SP_DEVINFO_DATA structure that receives a device information list item structure.</param>
        /// <param name="MemberIndex">The index in the list for the device information.</param>
        /// <returns></returns>
        [DllImport("setupapi.dll", EntryPoint = "SetupDiEnumDeviceInfo", SetLastError = true)]
        private static extern bool SetupDiEnumDeviceInfo(IntPtr DeviceInfoSet, uint MemberIndex, ref SP_DEVINFO_DATA DeviceInfoData);

        /// <summary>
        /// Returns the properties of specified device information set element.
        /// https://msdn.microsoft.com/en-us/library/windows/hardware/ff550997(v=vs.85).aspx
        /// </summary>
        /// <param name="deviceInfoSet">A pointer to a device information set for which the function should return properties.</param>
        /// <param name="deviceInfoData">A pointer to an SP_DEVINFO_DATA structure that defines the device instance for which the function should return properties.</param>
        /// <param name="propertyKey">A pointer to a DEVPROPKEY structure that specifies the hardware property to be retrieved.</param>
        /// <param name="propertyType">On output, receives a DEVPROPTYPE-typed value that specifies the type of the property.</param>
        /// <param name="propertyBuffer">At input, a pointer to a buffer to receive the property.</param>
        /// <param name="propertyBufferSize">The size of PropertyBuffer, in bytes.</param>
        /// <param name="requiredSize">On output, a pointer to a variable that receives the required size, in bytes, of the buffer.</param>
        /// <param name="flags">This parameter is currently unused and must be set to zero.</param>
        /// <returns></returns>
        [DllImport("setupapi.dll", EntryPoint = "SetupDiGetDevicePropertyW", SetLastError = true)]
        private static extern bool SetupDiGetDevicePropertyW(
            IntPtr deviceInfoSet,
            ref SP_DEVINFO_DATA deviceInfoData,
            ref DEVPROPKEY propertyKey,
            out UInt32 propertyType,
            IntPtr propertyBuffer,
            uint propertyBufferSize,
            out UInt32 requiredSize,
            uint flags);

        /// <summary>
        /// Returns the device instance ID that is associated with a device information element.
        /// http://msdn.microsoft.com/en-us/library/windows/hardware/ff551025(v=vs.85).aspx
        /// </summary>
        /// <param name="deviceInfoSet">A pointer to the device information set that contains the device information element.</param>
        /// <param name="deviceInfoData">A pointer to an SP_DEVINFO_DATA structure that specifies the device information element.</param>
        /// <param name="deviceInstanceId">A pointer to a buffer that receives the device instance ID.</param>
        /// <param name="deviceInstanceIdSize">Size of the buffer, in characters (ANSI or UNICODE), that is pointed to by DeviceInstanceId.</param>
        /// <param name="requiredSize">A pointer to a variable that receives the required size, in characters (ANSI or UNICODE), of the buffer.</param>
        /// <returns></returns>
        [DllImport("setupapi.dll", EntryPoint = "SetupDiGetDeviceInstanceId", SetLastError = true)]
        private static extern bool SetupDiGetDeviceInstanceId(IntPtr deviceInfoSet, ref SP_DEVINFO_DATA deviceInfoData, IntPtr deviceInstanceId, uint deviceInstanceIdSize, out UInt32 requiredSize);

        /// <summary>
        /// Deletes a device information set and frees all associated memory.
        /// http://msdn.microsoft.com/en-us/library/windows/hardware/ff550913(v=vs.85).aspx
        /// </summary>
        /// <param name="DeviceInfoSet">A handle to the device information set to delete.</param>
        /// <returns></returns>
        [DllImport("setupapi.dll", EntryPoint = "SetupDiDestroyDeviceInfoList", SetLastError = true)]
        private static extern bool SetupDiDestroyDeviceInfoList(IntPtr DeviceInfoSet);

        /// <summary>
        /// Determines whether a local Bluetooth radio is connectable.
        /// https://msdn.microsoft.com/en-us/library/windows/desktop/aa363462(v=vs.85).aspx
        /// </summary>
        /// <param name="hRadio">An open radio handle. </param>
        /// <returns></returns>
        [DllImport("Irprops.cpl", EntryPoint = "BluetoothIsConnectable", SetLastError = true)]
        private static extern bool BluetoothIsConnectable(IntPtr hRadio);

        /// <summary>
        /// Determines whether a local Bluetooth radio is discoverable.
        /// https://msdn.microsoft.com/en-us/library/windows/desktop/aa363463(v=vs.85).aspx
        /// </summary>
        /// <param name="hRadio">An open radio handle. </param>
        /// <returns></returns>
        [DllImport("Irprops.cpl", EntryPoint = "BluetoothIsDiscoverable", SetLastError = true)]
        private static extern bool BluetoothIsDiscoverable(IntPtr hRadio);

        /// <summary>
        /// Returns a handle to the first Bluetooth radio that is found while enumerating.
        /// https://msdn.microsoft.com/en-us/library/windows/desktop/aa362882(v=vs.85).aspx
        /// </summary>
        /// <param name="pbtfrp">Bluetooth search parameters</param>
        /// <param name="phRadio">radio handle</param>
        /// <returns></returns>
        [DllImport("irprops.cpl", SetLastError = true)]
        private static extern IntPtr BluetoothFindFirstRadio(ref BluetoothFindRadioParams pbtfrp, out IntPtr phRadio);

        /// <summary>
        /// Finds the next Bluetooth radio device in a system.
        /// https://msdn.microsoft.com/en-us/library/windows/desktop/aa362851(v=vs.85).aspx
        /// </summary>
        /// <param name="hFind">Input handle from BluetoothFindFirstRadio</param>
        /// <param name="phRadio">radio handle</param>
        /// <returns></returns>
        [DllImport("irprops.cpl", SetLastError = true)]
        private static extern bool BluetoothFindNextRadio(IntPtr hFind, out IntPtr phRadio);

        /// <summary>
        /// Closes the specified Bluetooth search handle and stops further enumeration.
        /// https://msdn.microsoft.com/en-us/library/windows/desktop/aa362814(v=vs.85).aspx
        /// </summary>
        /// <param name="hFind">Find handle</param>
        /// <returns></returns>
        [DllImport("irprops.cpl", SetLastError = true)]
        private static extern bool BluetoothFindRadioClose(IntPtr hFind);

        /// <summary>
        /// Returns a specified device property for a device information set element.
        /// http://msdn.microsoft.com/en-us/library/windows/hardware/ff551967(v=vs.85).aspx
        /// </summary>
        /// <param name="DeviceInfoSet">A pointer to the device information set being queried.</param>
        /// <param name="DeviceInfoData">A pointer to an SP_DEVINFO_DATA structure that specifies the device information element being queried.</param>
        /// <param name="Property">The device property being queried.</param>
        /// <param name="PropertyRegDataType">A pointer to a variable that receives the registry data type.</param>
        /// <param name="PropertyBuffer">A pointer to a buffer that receives the requested device property.</param>
        /// <param name="PropertyBufferSize">The size of the Property Buffer</param>
        /// <param name="RequiredSize">Bytes required to save the property</param>
        /// <returns></returns>
        [DllImport("setupapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool SetupDiGetDeviceRegistryProperty(IntPtr DeviceInfoSet, ref SP_DEVINFO_DATA DeviceInfoData, UInt32 Property, ref UInt32 PropertyRegDataType, IntPtr PropertyBuffer, UInt32 PropertyBufferSize, ref UInt32 RequiredSize);

        /// <summary>
        /// Gets an device info data structure representing the parent node of a device in the device tree.
        /// http://msdn.microsoft.com/en-us/library/windows/hardware/ff538924(v=vs.85).aspx
        /// </summary>
        /// <param name="pdnDevInst">The device instance number identifying the parent node.</param>
        /// <param name="dnDevInst">The device instance number identifying the current node.</param>
        /// <param name="ulFlags">Reserved for future use and must be zero.</param>
        /// <returns></returns>
        [DllImport("setupapi.dll", SetLastError = false)]
        public static extern int CM_Get_Parent(out UInt32 pdnDevInst, UInt32 dnDevInst, int ulFlags);

        /// <summary>
        /// Gets the instance ID and specified device instance.
        /// http://msdn.microsoft.com/en-us/library/windows/hardware/ff538844(v=vs.85).aspx
        /// </summary>
        /// <param name="dnDevInst">The device instance number.</param>
        /// <param name="Buffer">The caller-supplied buffer that is filled with a device-instance ID string.</param>
        /// <param name="BufferLen">The length, in characters, of the buffer.</param>
        /// <param name="ulFlags">Currently unused.</param>
        /// <returns></returns>
        [DllImport("setupapi.dll", CharSet = CharSet.Auto, SetLastError = false)]
        public static extern int CM_Get_Device_ID(UInt32 dnDevInst, IntPtr Buffer, int BufferLen, int ulFlags);

        /// <summary>
        /// Gets the registry key for device-specific configuration information.
        /// http://msdn.microsoft.com/en-us/library/windows/hardware/ff549018(v=vs.85).aspx
        /// </summary>
        /// <param name="DeviceInfoSet">A pointer to a device information set that contains the device information element.</param>
        /// <param name="DeviceInfoData">A pointer to an SP_DEVINFO_DATA structure that specifies the device information element.</param>
        /// <param name="Scope">The scope of the key to be opened; assign the value DICS_FLAG_GLOBAL or DICS_FLAG_CONFIGSPECIFIC when Scope is nonzero. This value is 0 when Scope is zero.</param>
        /// <param name="HwProfile">A hardware profile for which the caller wants to open the registry key.</param>
        /// <param name="KeyType">The key type to be opened.</param>
        /// <param name="samDesired">A mask that specifies the access rights.</param>
        /// <returns></returns>
        [DllImport("Setupapi", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern IntPtr SetupDiOpenDevRegKey(
            IntPtr hDeviceInfoSet,
            ref SP_DEVINFO_DATA DeviceInfoData,
            UInt32 Scope,
            UInt32 HwProfile,
            UInt32 KeyType,
            UInt32 samDesired);

        /// <summary>
        /// Retrieves the type and data for a specified value name associated with an open registry key.
        /// http://msdn.microsoft.com/en-us/library/windows/desktop/ms724911(v=vs.85).aspx
        /// </summary>
        /// <param name="hKey">A handle to an open registry key.</param>
        /// <param name="lpValueName">The name of the registry value.</param>
        /// <param name="lpReserved">This parameter is reserved and must be NULL.</param>
        /// <param name="lpType">A pointer to a variable that receives a code indicating the type of data stored in the specified value.</param>
        /// <param name="lpData">A pointer to a buffer that receives the value's data. This parameter can be NULL if the data is not required.</param>
        /// <param name="lpcbData">A pointer to a variable that specifies the size of the buffer pointed to by the lpData parameter, in bytes.</param>
        /// <returns></returns>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int RegQueryValueEx(
            IntPtr hKey,
            string lpValueName,
            uint lpReserved,
            out uint lpType,
            System.Text.StringBuilder lpData,
            ref uint lpcbData);

        /// <summary>
        /// Closes a handle to the specified registry key.
        /// https://docs.microsoft.com/en-us/windows/win32/api/winreg/nf-winreg-regclosekey
        /// </summary>
        /// <param name="hKey">A handle to the open key to be closed.</param>
        /// <returns></returns>
        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern int RegCloseKey(
            IntPtr hKey);

        #endregion

        /// <summary>
        /// This handle is set by AuthenticateDevice and disposed by AuthenticationCallbackEx after
        /// its response. Because it is a single static field, only one pairing registration is
        /// tracked at a time, and a new registration overwrites the previous one.
        /// </summary>
        private static BluetoothAuthenticationRegistrationHandle phRegHandle;

        private static event BluetoothAuthenticationCallback callback;

        /// <summary>
        /// The delegate is kept in this static field so that it stays reachable for as long as
        /// native code may call it. AuthenticateDevice stores it here before passing it to
        /// BluetoothRegisterForAuthenticationEx, so the function pointer the stack holds stays
        /// valid until the callback runs.
        /// </summary>
        private static event BluetoothAuthenticationCallbackEx callbackEx;

        /// <summary>
        /// Only AuthenticationCallbackEx writes this field. It keeps its old value when a pairing
        /// attempt never reaches the callback.
        /// </summary>
        public static BluetoothDeviceInfo LastPairedDevice;

        /// <summary>
        /// This is the failure value compared against every SetupDiGetClassDevs result, alongside
        /// IntPtr.Zero.
        /// </summary>
        public static IntPtr INVALID_HANDLE_VALUE = (IntPtr)(-1);

        /// <summary>
        /// AuthenticateDevice resets this to false after a successful registration, and
        /// AuthenticationCallbackEx sets it to true. Callers can poll it to see whether a response
        /// was attempted for the latest pairing.
        /// </summary>
        public static bool isAuthenticationSent = false;

        /// <summary>
        /// Get DEVPROPKEYs GUIDs
        /// </summary>
        private static Guid DEVPROPGUID_BUS_REPORTED_DEVICE_DESCRIPTION = new Guid(0x540b947e, 0x8b40, 0x45bc, 0xa8, 0xa2, 0x6a, 0x0b, 0x89, 0x4c, 0xbd, 0xa2);
        private static Guid DEVPROPGUID_FRIENDLY_NAME = new Guid(0xa45c254e, 0xdf1c, 0x4efd, 0x80, 0x20, 0x67, 0xd1, 0x46, 0xa8, 0x50, 0xe0);

        /// <summary>
        /// Get DEVPROPKEYs IDs
        /// </summary>
        private const UInt32 DEVPROPID_BUS_REPORTED_DEVICE_DESCRIPTION = 0x4;
        /// <summary>
        /// Paired with DEVPROPGUID_FRIENDLY_NAME in each DEVPROPKEY built below. Both parts must
        /// match for SetupDiGetDevicePropertyW to find the friendly name property.
        /// </summary>
        private const UInt32 DEVPROPID_FRIENDLY_NAME = 0x0E;

        /// <summary>
        /// Get SetupDiGetClassDevs flags
        /// </summary>
        private const uint DIGCF_DEFAULT = 1u;
        private const uint DIGCF_PRESENT = 2u;
        private const uint DIGCF_ALLCLASSES = 4u;
        private const uint DIGCF_PROFILE = 8u;
        private const uint DIGCF_DEVICEINTERFACE = 16u;

        /// <summary>
        /// Gets an BLUETOOTH_DEVICE_INFO structure representing the remote bluetooth device with the specified name.
        /// </summary>
        /// <param name="deviceName">Name of remote bluetooth device</param>
        /// <returns></returns>
        public static BluetoothDeviceInfo GetBluetoothDevice(string deviceName)
        {
            // Default timeout multiplier.
            var timeoutMultiplier = (byte)10;

            // Get the bluetooth device with the default timeout multiplier.
            return GetBluetoothDevice(deviceName, true, true, true, true, true, timeoutMultiplier);
        }

        /// <summary>
        /// Gets an BLUETOOTH_DEVICE_INFO structure representing the remote bluetooth device with the specified name.
        /// </summary>
        /// <param name="deviceName">Name of remote bluetooth device</param>
        /// <param name="returnAuthenticated">Setting this flag to TRUE results in all the remote devices that have been already authenticated being listed. It does not force an inquiry, and therefore the list may not include some devices in its search results.</param>
        /// <param name="returnRemembered">Setting this flag to TRUE results in all the devices that have been remembered by the stack being listed. It does not force an inquiry, and therefore the list may not include some devices in its search results.</param>
        /// <param name="returnConnected">Setting this flag to TRUE results in all the devices that are currently connected being listed.</param>
        /// <param name="returnUnknown">The flag is set to TRUE to be allow search results to include unknown devices. An unknown device is one that is not known to the stack when responding to the BluetoothFindFirstDevice call.</param>
        /// <param name="issueInquiry">When TRUE, the function issues an inquiry request to the bluetooth stack. When looking for a device solely based on past data, or when not trying to discover any new devices, call BluetoothfindFirstDevice with the fIssueInquiry flag set to FALSE.</param>
        /// <param name="timeoutMultiplier">Specifies the length of the inquiry, in 1.28-second units. This value must be a non-zero number. For example,as a rule of thumb, an interval of 10 means an inquiry of 12.8 seconds, and an interval of 5, an inquiry of 6.4 seconds..</param>
        /// <returns></returns>
        public static BluetoothDeviceInfo GetBluetoothDevice(string deviceName, bool returnAuthenticated, bool returnRemembered, bool returnConnected, bool returnUnknown, bool issueInquiry, byte timeoutMultiplier)
        {
            // Instantiate the required Structs
            var dev = new BluetoothDeviceInfo();
            dev.Initialize();

            var bdsp = new BluetoothDeviceSearchParams();
            bdsp.Initialize();
            // The flags and timeout come straight from the caller. A multiplier of 10 means an
            // inquiry of about 10 × 1.28 = 12.8 seconds, and the search may take that long when
            // issueInquiry is true.
            bdsp.fReturnAuthenticated = returnAuthenticated;
            bdsp.fReturnRemembered = returnRemembered;
            bdsp.fReturnConnected = returnConnected;
            bdsp.fReturnUnknown = returnUnknown;
            bdsp.fIssueInquiry = issueInquiry;
            bdsp.cTimeoutMultiplier = timeoutMultiplier;

            // Initiate search 
            IntPtr ptrFound = BluetoothFindFirstDevice(ref bdsp, ref dev);
            Marshal.GetLastWin32Error();

            // This is returned as-is when no device matches or the search cannot start. A miss is
            // therefore a struct that was never initialized or filled by the stack.
            var result = new BluetoothDeviceInfo();

            // Start a loop to search all remote bluetooth devices
            if (ptrFound != IntPtr.Zero)
            {
                // A do-while is used so that the device returned by BluetoothFindFirstDevice is
                // checked before BluetoothFindNextDevice overwrites dev. The name match is exact
                // and case-sensitive, and the first match wins.
                do
                {
                    // If we have a match
                    if (dev.szName.Equals(deviceName))
                    {
                        // Close the bluetooth handle
                        BluetoothFindDeviceClose(ptrFound);

                        // Return the device
                        return dev;
                    }

                    // Reset the device structure
                    dev = new BluetoothDeviceInfo();
                    // Each BluetoothFindNextDevice call gets a freshly created and initialized
                    // struct, so no field of the previous device is passed back in.
                    dev.Initialize();
                } while (BluetoothFindNextDevice(ptrFound, ref dev));

                // Close the bluetooth handle
                BluetoothFindDeviceClose(ptrFound);
            }

            // Device not found, return empty result
            return result;
        }

        /// <summary>
        /// Gets the Bluetooth devices synchronously.
        /// </summary>
        /// <returns>A synchronous bluetooth find operation.</returns>
        public static IList<BluetoothDeviceInfo> GetBluetoothDevices()
        {
            // Default timeout multiplier.
            var timeoutMultiplier = (byte)10;

            // Get the bluetooth device with the default timeout multiplier.
            return GetBluetoothDevices(true, true, true, true, true, timeoutMultiplier);
        }

        /// <summary>
        /// Gets the Bluetooth devices synchronously.
        /// </summary>
        /// <param name="returnAuthenticated">Setting this flag to TRUE results in all the remote devices that have been already authenticated being listed. It does not force an inquiry, and therefore the list may not include some devices in its search results.</param>
        /// <param name="returnRemembered">Setting this flag to TRUE results in all the devices that have been remembered by the stack being listed. It does not force an inquiry, and therefore the list may not include some devices in its search results.</param>
        /// <param name="returnConnected">Setting this flag to TRUE results in all the devices that are currently connected being listed.</param>
        /// <param name="returnUnknown">The flag is set to TRUE to be allow search results to include unknown devices. An unknown device is one that is not known to the stack when responding to the BluetoothFindFirstDevice call.</param>
        /// <param name="issueInquiry">When TRUE, the function issues an inquiry request to the bluetooth stack. When looking for a device solely based on past data, or when not trying to discover any new devices, call BluetoothfindFirstDevice with the fIssueInquiry flag set to FALSE.</param>
        /// <param name="timeoutMultiplier">Specifies the length of the inquiry, in 1.28-second units. This value must be a non-zero number. For example,as a rule of thumb, an interval of 10 means an inquiry of 12.8 seconds, and an interval of 5, an inquiry of 6.4 seconds.</param>
        /// <returns></returns>
        public static IList<BluetoothDeviceInfo> GetBluetoothDevices(bool returnAuthenticated, bool returnRemembered, bool returnConnected, bool returnUnknown, bool issueInquiry, byte timeoutMultiplier)
        {
            // This stays null when BluetoothFindFirstDevice returns a zero handle, so callers get
            // null rather than an empty list when nothing is found.
            IList<BluetoothDeviceInfo> devices = null;

            // Instantiate the required Structs
            var dev = new BluetoothDeviceInfo();
            dev.Initialize();

            var bdsp = new BluetoothDeviceSearchParams();
            bdsp.Initialize();
            bdsp.fReturnAuthenticated = returnAuthenticated;
            bdsp.fReturnRemembered = returnRemembered;
            bdsp.fReturnConnected = returnConnected;
            bdsp.fReturnUnknown = returnUnknown;
            bdsp.fIssueInquiry = issueInquiry;
            bdsp.cTimeoutMultiplier = timeoutMultiplier;

            // Initiate search 
            IntPtr ptrFound = BluetoothFindFirstDevice(ref bdsp, ref dev);
            Marshal.GetLastWin32Error();

            // Start a loop to search all remote bluetooth devices
            if (ptrFound != IntPtr.Zero)
            {
                // The list is created only once a first device exists, and the do-while adds it
                // before anything else. A non-null result therefore always holds at least one
                // entry.
                devices = new List<BluetoothDeviceInfo>();
                do
                {
                    // Add the device to the devices list
                    devices.Add(dev);

                    // Reset the device structure
                    dev = new BluetoothDeviceInfo();
                    // Each BluetoothFindNextDevice call gets a freshly created and initialized
                    // struct, so no field of the previous device is passed back in.
                    dev.Initialize();
                } while (BluetoothFindNextDevice(ptrFound, ref dev));

                // Close the bluetooth handle
                BluetoothFindDeviceClose(ptrFound);
            }

            // Return the list of devices
            return devices;
        }

        /// <summary>
        /// Initiates pairing a Bluetooth device.
        /// http://msdn.microsoft.com/en-us/library/windows/desktop/aa363443(v=vs.85).aspx
        /// </summary>
        /// <param name="deviceAddress"></param>
        /// <returns></returns>
        public static uint AuthenticateDevice(ulong deviceAddress)
        {
            // Invalid Parameter
            if (deviceAddress == 0)
            {
                // A zero address is rejected before any native call, so no callback is registered
                // for it and the static state stays unchanged.
                throw new ArgumentException("\"deviceAddress\" is Zero");
            }

            uint errorCode = (uint)Marshal.GetLastWin32Error();

            BluetoothDeviceInfo btdi = new BluetoothDeviceInfo();
            btdi.address = deviceAddress;
            btdi.Initialize();

            callbackEx = new BluetoothAuthenticationCallbackEx(AuthenticationCallbackEx);
            errorCode = BluetoothRegisterForAuthenticationEx(ref btdi, out phRegHandle, callbackEx, IntPtr.Zero);
            // Pairing starts only after the callback is registered, so the callback is already in
            // place when the stack asks for authentication. When registration fails, pairing is
            // never attempted.
            if (errorCode == ErrorCode.ERROR_SUCCESS)
            {
                // The flag is cleared before pairing, so a true value afterwards comes from this
                // attempt's callback and not from an earlier one.
                isAuthenticationSent = false;

                byte[] pbtOobData = null;
                // No window handle, no radio handle and no out-of-band data are passed, and no
                // man-in-the-middle protection is required.
                errorCode = BluetoothAuthenticateDeviceEx(IntPtr.Zero, IntPtr.Zero, ref btdi, pbtOobData, (uint)BluetoothAuthenticationRequirements.MITMProtectionNotRequired);
            }
            // The registration error is returned when registration fails; otherwise the result of
            // BluetoothAuthenticateDeviceEx is returned. ERROR_SUCCESS therefore means both steps
            // succeeded.
            return errorCode;
        }

        /// <summary>
        /// Unregisters the authentication callback.
        /// </summary>
        /// <param name="hRegHandle">Callback handle</param>
        /// <returns></returns>
        public static bool UnregisterAuthentication(IntPtr hRegHandle)
        {
            return BluetoothUnregisterAuthentication(hRegHandle);
        }

        /// <summary>
        /// Removes a paired Bluetooth device from the remembered devices cache.
        /// http://msdn.microsoft.com/en-us/library/windows/desktop/aa363447(v=vs.85).aspx
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public static uint RemoveDevice(ulong address)
        {
            Marshal.GetLastWin32Error();

            // The call works on this method's own copy of the address, so the caller's variable is
            // never changed. The native status is returned as-is.
            uint status = BluetoothRemoveDevice(ref address);
            return status;
        }

        /// <summary>
        /// Callback to handle Legacy and Secure Simple Pairing passkey authentication requests.
        /// https://msdn.microsoft.com/en-us/library/windows/desktop/aa363475(v=vs.85).aspx
        /// </summary>
        /// <param name="pvParam">Points to an application-defined structure that contains data to be passed to the callback function.</param>
        /// <param name="pDevice">Points to a BLUETOOTH_DEVICE_INFO structure that is identical to the structure provided as input to the BluetoothRegisterForAuthentication function.</param>
        /// <returns></returns>
        private static bool AuthenticationCallback(IntPtr pvParam, ref BluetoothDeviceInfo pDevice)
        {
            // Since this method is useless, just return false for FAIL
            return false;
        }

        /// <summary>
        /// Called by the system to allow an application to perform authentication during the pairing process instead of relying on the system to authenticate the device.
        /// https://docs.microsoft.com/en-us/windows/desktop/api/bthprops/nc-bthprops-pfn_bluetooth_authentication_callback_ex
        /// </summary>
        /// <param name="pvParam">Points to an application-defined structure that contains data to be passed to the callback function.</param>
        /// <param name="pAuthCallbackParams">Points to a BLUETOOTH_AUTHENTICATION_CALLBACK_PARAMS structure containing parameter information for the callback function.</param>
        /// <returns></returns>
        private static bool AuthenticationCallbackEx(IntPtr pvParam, ref BLUETOOTH_AUTHENTICATION_CALLBACK_PARAMS pAuthCallbackParams)
        {
            // This starts true and becomes false only when BluetoothSendAuthenticationResponseEx
            // fails. It is handed back to the stack as the callback result.
            bool success = true;

            Marshal.GetLastWin32Error();

            // BLUETOOTH_AUTHENTICATE_RESPONSE_ with NUMERIC_COMPARISON_PASSCODE_INFO and PASSCODE_INFO in the union

            BLUETOOTH_AUTHENTICATE_RESPONSE__NUMERIC_COMPARISON_PASSKEY_INFO authResponse = new BLUETOOTH_AUTHENTICATE_RESPONSE__NUMERIC_COMPARISON_PASSKEY_INFO();
            // The method is always set to numeric comparison, whatever the callback parameters
            // report. The device's numeric value is sent back unchanged in the passkey field.
            authResponse.authMethod = BluetoothAuthenticationMethod.NumericComparison;
            // The response is addressed to the device the stack reported in the callback, not to
            // the address the caller passed to AuthenticateDevice.
            authResponse.bthAddressRemote = pAuthCallbackParams.deviceInfo.address;
            authResponse.numericComp_passkey = pAuthCallbackParams.Numeric_Value_Passkey;
            // Zero makes this a positive response. The value reported by the device is accepted
            // without any user confirmation.
            authResponse.negativeResponse = 0;

            // pvParam is the value given at registration, and AuthenticateDevice always registers
            // with IntPtr.Zero, so the radio handle argument here is always zero.
            uint errorCode = BluetoothSendAuthenticationResponseEx(pvParam, ref authResponse);
            if (errorCode != ErrorCode.ERROR_SUCCESS)
            {
                success = false;
            }

            // This flag is set even when sending the response failed. It only tells callers that a
            // response was attempted; success shows up only in the value returned to the stack.
            isAuthenticationSent = true;
            // The device is copied from the callback parameters, so after pairing returns callers
            // can read which device was answered.
            LastPairedDevice = pAuthCallbackParams.deviceInfo;

            // The registration is disposed after the first response is sent, so each successful
            // call to AuthenticateDevice answers at most one authentication request through this
            // callback.
            if (!phRegHandle.IsClosed)
            {
                phRegHandle.Dispose();
            }

            return success;
        }

        /// <summary>
        /// Enables the service named by uuid on deviceInfo by passing 1 as the service flag, with
        /// IntPtr.Zero as the radio handle. The native status is returned unchanged.
        /// </summary>
        public static uint SetServiceState(BluetoothDeviceInfo deviceInfo, Guid uuid)
        {
            uint result = BluetoothSetServiceState(IntPtr.Zero, ref deviceInfo, ref uuid, 1u);

            return result;
        }

        /// <summary>
        /// This is the same call with flag 0, which disables the service. The native status is
        /// returned unchanged.
        /// </summary>
        public static uint RemoveServiceState(BluetoothDeviceInfo deviceInfo, Guid uuid)
        {
            uint result = BluetoothSetServiceState(IntPtr.Zero, ref deviceInfo, ref uuid, 0u);

            return result;
        }

        /// <summary>
        /// Finds the Bluetooth MAC Address (as a ulong) for the specified Bluetooth Device.
        /// Example: For the K500, the comPort should be the Bluetooth COM Port.
        /// This method will return the 6-byte MAC Address of that particular device..
        /// </summary>
        /// <param name="comPort">COM Port to search a Bluetooth Device</param>
        /// <returns>MAC Address (ulong) of the specified Bluetooth Device</returns>
        public static ulong GetBTAddressFromComPort(string comPort)
        {
            // Returns 0 when the list cannot be opened, no port name matches, or the matching port
            // has no BTHENUM ID. A parsed address of 0 looks the same as any of these.
            IntPtr hDeviceInfoSet;
            uint errorCode;

            ulong btAddress = 0;

            // Only present devices of the guidPorts setup class are listed. comPort is matched
            // against the parenthesised part of their friendly names.
            Guid guidPorts = new Guid("{4d36e978-e325-11ce-bfc1-08002be10318}");

            hDeviceInfoSet = SetupDiGetClassDevs(ref guidPorts, null, IntPtr.Zero, DIGCF_PRESENT);
            errorCode = (uint)Marshal.GetLastWin32Error();
            // Both zero and INVALID_HANDLE_VALUE count as failure, and 0 is returned, meaning no
            // address was found.
            if (hDeviceInfoSet == IntPtr.Zero)
            {
                return btAddress;
            }
            if (hDeviceInfoSet == INVALID_HANDLE_VALUE)
            {
                return btAddress;
            }

            // Initialize an SP_DEVINFO_DATA structure.
            SP_DEVINFO_DATA DeviceInfoData;
            DeviceInfoData = new SP_DEVINFO_DATA();
            // cbSize must be set before SetupDiEnumDeviceInfo is called. The same struct is reused
            // for every index.
            DeviceInfoData.cbSize = (uint)Marshal.SizeOf(DeviceInfoData);

            // The loop has no bound of its own. It ends when SetupDiEnumDeviceInfo fails after the
            // last index, or when a matching port has been handled.
            for (int i = 0; ; ++i)
            {
                if (!SetupDiEnumDeviceInfo(hDeviceInfoSet, (uint)i, ref DeviceInfoData))
                {
                    errorCode = (uint)Marshal.GetLastWin32Error();
                    break;
                }

                //
                // Get Friendly Name
                //

                UInt32 prop;

                UInt32 propertyRequiredBytes = 0;
                // A zero-length pinned array keeps the handle allocated from the start. This way,
                // every Free before a reallocation, and the Free at the end of the loop, always
                // finds an allocated handle.
                GCHandle unmangedFriendlyName = GCHandle.Alloc(new byte[propertyRequiredBytes], GCHandleType.Pinned);
                IntPtr ptrFriendlyName = unmangedFriendlyName.AddrOfPinnedObject();

                var propKeyFriendlyName = new DEVPROPKEY();
                propKeyFriendlyName.fmtid = DEVPROPGUID_FRIENDLY_NAME;
                propKeyFriendlyName.pid = DEVPROPID_FRIENDLY_NAME;

                // The first call, with no buffer and size 0, only asks for the size. It is
                // expected to fail, and the needed byte count arrives in propertyRequiredBytes.
                if (!SetupDiGetDevicePropertyW(hDeviceInfoSet, ref DeviceInfoData, ref propKeyFriendlyName, out prop, IntPtr.Zero, 0, out propertyRequiredBytes, 0))
                {
                    errorCode = (uint)Marshal.GetLastWin32Error();
                    // The code continues only when a size came back. Any other error skips this
                    // device and moves to the next index.
                    if (propertyRequiredBytes > 0 &&
                        (errorCode == ErrorCode.ERROR_SUCCESS || errorCode == ErrorCode.ERROR_INSUFFICIENT_BUFFER))
                    {
                        byte[] tempBuffer = new byte[propertyRequiredBytes];
                        unmangedFriendlyName.Free();
                        unmangedFriendlyName = GCHandle.Alloc(tempBuffer, GCHandleType.Pinned);
                        ptrFriendlyName = unmangedFriendlyName.AddrOfPinnedObject();

                        // The second call fills a buffer of exactly the reported size, so the copy
                        // below reads no more than the stack wrote.
                        if (SetupDiGetDevicePropertyW(hDeviceInfoSet, ref DeviceInfoData, ref propKeyFriendlyName, out prop, ptrFriendlyName, propertyRequiredBytes, out propertyRequiredBytes, 0))
                        {
                            errorCode = (uint)Marshal.GetLastWin32Error();
                            if (propertyRequiredBytes > 0 && errorCode == ErrorCode.ERROR_SUCCESS)
                            {
                                byte[] friendlyNameBuffer = new byte[propertyRequiredBytes];
                                Marshal.Copy(ptrFriendlyName, friendlyNameBuffer, 0, (int)propertyRequiredBytes);
                                errorCode = (uint)Marshal.GetLastWin32Error();
                                if (friendlyNameBuffer != null && errorCode == ErrorCode.ERROR_SUCCESS)
                                {
                                    // SetupDiGetDevicePropertyW returns the name as UTF-16, so it
                                    // is decoded as Unicode. A terminating null stays at the end
                                    // of the string.
                                    string friendlyName = System.Text.Encoding.Unicode.GetString(friendlyNameBuffer);

                                    if (!string.IsNullOrEmpty(friendlyName) && friendlyName.Contains("(COM"))
                                    {
                                        // For a name like "Serial Link (COM7)", comPortStart is
                                        // the index after the last '(' and comPortLength runs up
                                        // to the last ')', giving "COM7". Anything after ')', such
                                        // as the null, is left out.
                                        var comPortStart = friendlyName.LastIndexOf('(') + 1;
                                        var comPortLength = friendlyName.LastIndexOf(')') - comPortStart;
                                        friendlyName = friendlyName.Substring(comPortStart, comPortLength);

                                        // The comparison is exact and case-sensitive: "com7" does
                                        // not match "COM7".
                                        if (friendlyName.Equals(comPort))
                                        {
                                            // This is reused as the ID buffer size in bytes. 4096
                                            // bounds the ID length accepted through the ANSI entry
                                            // point.
                                            propertyRequiredBytes = 4096;

                                            byte[] deviceInfoBuffer = new byte[propertyRequiredBytes];
                                            unmangedFriendlyName.Free();
                                            unmangedFriendlyName = GCHandle.Alloc(deviceInfoBuffer, GCHandleType.Pinned);
                                            ptrFriendlyName = unmangedFriendlyName.AddrOfPinnedObject();

                                            // Every failure from here on breaks out of the whole
                                            // loop, not just this device. Once a port's name
                                            // matches, that port alone decides the result, and any
                                            // failure makes the method return 0.
                                            if (!SetupDiGetDeviceInstanceId(hDeviceInfoSet, ref DeviceInfoData, ptrFriendlyName, propertyRequiredBytes, out propertyRequiredBytes))
                                            {
                                                unmangedFriendlyName.Free();
                                                break;
                                            }

                                            errorCode = (uint)Marshal.GetLastWin32Error();
                                            if (propertyRequiredBytes <= 0 || errorCode != ErrorCode.ERROR_SUCCESS)
                                            {
                                                unmangedFriendlyName.Free();
                                                break;
                                            }

                                            friendlyNameBuffer = new byte[propertyRequiredBytes];
                                            Marshal.Copy(ptrFriendlyName, friendlyNameBuffer, 0, (int)propertyRequiredBytes);
                                            errorCode = (uint)Marshal.GetLastWin32Error();
                                            if (friendlyNameBuffer == null || errorCode != ErrorCode.ERROR_SUCCESS)
                                            {
                                                unmangedFriendlyName.Free();
                                                break;
                                            }

                                            // SetupDiGetDeviceInstanceId is declared without a
                                            // CharSet, so the ANSI entry point is bound. The ID is
                                            // therefore decoded with the system ANSI code page,
                                            // and its byte count equals its character count,
                                            // terminating null included.
                                            string deviceInfo = System.Text.Encoding.Default.GetString(friendlyNameBuffer);
                                            // Only IDs from the BTHENUM enumerator carry an
                                            // address. A port whose COM name matches but has any
                                            // other ID ends the search with 0.
                                            if (string.IsNullOrEmpty(deviceInfo) || !deviceInfo.Contains("BTHENUM"))
                                            {
                                                unmangedFriendlyName.Free();
                                                break;
                                            }

                                            // The address is taken from the fifth '&'-separated
                                            // field, cut at its first '_'. For an ID shaped like
                                            // "A&B&C&D&0A1B2C3D4E5F_X" this gives "0A1B2C3D4E5F".
                                            // The ID must therefore have at least five
                                            // '&'-separated fields.
                                            deviceInfo = deviceInfo.ToString().Split('&')[4].Split('_')[0];
                                            // The text is parsed as base 16, so "0A1B2C3D4E5F"
                                            // becomes 0x0A1B2C3D4E5F. Text containing any non-hex
                                            // character throws FormatException.
                                            btAddress = Convert.ToUInt64(deviceInfo, 16);
                                            unmangedFriendlyName.Free();
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // This frees the handle only when no branch above has freed it. Every path that
                // frees early also breaks, so the handle is never freed twice.
                if (unmangedFriendlyName.IsAllocated)
                {
                    unmangedFriendlyName.Free();
                }
            }

            // This runs after every break, so the list is released on all paths except the two
            // early returns, where no list was opened.
            SetupDiDestroyDeviceInfoList(hDeviceInfoSet);
            return btAddress;
        }

        /// <summary>
        /// Returns the full friendly name of the first present port whose parenthesised part equals
        /// comPort. The name is returned as decoded, including any trailing null characters.
        /// Returns an empty string when the list cannot be opened or no port matches.
        /// </summary>
        public static string GetFriendlyNameFromComPort(string comPort)
        {
            IntPtr hDeviceInfoSet;
            uint errorCode;

            var friendlyName = string.Empty;

            Guid guidPorts = new Guid("{4d36e978-e325-11ce-bfc1-08002be10318}");

            hDeviceInfoSet = SetupDiGetClassDevs(ref guidPorts, null, IntPtr.Zero, DIGCF_PRESENT);
            errorCode = (uint)Marshal.GetLastWin32Error();

            if (hDeviceInfoSet == IntPtr.Zero)
            {
                return friendlyName;
            }
            if (hDeviceInfoSet == INVALID_HANDLE_VALUE)
            {
                return friendlyName;
            }

            // Initialize an SP_DEVINFO_DATA structure.
            SP_DEVINFO_DATA DeviceInfoData;
            DeviceInfoData = new SP_DEVINFO_DATA();
            DeviceInfoData.cbSize = (uint)Marshal.SizeOf(DeviceInfoData);

            for (int i = 0; ; ++i)
            {
                if (!SetupDiEnumDeviceInfo(hDeviceInfoSet, (uint)i, ref DeviceInfoData))
                {
                    errorCode = (uint)Marshal.GetLastWin32Error();
                    break;
                }

                //
                // Friendly Name
                //
                UInt32 prop;
                UInt32 propertyRequiredBytes = 0;
                GCHandle unmangedFriendlyName = GCHandle.Alloc(new byte[propertyRequiredBytes], GCHandleType.Pinned);
                IntPtr ptrFriendlyName = unmangedFriendlyName.AddrOfPinnedObject();

                var propKeyFriendlyName = new DEVPROPKEY();
                propKeyFriendlyName.fmtid = DEVPROPGUID_FRIENDLY_NAME;
                propKeyFriendlyName.pid = DEVPROPID_FRIENDLY_NAME;

                if (!SetupDiGetDevicePropertyW(hDeviceInfoSet, ref DeviceInfoData, ref propKeyFriendlyName, out prop, IntPtr.Zero, 0, out propertyRequiredBytes, 0))
                {
                    errorCode = (uint)Marshal.GetLastWin32Error();
                    if (propertyRequiredBytes > 0 &&
                        (errorCode == ErrorCode.ERROR_SUCCESS || errorCode == ErrorCode.ERROR_INSUFFICIENT_BUFFER))
                    {
                        byte[] tempBuffer = new byte[propertyRequiredBytes];
                        unmangedFriendlyName.Free();
                        unmangedFriendlyName = GCHandle.Alloc(tempBuffer, GCHandleType.Pinned);
                        ptrFriendlyName = unmangedFriendlyName.AddrOfPinnedObject();

                        if (SetupDiGetDevicePropertyW(hDeviceInfoSet, ref DeviceInfoData, ref propKeyFriendlyName, out prop, ptrFriendlyName, propertyRequiredBytes, out propertyRequiredBytes, 0))
                        {
                            errorCode = (uint)Marshal.GetLastWin32Error();
                            if (propertyRequiredBytes > 0 && errorCode == ErrorCode.ERROR_SUCCESS)
                            {
                                byte[] friendlyNameBuffer = new byte[propertyRequiredBytes];
                                Marshal.Copy(ptrFriendlyName, friendlyNameBuffer, 0, (int)propertyRequiredBytes);
                                errorCode = (uint)Marshal.GetLastWin32Error();
                                if (friendlyNameBuffer != null && errorCode == ErrorCode.ERROR_SUCCESS)
                                {
                                    string name = System.Text.Encoding.Unicode.GetString(friendlyNameBuffer);

                                    if (!string.IsNullOrEmpty(name) && name.Contains("(COM"))
                                    {
                                        var comPortStart = name.LastIndexOf("(") + 1;
                                        var comPortLength = name.LastIndexOf(")") - comPortStart;
                                        var result = name.Substring(comPortStart, comPortLength);

                                        // Null characters are stripped before comparing. The
                                        // comparison itself is exact and case-sensitive, so "com3"
                                        // does not match "COM3".
                                        if (result.Replace("\0", string.Empty).Equals(comPort))
                                        {
                                            // The name is kept as decoded, without removing null
                                            // characters.
                                            friendlyName = name;
                                            unmangedFriendlyName.Free();
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                if (unmangedFriendlyName.IsAllocated)
                {
                    unmangedFriendlyName.Free();
                }
            }

            SetupDiDestroyDeviceInfoList(hDeviceInfoSet);
            return friendlyName;
        }

        /// <summary>
        /// Finds the Bluetooth Friendly Name (string) for the specified Bluetooth Device.
        /// Example: For the K500, the btAddress should be a 6-byte number
        /// (indicating the Bluetooth MAC Address of the K500 device you wish to connect with).
        /// This method will return the name of that particular device (i.e. KDC180-54)..
        /// </summary>
        /// <param name="btAddress">6-Byte MAC Address of the Bluetooth Device</param>
        /// <returns>Friendly name of the specified Bluetooth Device</returns>
        public static string GetBTNameFromBTAddress(ulong btAddress)
        {
            // 1. Getting a set of existing devices
            IntPtr hDeviceInfoSet = SetupDiGetClassDevs(IntPtr.Zero, null, IntPtr.Zero, DIGCF_ALLCLASSES);
            // A null class GUID with DIGCF_ALLCLASSES lists devices of every class. DIGCF_PRESENT
            // is not given, so devices that are not present are included and the loop can run
            // long.
            uint errorCode = (uint)Marshal.GetLastWin32Error();

            if (hDeviceInfoSet == IntPtr.Zero)
            {
                return string.Empty;
            }
            if (hDeviceInfoSet == INVALID_HANDLE_VALUE)
            {
                return string.Empty;
            }

            // Initialize an SP_DEVINFO_DATA structure.
            SP_DEVINFO_DATA DeviceInfoData;
            DeviceInfoData = new SP_DEVINFO_DATA();
            DeviceInfoData.cbSize = (uint)Marshal.SizeOf(DeviceInfoData);

            for (int i = 0; ; ++i)
            {
                // At the end of the device information set (all devices in device information set fetched), exit loop
                if (!SetupDiEnumDeviceInfo(hDeviceInfoSet, (uint)i, ref DeviceInfoData))
                {
                    errorCode = (uint)Marshal.GetLastWin32Error();
                    break;
                }

                // Get the device instance ID that is associated with a device information element

                UInt32 prop;
                // This starts as the ID buffer size: 256 characters, one byte each through the
                // ANSI entry point. An ID needing more makes the call fail, and the device is
                // skipped.
                UInt32 propertyRequiredBytes = 256;
                GCHandle unmangedIdBuffer = GCHandle.Alloc(new byte[propertyRequiredBytes], GCHandleType.Pinned);
                IntPtr ptrIdBuffer = unmangedIdBuffer.AddrOfPinnedObject();

                // Fetching the deviceInstanceID we extract the Bluetooth address from a string
                if (SetupDiGetDeviceInstanceId(hDeviceInfoSet, ref DeviceInfoData, ptrIdBuffer, propertyRequiredBytes, out propertyRequiredBytes))
                {
                    errorCode = (uint)Marshal.GetLastWin32Error();
                    if (propertyRequiredBytes > 0 && errorCode == ErrorCode.ERROR_SUCCESS)
                    {
                        byte[] idBuffer = new byte[propertyRequiredBytes];
                        Marshal.Copy(ptrIdBuffer, idBuffer, 0, (int)propertyRequiredBytes);
                        errorCode = (uint)Marshal.GetLastWin32Error();

                        if (idBuffer != null && errorCode == ErrorCode.ERROR_SUCCESS)
                        {
                            // The ID is decoded as ANSI to match the bound entry point. The
                            // terminating null is kept because the copy length includes it, but it
                            // does not affect the substring test below.
                            string instanceId = System.Text.Encoding.Default.GetString(idBuffer);

                            // The address is formatted as upper-case hex without leading zeros, so
                            // 0x000A1B2C3D4E becomes "A1B2C3D4E". The match is a substring test
                            // anywhere in the ID, so those digits in any position count as a
                            // match.
                            if (!string.IsNullOrEmpty(instanceId) && instanceId.Contains(btAddress.ToString("X")))
                            {
                                var propKeyFriendlyName = new DEVPROPKEY();
                                propKeyFriendlyName.fmtid = DEVPROPGUID_FRIENDLY_NAME;
                                propKeyFriendlyName.pid = DEVPROPID_FRIENDLY_NAME;

                                // This uses the same two-call size query as the port lookups. The
                                // ID buffer is freed and replaced with one of exactly the reported
                                // property size.
                                if (!SetupDiGetDevicePropertyW(hDeviceInfoSet, ref DeviceInfoData, ref propKeyFriendlyName, out prop, IntPtr.Zero, 0, out propertyRequiredBytes, 0))
                                {
                                    errorCode = (uint)Marshal.GetLastWin32Error();
                                    if (propertyRequiredBytes > 0 &&
                                        (errorCode == ErrorCode.ERROR_SUCCESS || errorCode == ErrorCode.ERROR_INSUFFICIENT_BUFFER))
                                    {
                                        byte[] tempBuffer = new byte[propertyRequiredBytes];
                                        if (unmangedIdBuffer.IsAllocated)
                                        {
                                            unmangedIdBuffer.Free();
                                        }
                                        unmangedIdBuffer = GCHandle.Alloc(tempBuffer, GCHandleType.Pinned);
                                        ptrIdBuffer = unmangedIdBuffer.AddrOfPinnedObject();

                                        if (SetupDiGetDevicePropertyW(hDeviceInfoSet, ref DeviceInfoData, ref propKeyFriendlyName, out prop, ptrIdBuffer, propertyRequiredBytes, out propertyRequiredBytes, 0))
                                        {
                                            errorCode = (uint)Marshal.GetLastWin32Error();
                                            if (propertyRequiredBytes > 0 &&
                                                errorCode == ErrorCode.ERROR_SUCCESS)
                                            {
                                                idBuffer = new byte[propertyRequiredBytes];
                                                Marshal.Copy(ptrIdBuffer, idBuffer, 0, (int)propertyRequiredBytes);
                                                errorCode = (uint)Marshal.GetLastWin32Error();
                                                if (idBuffer != null &&
                                                    errorCode == ErrorCode.ERROR_SUCCESS)
                                                {
                                                    // The property comes from the wide
                                                    // SetupDiGetDevicePropertyW, so it is decoded as
                                                    // UTF-16.
                                                    string friendlyName = System.Text.Encoding.Unicode.GetString(idBuffer);

                                                    if (!string.IsNullOrEmpty(friendlyName))
                                                    {
                                                        // Only names containing one of the two upper-case
                                                        // substrings are returned. A matching ID whose name
                                                        // has neither substring keeps the search going.
                                                        if (friendlyName.ToUpper().Contains("KDC") || friendlyName.ToUpper().Contains("K500"))
                                                        {
                                                            // Null characters are removed before returning, so
                                                            // the name carries no terminator.
                                                            // GetFriendlyNameFromComPort does not do this.
                                                            friendlyName = friendlyName.Replace("\0", string.Empty);
                                                            // Both the pinned buffer and the device list are
                                                            // released here because the early return skips the
                                                            // cleanup after the loop.
                                                            unmangedIdBuffer.Free();
                                                            SetupDiDestroyDeviceInfoList(hDeviceInfoSet);
                                                            return friendlyName;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                if (unmangedIdBuffer.IsAllocated)
                {
                    unmangedIdBuffer.Free();
                }
            }

            SetupDiDestroyDeviceInfoList(hDeviceInfoSet);
            return string.Empty;
        }

        /// <summary>
        /// Returns the text between the last '(' and the last ')' of the friendly name of the first
        /// device whose instance ID contains the address in hex. For example, "Link (COM5)" gives
        /// "COM5". Returns an empty string when the list cannot be opened or nothing matches.
        /// Devices of every class are searched, including ones not present.
        /// </summary>
        public static string GetComPortFromBTAddress(ulong btAddress)
        {
            // 1. Getting a set of existing devices
            IntPtr hDeviceInfoSet = SetupDiGetClassDevs(IntPtr.Zero, null, IntPtr.Zero, DIGCF_ALLCLASSES);
            uint errorCode = (uint)Marshal.GetLastWin32Error();

            if (hDeviceInfoSet == IntPtr.Zero)
            {
                return string.Empty;
            }
            if (hDeviceInfoSet == INVALID_HANDLE_VALUE)
            {
                return string.Empty;
            }

            // Initialize an SP_DEVINFO_DATA structure.
            SP_DEVINFO_DATA DeviceInfoData;
            DeviceInfoData = new SP_DEVINFO_DATA();
            DeviceInfoData.cbSize = (uint)Marshal.SizeOf(DeviceInfoData);

            for (int i = 0; ; ++i)
            {
                // At the end of the device information set (all devices in device information set fetched), exit loop
                if (!SetupDiEnumDeviceInfo(hDeviceInfoSet, (uint)i, ref DeviceInfoData))
                {
                    errorCode = (uint)Marshal.GetLastWin32Error();
                    break;
                }

                // Get the device instance ID that is associated with a device information element

                UInt32 prop;
                // This starts as the ID buffer size: 256 one-byte characters through the ANSI
                // entry point. A longer ID makes the call fail, and the device is skipped.
                UInt32 propertyRequiredBytes = 256;
                GCHandle unmangedIdBuffer = GCHandle.Alloc(new byte[propertyRequiredBytes], GCHandleType.Pinned);
                IntPtr ptrIdBuffer = unmangedIdBuffer.AddrOfPinnedObject();

                // Fetching the deviceInstanceID we extract the Bluetooth address from a string
                if (SetupDiGetDeviceInstanceId(hDeviceInfoSet, ref DeviceInfoData, ptrIdBuffer, propertyRequiredBytes, out propertyRequiredBytes))
                {
                    errorCode = (uint)Marshal.GetLastWin32Error();
                    if (propertyRequiredBytes > 0 && errorCode == ErrorCode.ERROR_SUCCESS)
                    {
                        byte[] idBuffer = new byte[propertyRequiredBytes];
                        Marshal.Copy(ptrIdBuffer, idBuffer, 0, (int)propertyRequiredBytes);
                        errorCode = (uint)Marshal.GetLastWin32Error();

                        if (idBuffer != null && errorCode == ErrorCode.ERROR_SUCCESS)
                        {
                            string instanceId = System.Text.Encoding.Default.GetString(idBuffer);

                            if (!string.IsNullOrEmpty(instanceId) && instanceId.Contains(btAddress.ToString("X")))
                            {
                                var propKeyFriendlyName = new DEVPROPKEY();
                                propKeyFriendlyName.fmtid = DEVPROPGUID_FRIENDLY_NAME;
                                propKeyFriendlyName.pid = DEVPROPID_FRIENDLY_NAME;

                                if (!SetupDiGetDevicePropertyW(hDeviceInfoSet, ref DeviceInfoData, ref propKeyFriendlyName, out prop, IntPtr.Zero, 0, out propertyRequiredBytes, 0))
                                {
                                    errorCode = (uint)Marshal.GetLastWin32Error();
                                    if (propertyRequiredBytes > 0 &&
                                        (errorCode == ErrorCode.ERROR_SUCCESS ||
                                         errorCode == ErrorCode.ERROR_INSUFFICIENT_BUFFER))
                                    {
                                        byte[] tempBuffer = new byte[propertyRequiredBytes];
                                        if (unmangedIdBuffer.IsAllocated)
                                        {
                                            unmangedIdBuffer.Free();
                                        }
                                        unmangedIdBuffer = GCHandle.Alloc(tempBuffer, GCHandleType.Pinned);
                                        ptrIdBuffer = unmangedIdBuffer.AddrOfPinnedObject();

                                        if (SetupDiGetDevicePropertyW(hDeviceInfoSet, ref DeviceInfoData, ref propKeyFriendlyName, out prop, ptrIdBuffer, propertyRequiredBytes, out propertyRequiredBytes, 0))
                                        {
                                            errorCode = (uint)Marshal.GetLastWin32Error();
                                            if (propertyRequiredBytes > 0 &&
                                                errorCode == ErrorCode.ERROR_SUCCESS)
                                            {
                                                idBuffer = new byte[propertyRequiredBytes];
                                                Marshal.Copy(ptrIdBuffer, idBuffer, 0, (int)propertyRequiredBytes);
                                                errorCode = (uint)Marshal.GetLastWin32Error();
                                                if (idBuffer != null &&
                                                    errorCode == ErrorCode.ERROR_SUCCESS)
                                                {
                                                    string friendlyName = System.Text.Encoding.Unicode.GetString(idBuffer);
                                                    // Unlike GetBTNameFromBTAddress, the name is not
                                                    // checked beyond containing "(COM", so the first
                                                    // device with a matching ID and such a name wins.
                                                    if (!string.IsNullOrEmpty(friendlyName) && friendlyName.Contains("(COM"))
                                                    {
                                                        var comPortStart = friendlyName.LastIndexOf("(") + 1;
                                                        var comPortLength = friendlyName.LastIndexOf(")") - comPortStart;
                                                        friendlyName = friendlyName.Substring(comPortStart, comPortLength);
                                                        // Both the pinned buffer and the device list are
                                                        // released before this early return, since the
                                                        // cleanup after the loop is skipped.
                                                        unmangedIdBuffer.Free();
                                                        SetupDiDestroyDeviceInfoList(hDeviceInfoSet);
                                                        return friendlyName;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                if (unmangedIdBuffer.IsAllocated)
                {
                    unmangedIdBuffer.Free();
                }
            }

            SetupDiDestroyDeviceInfoList(hDeviceInfoSet);
            return string.Empty;
        }

        /// <summary>
        /// Returns the instance ID of the first present port whose friendly name ends in
        /// "(comPort)". The string is ANSI-decoded and keeps its terminating null because the copy
        /// length includes it. Returns an empty string when the list cannot be opened, no port
        /// matches, or a later step fails.
        /// </summary>
        public static string GetDeviceInstanceID(string comPort)
        {
            IntPtr hDeviceInfoSet;
            uint errorCode;

            string deviceInstanceID = string.Empty;

            Guid guidPorts = new Guid("{4d36e978-e325-11ce-bfc1-08002be10318}");

            hDeviceInfoSet = SetupDiGetClassDevs(ref guidPorts, null, IntPtr.Zero, DIGCF_PRESENT);
            errorCode = (uint)Marshal.GetLastWin32Error();

            if (hDeviceInfoSet == IntPtr.Zero)
            {
                return deviceInstanceID;
            }
            if (hDeviceInfoSet == INVALID_HANDLE_VALUE)
            {
                return deviceInstanceID;
            }

            // Initialize an SP_DEVINFO_DATA structure.
            SP_DEVINFO_DATA DeviceInfoData;
            DeviceInfoData = new SP_DEVINFO_DATA();
            DeviceInfoData.cbSize = (uint)Marshal.SizeOf(DeviceInfoData);

            for (int i = 0; ; ++i)
            {
                if (!SetupDiEnumDeviceInfo(hDeviceInfoSet, (uint)i, ref DeviceInfoData))
                {
                    errorCode = (uint)Marshal.GetLastWin32Error();
                    break;
                }

                //
                // Get Friendly Name
                //

                UInt32 prop;

                UInt32 propertyRequiredBytes = 0;
                GCHandle unmangedFriendlyName = GCHandle.Alloc(new byte[propertyRequiredBytes], GCHandleType.Pinned);
                IntPtr ptrFriendlyName = unmangedFriendlyName.AddrOfPinnedObject();

                var propKeyFriendlyName = new DEVPROPKEY();
                propKeyFriendlyName.fmtid = DEVPROPGUID_FRIENDLY_NAME;
                propKeyFriendlyName.pid = DEVPROPID_FRIENDLY_NAME;

                if (!SetupDiGetDevicePropertyW(hDeviceInfoSet, ref DeviceInfoData, ref propKeyFriendlyName, out prop, IntPtr.Zero, 0, out propertyRequiredBytes, 0))
                {
                    errorCode = (uint)Marshal.GetLastWin32Error();
                    if (propertyRequiredBytes > 0 &&
                        (errorCode == ErrorCode.ERROR_SUCCESS || errorCode == ErrorCode.ERROR_INSUFFICIENT_BUFFER))
                    {
                        byte[] tempBuffer = new byte[propertyRequiredBytes];
                        unmangedFriendlyName.Free();
                        unmangedFriendlyName = GCHandle.Alloc(tempBuffer, GCHandleType.Pinned);
                        ptrFriendlyName = unmangedFriendlyName.AddrOfPinnedObject();

                        if (SetupDiGetDevicePropertyW(hDeviceInfoSet, ref DeviceInfoData, ref propKeyFriendlyName, out prop, ptrFriendlyName, propertyRequiredBytes, out propertyRequiredBytes, 0))
                        {
                            errorCode = (uint)Marshal.GetLastWin32Error();
                            if (propertyRequiredBytes > 0 && errorCode == ErrorCode.ERROR_SUCCESS)
                            {
                                byte[] friendlyNameBuffer = new byte[propertyRequiredBytes];
                                Marshal.Copy(ptrFriendlyName, friendlyNameBuffer, 0, (int)propertyRequiredBytes);
                                errorCode = (uint)Marshal.GetLastWin32Error();
                                if (friendlyNameBuffer != null && errorCode == ErrorCode.ERROR_SUCCESS)
                                {
                                    string friendlyName = System.Text.Encoding.Unicode.GetString(friendlyNameBuffer);

                                    if (!string.IsNullOrEmpty(friendlyName) && friendlyName.Contains("(COM"))
                                    {
                                        var comPortStart = friendlyName.LastIndexOf('(') + 1;
                                        var comPortLength = friendlyName.LastIndexOf(')') - comPortStart;
                                        friendlyName = friendlyName.Substring(comPortStart, comPortLength);

                                        if (friendlyName.Equals(comPort))
                                        {
                                            // This is reused as the ID buffer size in bytes. An ID
                                            // longer than 4096 bytes makes
                                            // SetupDiGetDeviceInstanceId fail, and the search ends
                                            // with an empty result.
                                            propertyRequiredBytes = 4096;

                                            byte[] deviceInfoBuffer = new byte[propertyRequiredBytes];
                                            unmangedFriendlyName.Free();
                                            unmangedFriendlyName = GCHandle.Alloc(deviceInfoBuffer, GCHandleType.Pinned);
                                            ptrFriendlyName = unmangedFriendlyName.AddrOfPinnedObject();

                                            if (!SetupDiGetDeviceInstanceId(hDeviceInfoSet, ref DeviceInfoData, ptrFriendlyName, propertyRequiredBytes, out propertyRequiredBytes))
                                            {
                                                unmangedFriendlyName.Free();
                                                break;
                                            }

                                            errorCode = (uint)Marshal.GetLastWin32Error();
                                            if (propertyRequiredBytes <= 0 || errorCode != ErrorCode.ERROR_SUCCESS)
                                            {
                                                unmangedFriendlyName.Free();
                                                break;
                                            }

                                            friendlyNameBuffer = new byte[propertyRequiredBytes];
                                            Marshal.Copy(ptrFriendlyName, friendlyNameBuffer, 0, (int)propertyRequiredBytes);
                                            errorCode = (uint)Marshal.GetLastWin32Error();
                                            if (friendlyNameBuffer == null || errorCode != ErrorCode.ERROR_SUCCESS)
                                            {
                                                unmangedFriendlyName.Free();
                                                break;
                                            }

                                            // The ID is decoded as ANSI because
                                            // SetupDiGetDeviceInstanceId binds the ANSI entry
                                            // point.
                                            deviceInstanceID = System.Text.Encoding.Default.GetString(friendlyNameBuffer);

                                            unmangedFriendlyName.Free();
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                if (unmangedFriendlyName.IsAllocated)
                {
                    unmangedFriendlyName.Free();
                }
            }

            SetupDiDestroyDeviceInfoList(hDeviceInfoSet);
            return deviceInstanceID;
        }

        /// <summary>
        /// Determines whether a local Bluetooth radio device is found and turned on.
        /// http://msdn.microsoft.com/en-us/library/windows/desktop/aa363462(v=vs.85).aspx
        /// </summary>
        /// <returns></returns>
        public static bool IsBluetoothRadioPowerOn()
        {
            uint errorCode;
            IntPtr hRadio = IntPtr.Zero;
            bool radioFound = false;

            // Any exception is swallowed and reported as false, so a missing Bluetooth library
            // looks the same as a radio that is off.
            try
            {
                var btfrp = new BluetoothFindRadioParams();
                btfrp.Initialize();

                // Only the first radio found is checked. Other radios are never enumerated.
                IntPtr hFind = BluetoothFindFirstRadio(ref btfrp, out hRadio);
                errorCode = (uint)Marshal.GetLastWin32Error();

                if (hFind != IntPtr.Zero)
                {
                    // The find handle is closed right away. The radio handle it returned stays
                    // open for the connectable check and is closed below.
                    BluetoothFindRadioClose(hFind);
                    // The last error must also be ERROR_SUCCESS, so a non-zero find handle with a
                    // pending error still reports false.
                    if (errorCode == ErrorCode.ERROR_SUCCESS)
                    {
                        // Found, and turned on: an off radio is not connectable
                        radioFound = BluetoothIsConnectable(hRadio);
                    }
                    // The radio handle is closed whenever hFind was non-zero, whether or not the
                    // connectable check ran.
                    CloseHandle(hRadio);
                }
            }
            catch (System.IO.IOException ioEx)
            {
            }
            catch (System.Exception ex)
            {
            }

            return radioFound;
        }

        /// <summary>
        /// Determines whether this instance is KDC bluetooth device.
        /// </summary>
        /// <returns>
        /// <c>true</c> if this instance is KDC bluetooth device; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsBLUDevice()
        {
            // A single 1024-byte buffer is shared by every device. It is freed in finally on every
            // path.
            IntPtr buffer = Marshal.AllocHGlobal(1024);
            IntPtr hDevInfo = IntPtr.Zero;
            bool result = false;

            try
            {
                string szEnumerator = "BTHENUM";
                string szBuffer = string.Empty;
                string szTarget = string.Empty;

                // The search is limited to present devices from the BTHENUM enumerator, across all
                // classes.
                hDevInfo = SetupDiGetClassDevs(IntPtr.Zero, szEnumerator, IntPtr.Zero, DIGCF_ALLCLASSES | DIGCF_PRESENT);

                // Only INVALID_HANDLE_VALUE is treated as failure here. On failure the method
                // returns false.
                if (hDevInfo.ToInt64() != -1)
                {
                    bool bDeviceFound = true;

                    // bDeviceFound is also the loop condition: after a failed
                    // SetupDiEnumDeviceInfo, continue re-tests it and the loop ends.
                    for (UInt32 i = 0; bDeviceFound; i++)
                    {
                        UInt32 dwRequiredSize = 0;
                        UInt32 dwPropRegDataType = 0;
                        IntPtr ptrBuf = IntPtr.Zero;

                        // A fresh struct with cbSize set is created for each index, as
                        // SetupDiEnumDeviceInfo requires.
                        SP_DEVINFO_DATA deviceInfoData = new SP_DEVINFO_DATA();
                        deviceInfoData.cbSize = (uint)Marshal.SizeOf(deviceInfoData);
                        bDeviceFound = SetupDiEnumDeviceInfo(hDevInfo, i, ref deviceInfoData);

                        if (!bDeviceFound)
                        {
                            continue;
                        }

                        // This size query passes no buffer and size 0. It is expected to fail and
                        // report the byte count the description needs.
                        SetupDiGetDeviceRegistryProperty(hDevInfo, ref deviceInfoData, 1 /*SPDRP_DEVICEDESC*/, ref dwPropRegDataType, IntPtr.Zero, 0, ref dwRequiredSize);

                        // Only error 122 lets the device go on to the real read. Any other error
                        // skips it.
                        if (Marshal.GetLastWin32Error() != 122)
                        {
                            continue;
                        }

                        // Descriptions needing more than the 1024-byte buffer are skipped rather
                        // than read into a larger buffer.
                        if (dwRequiredSize > 1024)
                        {
                            continue;
                        }

                        // The second read fills the shared buffer. A failure skips the device and
                        // leaves the earlier contents in place for no one to read.
                        if (!SetupDiGetDeviceRegistryProperty(hDevInfo, ref deviceInfoData, 1 /*SPDRP_DEVICEDESC*/, ref dwPropRegDataType, buffer, 1024, ref dwRequiredSize))
                        {
                            continue;
                        }

                        // SetupDiGetDeviceRegistryProperty uses CharSet.Auto, which binds the wide
                        // entry point on current Windows, so PtrToStringAuto reads the buffer in
                        // the matching encoding. Lower-casing makes the substring test
                        // case-insensitive.
                        szTarget = Marshal.PtrToStringAuto(buffer).ToLowerInvariant();
                        // The first description containing either substring makes the method
                        // return true and stops the search.
                        if (!szTarget.Contains("kdc") && !szTarget.Contains("k500"))
                        {
                            continue;
                        }
                        bDeviceFound = true;
                        result = true;
                        break;
                    }
                }
                else
                {
                    long x = Marshal.GetLastWin32Error();
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                // This runs on every path, including when the list was never opened.
                SetupDiDestroyDeviceInfoList(hDevInfo);
                Marshal.FreeHGlobal(buffer);
            }

            return result;
        }
    }
}
