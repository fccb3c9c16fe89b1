/*
 * Declares the IDispatch view of output file settings: a local and a remote file name, both
 * read-write strings.
 */
using System.Runtime.InteropServices;

namespace LectionEncoder2.WME
{
    [Guid("632b607b-bbc6-11d2-a329-006097c4e476")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWMEncFile
    {
        [DispId(600)]
        string LocalFileName { get; set; }

        [DispId(601)]
        string RemoteFileName { get; set; }
    }
}
