/*
 * Declares the IDispatch view of the device-control plug-in list, indexed through Item, which
 * yields an IWMEncPluginInfo per entry.
 */
using System.Collections;
using System.Runtime.InteropServices;

namespace LectionEncoder2.WME
{
    [Guid("632b6087-bbc6-11d2-a329-006097c4e476")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWMEncDeviceControlPluginInfoManager : IEnumerable
    {
        [DispId(10)]
        int Count { get; }

        [DispId(9)]
        int length { get; }

        /// <summary>
        /// DispId -4 is the standard COM new-enum member that lets foreach walk the list; the
        /// restricted flag hides it from script callers.
        /// </summary>
        [TypeLibFunc((short)1)]
        [DispId(-4)]
        new IEnumerator GetEnumerator();

        [DispId(0)]
        IWMEncPluginInfo Item(int iIndex);

        [DispId(390)]
        void Refresh();
    }
}
