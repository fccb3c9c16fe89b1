/*
 * Declares the IDispatch view of a named group of sources sharing one profile. Sources are added
 * and fetched per source type, get_Source taking a short index and get_SourceCount giving the
 * count for that type, and are removed by type plus a VARIANT argument. Auto-archive is an indexed
 * property per archive type, read and written through a get_ and set_ pair sharing DispId 119.
 */
using System.Runtime.InteropServices;

namespace LectionEncoder2.WME
{
    [Guid("632b6071-bbc6-11d2-a329-006097c4e476")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWMEncSourceGroup
    {
        [DispId(118)]
        object AudienceCollection { get; }

        [DispId(122)]
        IWMEncTransformCollection GroupTransformCollection { get; }

        [DispId(110)]
        string Name { get; set; }

        [DispId(116)]
        IWMEncProfile Profile { get; set; }

        [DispId(113)]
        IWMEncSource AddSource(SOURCE_TYPE enumType);

        [DispId(120)]
        void AutoSetFileSource(string bstrFileName);

        [DispId(119)]
        ARCHIVE_OPERATION get_AutoArchive(ARCHIVE_TYPE enumArchiveType);

        [DispId(112)]
        IWMEncSource get_Source(SOURCE_TYPE enumType, short iIndex);

        [DispId(111)]
        short get_SourceCount(SOURCE_TYPE enumType);

        [DispId(125)]
        void GetGroupTransformPlugin(uint dwIndex, out object ppUnkPlugin);

        [DispId(124)]
        void GetGroupTransformPluginCount(out uint pdwCount);

        [DispId(121)]
        void PrepareToEncode(bool bPrepare);

        [DispId(114)]
        void RemoveSource(SOURCE_TYPE enumType, object var);

        [DispId(119)]
        void set_AutoArchive(ARCHIVE_TYPE enumArchiveType, ARCHIVE_OPERATION penumArchiveOp);
    }
}
