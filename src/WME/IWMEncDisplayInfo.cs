using System.Runtime.InteropServices;

namespace LectionEncoder2.WME
{
    /// <summary>
    /// Title metadata written to the output; all five fields are read-write strings.
    /// </summary>
    [Guid("632b6073-bbc6-11d2-a329-006097c4e476")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWMEncDisplayInfo
    {
        /// <summary>
        /// DispIds run 500-504 in an order that differs from declaration order.
        /// </summary>
        [DispId(501)]
        string Author { get; set; }

        [DispId(502)]
        string Copyright { get; set; }

        [DispId(504)]
        string Description { get; set; }

        [DispId(503)]
        string Rating { get; set; }

        [DispId(500)]
        string Title { get; set; }
    }
}
