/*
 * Declares the IDispatch view of a collection of data views on a source's preview or postview,
 * with Count and length both reporting a size under separate DispIds.
 */
using System.Runtime.InteropServices;

namespace LectionEncoder2.WME
{
    [Guid("5ae18c55-db2e-11d2-a34a-006097c4e476")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWMEncDataViewCollection
    {
        [DispId(10)]
        int Count { get; }

        [DispId(9)]
        int length { get; }

        [DispId(170)]
        int Add(object pDataView);

        /// <summary>
        /// Item is the default member (DispId 0); it returns an int and hands the view back through
        /// an out object.
        /// </summary>
        [DispId(0)]
        int Item(int Index, out object ppDataView);

        [DispId(171)]
        void Remove(int lStreamCookie);

        [DispId(172)]
        void RemoveAll();
    }
}
