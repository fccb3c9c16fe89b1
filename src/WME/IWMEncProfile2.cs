/*
 * Declares the extended IDispatch view of an encoding profile, used to build, edit and save one.
 * It redeclares the base IWMEncProfile members with new and the same DispIds, so both views reach
 * the same dispatch members. Audiences are created with AddAudience, reached by int index through
 * get_Audience and removed with DeleteAudience, each handing back an IWMEncAudienceObj for
 * per-stream settings. A profile can be loaded from or saved to a file, a string or a raw profile
 * object, and compared, merged or cloned with another WMEncProfile2.
 */
using System;
using System.Runtime.InteropServices;

namespace LectionEncoder2.WME
{
    [Guid("c70e1cac-32d2-4e22-a0ff-3a32e315d095")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWMEncProfile2 : IWMEncProfile
    {
        [DispId(353)]
        new object AudienceCollection { get; }

        [DispId(3060)]
        int AudienceCount { get; }

        [DispId(3080)]
        int AudioCodecCount { get; }

        [DispId(3076)]
        PROFILE_BROADCAST_MODE BroadcastMode { get; set; }

        [DispId(3067)]
        PROFILE_COMPATIBILITY CompatibilityMode { get; set; }

        [DispId(3051)]
        int ContentType { get; set; }

        [DispId(351)]
        new string Description { get; }

        [DispId(355)]
        new int MaxPacketSize { get; set; }

        [DispId(3090)]
        int MinPacketSize { get; set; }

        [DispId(354)]
        new bool MultipleBitrate { get; }

        [DispId(350)]
        new string Name { get; }

        [DispId(3070)]
        string ProfileDescription { get; set; }

        [DispId(3069)]
        string ProfileName { get; set; }

        [DispId(3065)]
        bool ValidateMode { get; set; }

        [DispId(3082)]
        int VideoCodecCount { get; }

        /// <summary>
        /// Takes a bitrate and returns the new audience, whose settings are then edited through
        /// IWMEncAudienceObj.
        /// </summary>
        [DispId(3062)]
        IWMEncAudienceObj AddAudience(int lBitrate);

        [DispId(3087)]
        void AddLanguage(SOURCE_TYPE enumSrcType, short iRenderSite, int lcidLanguage);

        [DispId(3059)]
        void Clear();

        [DispId(3058)]
        void Clone(WMEncProfile2 pObj);

        /// <summary>
        /// Returns one bool and writes a second through pfSubset, so a caller needs both to read
        /// the comparison.
        /// </summary>
        [DispId(3079)]
        bool Compare(WMEncProfile2 pCompObj, out bool pfSubset);

        [DispId(3063)]
        void DeleteAudience(int lIndex);

        [DispId(3077)]
        PROFILE_COMPATIBILITY DetectCompatibility();

        /// <summary>
        /// The codec-enumeration methods return an int and pass names and format details back as
        /// out objects the caller must cast; EnumAudioFormat takes both a codec and a format index.
        /// </summary>
        [DispId(3071)]
        int EnumAudioCodec(int lCodecIndex, out object pvarName);

        [DispId(3072)]
        int EnumAudioFormat(int lCodecIndex, int lFormatIndex, out object pvarName, out object pvarSamplingRate, out object pvarNChannels, out object pvarBitsPerSample);

        [DispId(3073)]
        int EnumVideoCodec(int lCodecIndex, out object pvarName);

        [DispId(3061)]
        IWMEncAudienceObj get_Audience(int lIndex);

        [DispId(3081)]
        int get_AudioFormatCount(int lCodecIndex);

        [DispId(3089)]
        bool get_EnableTimecode(short iRenderSiteIndex);

        [DispId(3083)]
        bool get_InterlaceMode(short iRenderSiteIndex);

        [DispId(3086)]
        int get_Language(SOURCE_TYPE enumSrcType, short iRenderSite, int lLanguageIndex);

        [DispId(3085)]
        int get_LanguageCount(SOURCE_TYPE enumSrcType, short iRenderSite);

        [DispId(352)]
        new short get_MediaCount(SOURCE_TYPE enumType);

        [DispId(3084)]
        bool get_NonSquarePixelMode(short iRenderSiteIndex);

        /// <summary>
        /// VBR mode is indexed by source type and render site, and set_VBRMode below shares DispId
        /// 3068.
        /// </summary>
        [DispId(3068)]
        PROFILE_VBR_MODE get_VBRMode(SOURCE_TYPE enumSrcType, short iRenderSite);

        /// <summary>
        /// This and GetCodecIndexFromFourCC convert in opposite directions between a codec's list
        /// index and its FourCC code for one source type.
        /// </summary>
        [DispId(3075)]
        int GetCodecFourCCFromIndex(SOURCE_TYPE enumSrcType, int lIndex);

        [DispId(3074)]
        int GetCodecIndexFromFourCC(SOURCE_TYPE enumSrcType, int lFourCC);

        [DispId(3053)]
        void LoadFromFile(string bstrFileName);

        [DispId(3052)]
        void LoadFromIWMProfile(object pUnkProfile);

        /// <summary>
        /// Takes the profile as a string; SaveToMemory returns the profile as a string.
        /// </summary>
        [DispId(3054)]
        void LoadFromMemory(string bstrData);

        [DispId(3078)]
        void Merge(WMEncProfile2 pWMEncProfileObj);

        [DispId(3088)]
        void RemoveLanguage(SOURCE_TYPE enumSrcType, short iRenderSite, int lcidLanguage);

        [DispId(3056)]
        void SaveToFile(string bstrFileName);

        [DispId(3055)]
        object SaveToIWMProfile();

        [DispId(3057)]
        string SaveToMemory();

        /// <summary>
        /// These setters share DispIds with their getters above (3089, 3083, 3084, 3068), and both
        /// halves of each pair must keep the same number.
        /// </summary>
        [DispId(3089)]
        void set_EnableTimecode(short iRenderSiteIndex, bool pfTimecode);

        [DispId(3083)]
        void set_InterlaceMode(short iRenderSiteIndex, bool pfInterlaceMode);

        [DispId(3084)]
        void set_NonSquarePixelMode(short iRenderSiteIndex, bool pfNonSquarePixelMode);

        [DispId(3068)]
        void set_VBRMode(SOURCE_TYPE enumSrcType, short iRenderSite, PROFILE_VBR_MODE penumVBR);

        [DispId(3066)]
        void Validate();
    }
}
