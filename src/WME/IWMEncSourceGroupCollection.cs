/*
 * Declares the IDispatch view of the source groups: Add creates a group by name, Active gets or
 * sets the current group, and Move places one group in front of another.
 */
using System.Collections;
using System.Runtime.InteropServices;

namespace LectionEncoder2.WME
{
    [Guid("632b606f-bbc6-11d2-a329-006097c4e476")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWMEncSourceGroupCollection : IEnumerable
    {
        [DispId(101)]
        IWMEncSourceGroup Active { get; set; }

        [DispId(10)]
        int Count { get; }

        [DispId(9)]
        int length { get; }

        [DispId(102)]
        IWMEncSourceGroup Add(string bstrName);

        [DispId(-4)]
        [TypeLibFunc((short)1)]
        new IEnumerator GetEnumerator();

        /// <summary>
        /// Item and Remove take object, so the value is passed as a VARIANT and the COM object
        /// decides how to match it to a group.
        /// </summary>
        [DispId(0)]
        IWMEncSourceGroup Item(object var);

        [DispId(100)]
        void Move(IWMEncSourceGroup pSourceGroup, IWMEncSourceGroup pSourceGroupInfront);

        [DispId(103)]
        void Remove(object var);
    }
}
