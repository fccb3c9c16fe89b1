/*
 * Declares the IDispatch view of the source plug-in list, shaped like the device-control plug-in
 * manager: Count, length, a DispId -4 enumerator, Item returning IWMEncPluginInfo, and Refresh,
 * here under DispId 731.
 */
using System.Collections;
using System.Runtime.InteropServices;

namespace LectionEncoder2.WME
{
    [Guid("5ae18c51-db2e-11d2-a34a-006097c4e476")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWMEncSourcePluginInfoManager : IEnumerable
    {
        [DispId(10)]
        int Count { get; }

        [DispId(9)]
        int length { get; }

        [DispId(-4)]
        [TypeLibFunc((short)1)]
        new IEnumerator GetEnumerator();

        [DispId(0)]
        IWMEncPluginInfo Item(int iIndex);

        [DispId(731)]
        void Refresh();
    }
}
