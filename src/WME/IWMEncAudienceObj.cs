/*
 * Declares a late-bound COM view of one audience in an encoding profile. Every call goes through
 * IDispatch using the DispId on each member, so the numbers, not the method names or their order,
 * decide which member the COM object runs. Per-stream settings are indexed properties written as
 * get_X and set_X method pairs that share one DispId and take a short render-site index first.
 * AudioBitrate has only a getter here, and SetAudioConfig is the declared member that takes an
 * audio bitrate.
 */
using System.Runtime.InteropServices;

namespace LectionEncoder2.WME
{
    [Guid("bb494815-9432-47f2-979d-94e4ae6c96cf")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWMEncAudienceObj
    {
        /// <summary>
        /// Selected and the two totals below are the only members not indexed by a render site.
        /// </summary>
        [DispId(3000)]
        bool Selected { get; set; }

        [DispId(3001)]
        int TotalBitrate { get; }

        [DispId(3022)]
        int TotalPeakBitrate { get; }

        /// <summary>
        /// Read-only here: no set_AudioBitrate with DispId 3003 is declared, so an audio bitrate
        /// goes in through SetAudioConfig.
        /// </summary>
        [DispId(3003)]
        int get_AudioBitrate(short iRenderSiteIndex);

        [DispId(3021)]
        int get_AudioBufferMax(short iRenderSiteIndex);

        [DispId(3002)]
        int get_AudioCodec(short iRenderSiteIndex);

        [DispId(3004)]
        int get_AudioFormat(short iRenderSiteIndex);

        [DispId(3020)]
        int get_AudioPeakBitrate(short iRenderSiteIndex);

        /// <summary>
        /// Property also takes a source type and a property name, and returns a VARIANT as object
        /// that the caller must cast to the type it expects.
        /// </summary>
        [DispId(3019)]
        object get_Property(SOURCE_TYPE enumSrcType, short iRenderSiteIndex, string bstrProperty);

        [DispId(3017)]
        int get_ScriptBitrate(short iRenderSiteIndex);

        /// <summary>
        /// StreamBitrate is indexed by source type as well as render site, unlike the audio- and
        /// video-specific getters.
        /// </summary>
        [DispId(3018)]
        int get_StreamBitrate(SOURCE_TYPE enumSrcType, short iRenderSiteIndex);

        [DispId(3007)]
        int get_VideoBitrate(short iRenderSiteIndex);

        [DispId(3016)]
        int get_VideoBufferMax(short iRenderSiteIndex);

        [DispId(3015)]
        int get_VideoBufferSize(short iRenderSiteIndex);

        [DispId(3006)]
        int get_VideoCodec(short iRenderSiteIndex);

        [DispId(3014)]
        int get_VideoCompressionQuality(short iRenderSiteIndex);

        [DispId(3011)]
        int get_VideoFPS(short iRenderSiteIndex);

        [DispId(3010)]
        int get_VideoHeight(short iRenderSiteIndex);

        [DispId(3013)]
        int get_VideoImageSharpness(short iRenderSiteIndex);

        /// <summary>
        /// Key-frame distance is the one decimal value here; set_VideoKeyFrameDistance under the
        /// same DispId also takes a decimal.
        /// </summary>
        [DispId(3012)]
        decimal get_VideoKeyFrameDistance(short iRenderSiteIndex);

        [DispId(3008)]
        int get_VideoPeakBitrate(short iRenderSiteIndex);

        [DispId(3009)]
        int get_VideoWidth(short iRenderSiteIndex);

        /// <summary>
        /// Each setter reuses its getter's DispId; changing the number on one half of a pair would
        /// make reads and writes reach different members.
        /// </summary>
        [DispId(3021)]
        void set_AudioBufferMax(short iRenderSiteIndex, int plBMax);

        [DispId(3002)]
        void set_AudioCodec(short iRenderSiteIndex, int plCodecIndex);

        [DispId(3004)]
        void set_AudioFormat(short iRenderSiteIndex, int plFormatIndex);

        [DispId(3020)]
        void set_AudioPeakBitrate(short iRenderSiteIndex, int plBitrate);

        [DispId(3019)]
        void set_Property(SOURCE_TYPE enumSrcType, short iRenderSiteIndex, string bstrProperty, object pvarProperty);

        [DispId(3017)]
        void set_ScriptBitrate(short iRenderSiteIndex, int plBitrate);

        [DispId(3018)]
        void set_StreamBitrate(SOURCE_TYPE enumSrcType, short iRenderSiteIndex, int plBitrate);

        [DispId(3007)]
        void set_VideoBitrate(short iRenderSiteIndex, int plBitrate);

        [DispId(3016)]
        void set_VideoBufferMax(short iRenderSiteIndex, int plBMax);

        [DispId(3015)]
        void set_VideoBufferSize(short iRenderSiteIndex, int plBS);

        [DispId(3006)]
        void set_VideoCodec(short iRenderSiteIndex, int plCodecIndex);

        [DispId(3014)]
        void set_VideoCompressionQuality(short iRenderSiteIndex, int plCQuality);

        [DispId(3011)]
        void set_VideoFPS(short iRenderSiteIndex, int plFPS);

        [DispId(3010)]
        void set_VideoHeight(short iRenderSiteIndex, int plHeight);

        [DispId(3013)]
        void set_VideoImageSharpness(short iRenderSiteIndex, int plIQuality);

        [DispId(3012)]
        void set_VideoKeyFrameDistance(short iRenderSiteIndex, decimal pllKFS);

        [DispId(3008)]
        void set_VideoPeakBitrate(short iRenderSiteIndex, int plBitrate);

        [DispId(3009)]
        void set_VideoWidth(short iRenderSiteIndex, int plWidth);

        /// <summary>
        /// Sets channels, sample rate, bitrate and bits per sample in one call; the arguments are
        /// positional, so their order and short or int types must stay as declared.
        /// </summary>
        [DispId(3005)]
        void SetAudioConfig(short iRenderSiteIndex, short nChannels, int nSamplesPerSec, int lBitrate, short wBitsPerSample);
    }
}
