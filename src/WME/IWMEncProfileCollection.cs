/*
 * Declares the IDispatch view of the profile list: enumerable through the DispId -4 enumerator,
 * indexed through Item, with a settable ProfileDirectory.
 */
using System.Collections;
using System.Runtime.InteropServices;

namespace LectionEncoder2.WME
{
    [Guid("632b6077-bbc6-11d2-a329-006097c4e476")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWMEncProfileCollection : IEnumerable
    {
        [DispId(10)]
        int Count { get; }

        [DispId(9)]
        int length { get; }

        [DispId(13)]
        string ProfileDirectory { get; set; }

        [TypeLibFunc((short)1)]
        [DispId(-4)]
        new IEnumerator GetEnumerator();

        /// <summary>
        /// Item is the default member and returns the base IWMEncProfile; a caller needing
        /// IWMEncProfile2 members must cast to it.
        /// </summary>
        [DispId(0)]
        IWMEncProfile Item(int Index);

        [DispId(330)]
        void Refresh();
    }
}
