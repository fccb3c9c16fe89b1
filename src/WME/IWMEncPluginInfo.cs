/*
 * Declares the read-only IDispatch view describing one plug-in: its CLSID, name, media and plug-in
 * type, scheme, and flags such as Exclusive, Hidden, PropertyPage and Resources. Every property
 * has only a getter, so the info can be read but not changed through this interface.
 */
using System.Runtime.InteropServices;

namespace LectionEncoder2.WME
{
    [Guid("5ae18c53-db2e-11d2-a34a-006097c4e476")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWMEncPluginInfo
    {
        [DispId(701)]
        string CLSID { get; }

        [DispId(705)]
        string Copyright { get; }

        /// <summary>
        /// Count pairs with Item, the default member at DispId 0, which takes an int index and
        /// returns a string.
        /// </summary>
        [DispId(10)]
        int Count { get; }

        [DispId(712)]
        bool Exclusive { get; }

        [DispId(713)]
        bool Hidden { get; }

        [DispId(706)]
        string InfoURL { get; }

        [DispId(703)]
        SOURCE_TYPE MediaType { get; }

        [DispId(702)]
        string Name { get; }

        [DispId(704)]
        PLUGIN_TYPE PluginType { get; }

        [DispId(708)]
        bool PropertyPage { get; }

        [DispId(707)]
        bool Resources { get; }

        [DispId(700)]
        string SchemeType { get; }

        [DispId(714)]
        short TransformFlags { get; }

        [DispId(0)]
        string Item(int lIndex);
    }
}
