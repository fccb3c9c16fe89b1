/*
 * Declares the IDispatch view of a transform list. Add returns a new IWMEncTransform to configure
 * with SetInput, Item returns one by int index, and Move, Remove and RemoveAll rearrange or empty
 * the list.
 */
using System.Collections;
using System.Runtime.InteropServices;

namespace LectionEncoder2.WME
{
    [Guid("5ae18c54-db2e-11d2-a34a-006097c4e476")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWMEncTransformCollection : IEnumerable
    {
        [DispId(10)]
        int Count { get; }

        [DispId(9)]
        int length { get; }

        [DispId(380)]
        IWMEncTransform Add();

        [TypeLibFunc((short)1)]
        [DispId(-4)]
        new IEnumerator GetEnumerator();

        [DispId(0)]
        IWMEncTransform Item(int lIndex);

        /// <summary>
        /// Takes two int indexes: the transform to move and the one it goes in front of.
        /// </summary>
        [DispId(383)]
        void Move(int lMove, int lInFrontOf);

        [DispId(381)]
        void Remove(int lIndex);

        [DispId(382)]
        void RemoveAll();
    }
}
