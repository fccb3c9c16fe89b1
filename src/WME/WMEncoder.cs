/*
 * Declares the late-bound encoder interface and its event surface. IWMEncoder2 exposes properties,
 * sub-objects and actions through IDispatch, so each call is resolved by its DispId rather than by
 * member order, and every DispId must match the server's. IWMEncoderEvents_Event lists the events
 * the server raises. The delegates after it fix the argument lists a subscriber's handler must
 * accept.
 */
namespace LectionEncoder2.WME
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Many properties return further dispatch interfaces, such as collections, statistics and
    /// plugin managers. The encoder is driven by walking from this root object into those
    /// sub-objects.
    /// </summary>
    [ComImport, Guid("632B6081-BBC6-11D2-A329-006097C4E476"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWMEncoder2
    {
        [DispId(1114)]
        IWMEncAttributes Attributes { get; }

        [DispId(1135)]
        bool AutoIndex { get; set; }

        [DispId(1129)]
        bool AutoStop { get; set; }

        [DispId(1115)]
        IWMEncBroadcast Broadcast { get; }

        [DispId(1139)]
        IWMEncContentAnalyzer ContentAnalyzer { get; }

        [DispId(1138)]
        IWMEncDeviceControlPluginInfoManager DeviceControlPluginInfoManager { get; }

        [DispId(1113)]
        IWMEncDisplayInfo DisplayInfo { get; }

        [DispId(1107)]
        bool EnableAutoArchive { get; set; }

        [DispId(1146)]
        bool EnableTimecode { get; set; }

        [DispId(1137)]
        IWMDRMContentAuthor EncoderDRMContentAuthor { get; }

        [DispId(1119)]
        int ErrorState { get; }

        [DispId(1116)]
        IWMEncFile File { get; }

        [DispId(1133)]
        INDEXER_STATE IndexerState { get; }

        [DispId(1130)]
        string Name { get; set; }

        [DispId(1147)]
        bool PreserveSourceTimecode { get; set; }

        [DispId(1124)]
        IWMEncProfileCollection ProfileCollection { get; }

        [DispId(1131)]
        bool RemoteAdmin { get; set; }

        /// <summary>
        /// Reports the encoder state as ENCODER_STATE; OnStateChange delivers a value of the same
        /// enum type.
        /// </summary>
        [DispId(1118)]
        ENCODER_STATE RunState { get; }

        [DispId(1110)]
        IWMEncSourceGroupCollection SourceGroupCollection { get; }

        [DispId(1126)]
        IWMEncSourcePluginInfoManager SourcePluginInfoManager { get; }

        [DispId(1148)]
        int StartingTimecode { get; set; }

        [DispId(1122)]
        IWMEncStatistics Statistics { get; }

        [DispId(1144)]
        bool SynchronizeOperation { get; set; }

        [DispId(1150)]
        int TimecodeFrameRate { get; set; }

        [DispId(1127)]
        IWMEncTransformPluginInfoManager TransformPluginInfoManager { get; }

        [DispId(1149)]
        VIDEOCOMPLEXITY VideoComplexity { get; set; }

        [DispId(1105)]
        void Archive(ARCHIVE_TYPE enumArchiveType, ARCHIVE_OPERATION enumArchiveOp);

        [DispId(1145)]
        void Flush();

        [DispId(1132)]
        void GenerateBroadcastInfo(string bstrFileName);

        /// <summary>
        /// Reads that take an argument are declared as plain get_ methods because C# interfaces
        /// cannot declare named properties with parameters. enumType selects which archive to
        /// query.
        /// </summary>
        [DispId(1120)]
        ARCHIVE_STATE get_ArchiveState(ARCHIVE_TYPE enumType);

        /// <summary>
        /// get_RecordingLevel and set_RecordingLevel share DispId 1108, as the RecordingMute pair
        /// shares 1109, so each pair addresses one indexed dispatch member. iIndex is a short, the
        /// same 16-bit index width used by the other indexed methods here.
        /// </summary>
        [DispId(1108)]
        int get_RecordingLevel(short iIndex);

        [DispId(1109)]
        bool get_RecordingMute(short iIndex);

        /// <summary>
        /// Returns the watermark collection for the single source type passed in.
        /// </summary>
        [DispId(1141)]
        IWMEncWatermarkCollection get_WatermarkCollection(SOURCE_TYPE enumSourceType);

        /// <summary>
        /// plDuration is passed by ref, so the server can both read the caller's value and write
        /// one back. All six double outs are filled by this one call.
        /// </summary>
        [DispId(1134)]
        void GetAudioLevel(AUDIOLEVEL_UNITS units, short iIndex, ref int plDuration, out double pdLMin, out double pdLAvg, out double pdLMax, out double pdRMin, out double pdRAvg, out double pdRMax);

        /// <summary>
        /// The name comes back as the result, while the config file and CLSID arrive as untyped
        /// objects through the outs. SetWatermark takes the same three values as strings.
        /// </summary>
        [DispId(1142)]
        string GetWatermark(SOURCE_TYPE enumSourceType, short iIndex, out object pvarConfigFile, out object pvarCLSID);

        [DispId(1136)]
        void Indexer(INDEXER_OPERATION enumIndexerOp);

        [DispId(1140)]
        void InsertCleanpoint();

        [DispId(1101)]
        void Load(string bstrFileName);

        [DispId(1121)]
        void Pause();

        [DispId(1123)]
        void PrepareToEncode(bool bPrepare);

        [DispId(1125)]
        void Reset();

        [DispId(1102)]
        void Save(string bstrFileName);

        [DispId(1106)]
        void SendScript(short iIndex, string bstrType, string bstrData);

        /// <summary>
        /// Takes the level as its last argument, after the same short index that get_RecordingLevel
        /// uses.
        /// </summary>
        [DispId(1108)]
        void set_RecordingLevel(short iIndex, int lLevel);

        [DispId(1109)]
        void set_RecordingMute(short iIndex, bool pbRecordMute);

        [DispId(1128)]
        void SetLocaleID(int lLocaleID);

        [DispId(1143)]
        void SetWatermark(SOURCE_TYPE enumSourceType, short iIndex, string bstrWaterMarkName, string bstrCLSID, string bstrConfigFile);

        [DispId(1103)]
        void Start();

        [DispId(1104)]
        void Stop();
    }

    /// <summary>
    /// Hidden from COM (ComVisible false), and TypeLibType 0x10 is the hidden type-library flag. It
    /// gives .NET code event members to subscribe to.
    /// </summary>
    [ComVisible(false), TypeLibType((short) 0x10)]
    public interface IWMEncoderEvents_Event
    {
        event IWMEncoderEvents_OnAcquireCredentialsEventHandler OnAcquireCredentials;
        event IWMEncoderEvents_OnArchiveStateChangeEventHandler OnArchiveStateChange;
        event IWMEncoderEvents_OnClientConnectEventHandler OnClientConnect;
        event IWMEncoderEvents_OnClientDisconnectEventHandler OnClientDisconnect;
        event IWMEncoderEvents_OnClientDNSNameResolvedEventHandler OnClientDNSNameResolved;
        event IWMEncoderEvents_OnConfigChangeEventHandler OnConfigChange;
        event IWMEncoderEvents_OnDeviceControlStateChangeEventHandler OnDeviceControlStateChange;
        event IWMEncoderEvents_OnErrorEventHandler OnError;
        event IWMEncoderEvents_OnIndexerStateChangeEventHandler OnIndexerStateChange;
        event IWMEncoderEvents_OnSourceStateChangeEventHandler OnSourceStateChange;
        event IWMEncoderEvents_OnStateChangeEventHandler OnStateChange;
    }

    /// <summary>
    /// The user, password and flags arguments are ref objects, so a handler can assign them to pass
    /// values back to the caller.
    /// </summary>
    public delegate void IWMEncoderEvents_OnAcquireCredentialsEventHandler(string bstrRealm, string bstrSite, ref object pvarUser, ref object pvarPassword, ref object plFlags);

    public delegate void IWMEncoderEvents_OnArchiveStateChangeEventHandler(ARCHIVE_TYPE enumArchive, ARCHIVE_STATE enumState);

    public delegate void IWMEncoderEvents_OnClientConnectEventHandler(BROADCAST_PROTOCOL protocol, string bstr);

    public delegate void IWMEncoderEvents_OnClientDNSNameResolvedEventHandler(string bstrIpAddr, string bstrDNSName);

    public delegate void IWMEncoderEvents_OnClientDisconnectEventHandler(BROADCAST_PROTOCOL protocol, string bstr);

    /// <summary>
    /// hResult arrives as a raw int status code. As with OnError, a negative value means failure
    /// under COM HRESULT rules.
    /// </summary>
    public delegate void IWMEncoderEvents_OnConfigChangeEventHandler(int hResult, string bstr);

    public delegate void IWMEncoderEvents_OnDeviceControlStateChangeEventHandler(DEVICECONTROL_STATE enumState, string bstrName, string bstrScheme);

    public delegate void IWMEncoderEvents_OnErrorEventHandler(int hResult);

    public delegate void IWMEncoderEvents_OnIndexerStateChangeEventHandler(INDEXER_STATE enumIndexerState, string bstrFile);

    /// <summary>
    /// The source is identified by type, 16-bit index and source group name together.
    /// </summary>
    public delegate void IWMEncoderEvents_OnSourceStateChangeEventHandler(SOURCE_STATE enumState, SOURCE_TYPE enumType, short iIndex, string bstrSourceGroup);

    public delegate void IWMEncoderEvents_OnStateChangeEventHandler(ENCODER_STATE enumState);
}
