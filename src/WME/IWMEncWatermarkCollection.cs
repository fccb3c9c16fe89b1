/*
 * Wraps a COM dispatch collection of watermarks. It does not implement IEnumerable, so it is read
 * by index through Item.
 */
namespace LectionEncoder2.WME
{
    using System;
    using System.Runtime.InteropServices;

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("252F3335-53D0-47D9-94C6-C38736F1BA6A")]
    public interface IWMEncWatermarkCollection
    {
        [DispId(10)]
        int Count { get; }

        [DispId(9)]
        int length { get; }

        /// <summary>
        /// Returns the entry's name as the result and hands back its CLSID through pvarCLSID as an
        /// untyped object.
        /// </summary>
        [DispId(0)]
        string Item(int iIndex, out object pvarCLSID);
    }
}
