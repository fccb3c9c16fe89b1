/*
 * Declares the IDispatch view of a content analyzer that is given a source group, then started and
 * stopped, with Property returning a per-source value as an object the caller must cast.
 */
using System.Runtime.InteropServices;

namespace LectionEncoder2.WME
{
    [Guid("221ade1a-3cf9-4ba2-841c-e580c588766a")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWMEncContentAnalyzer
    {
        [DispId(1550)]
        IWMEncSourceGroup SourceGroup { get; set; }

        [DispId(1553)]
        object Property(SOURCE_TYPE enumType, short iIndex, string bstrProperty);

        [DispId(1551)]
        void Start();

        [DispId(1552)]
        void Stop();
    }
}
