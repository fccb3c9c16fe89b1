/*
 * Declares the base IDispatch view of an encoding profile: read-only name, description,
 * multiple-bitrate flag and audience collection, a settable maximum packet size, and a media count
 * per source type.
 */
using System.Runtime.InteropServices;

namespace LectionEncoder2.WME
{
    [Guid("632b6078-bbc6-11d2-a329-006097c4e476")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWMEncProfile
    {
        /// <summary>
        /// Returned as object, so the caller must cast it to the collection type it needs.
        /// </summary>
        [DispId(353)]
        object AudienceCollection { get; }

        [DispId(351)]
        string Description { get; }

        [DispId(355)]
        int MaxPacketSize { get; set; }

        [DispId(354)]
        bool MultipleBitrate { get; }

        [DispId(350)]
        string Name { get; }

        [DispId(352)]
        short get_MediaCount(SOURCE_TYPE enumType);
    }
}
