using System;

using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using UPNPLib;


//namespace for UPnP interfaces and enums
namespace TeldaTia
{
    /// <summary>
    /// Interface used to callback when the service discovers DeviceFinder device events.
    /// </summary>
    [ComImport]
    [ComVisible(true)]
    [Guid("415A984A-88B3-49F3-92AF-0508BEDF0D6C")]
    [InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    interface IUPnPDeviceFinderCallback
    {
        /// <summary>
        /// Order must match the native vtable; PreserveSig makes each Int32 the raw HRESULT handed
        /// back to the COM caller, so reordering or removing it breaks calls.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.PreserveSig)]
        Int32 DeviceAdded([In] Int32 lFindData, [In] IUPnPDevice pDevice);

        [MethodImplAttribute(MethodImplOptions.PreserveSig)]
        Int32 DeviceRemoved([In] Int32 lFindData, [In] String bstrUDN);

        [MethodImplAttribute(MethodImplOptions.PreserveSig)]
        Int32 SearchComplete([In] Int32 lFindData);
    }
}
