/*
 * Wraps a COM dispatch collection of plugin info objects. Every call goes through IDispatch by the
 * DispIds below, so those numbers must match the server's.
 */
namespace LectionEncoder2.WME
{
    using System.Collections;
    using System.Runtime.InteropServices;

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("5AE18C52-DB2E-11D2-A34A-006097C4E476")]
    public interface IWMEncTransformPluginInfoManager : IEnumerable
    {
        [DispId(10)]
        int Count { get; }

        [DispId(9)]
        int length { get; }

        /// <summary>
        /// DispId -4 is the standard COM enumerator member, which lets foreach walk the items. The
        /// new modifier hides the IEnumerable method of the same name.
        /// </summary>
        [TypeLibFunc((short) 1), DispId(-4)]
        new IEnumerator GetEnumerator();

        [DispId(0)]
        IWMEncPluginInfo Item(int iIndex);

        [DispId(730)]
        void Refresh();
    }
}
