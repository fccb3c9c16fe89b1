/*
 * Declares the read-only IDispatch view of encoding statistics. Most results come back as object
 * and must be cast by the caller; per-stream output stats are addressed by source type, media
 * index and stream index, with get_StreamOutputCount giving the stream count for a media index.
 */
using System.Runtime.InteropServices;

namespace LectionEncoder2.WME
{
    [Guid("632b6082-bbc6-11d2-a329-006097c4e476")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWMEncStatistics
    {
        [DispId(1252)]
        [ComAliasName("WMEncoderLib.LONGLONG")]
        decimal EncodingTime { get; }

        [DispId(1254)]
        object FileArchiveStats { get; }

        [DispId(1256)]
        object IndexerStats { get; }

        [DispId(1253)]
        object NetConnectionStats { get; }

        [DispId(1250)]
        object WMFOutputStats { get; }

        [DispId(1255)]
        short get_StreamOutputCount(SOURCE_TYPE enumType, short iMediaIndex);

        [DispId(1251)]
        object get_StreamOutputStats(SOURCE_TYPE enumType, short iMediaIndex, short iStreamIndex);
    }
}
