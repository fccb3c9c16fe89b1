/*
 * Declares the IDispatch view of broadcast port settings: one port number per protocol, read and
 * written through a get_ and set_ pair sharing DispId 1200.
 */
using System.Runtime.InteropServices;

namespace LectionEncoder2.WME
{
    [Guid("632b607d-bbc6-11d2-a329-006097c4e476")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWMEncBroadcast
    {
        [DispId(1200)]
        int get_PortNumber(BROADCAST_PROTOCOL enumProtocol);

        [DispId(1200)]
        void set_PortNumber(BROADCAST_PROTOCOL enumProtocol, int piPort);
    }
}
