// Stand-in for Windows Media Encoder, the encoder that WmaItem.Encode drives. The encoding is
// handed on to Debian's ffmpeg: Windows Media Audio (wmav2) in an ASF file. Members that the
// program does not call throw NotImplementedException.
namespace LectionEncoder2.WME
{
    using System;
    using System.Collections;
    using System.Diagnostics;
    using System.Globalization;
    using System.Text;
    using System.Xml;

    /// <summary>
    /// PrepareToEncode(true) turns the first source group, its profile, the output file, the
    /// display info and the attributes into one ffmpeg command; Start runs it.
    /// </summary>
    public class WMEncoderClass : IWMEncoder2
    {
        private WMEncSourceGroupCollectionClass sourceGroupCollection = new WMEncSourceGroupCollectionClass();
        private WMEncFileClass file = new WMEncFileClass();
        private WMEncDisplayInfoClass displayInfo = new WMEncDisplayInfoClass();
        private WMEncAttributesClass attributes = new WMEncAttributesClass();
        private string arguments;
        private Process process;

        public IWMEncSourceGroupCollection SourceGroupCollection { get { return this.sourceGroupCollection; } }
        public IWMEncFile File { get { return this.file; } }
        public IWMEncDisplayInfo DisplayInfo { get { return this.displayInfo; } }
        public IWMEncAttributes Attributes { get { return this.attributes; } }

        /// <summary>
        /// This stub reports only ENCODER_RUNNING and ENCODER_STOPPED; the real encoder also
        /// reports starting, paused and stopping states.
        /// </summary>
        public ENCODER_STATE RunState
        {
            get { return this.process != null && !this.process.HasExited ? ENCODER_STATE.ENCODER_RUNNING : ENCODER_STATE.ENCODER_STOPPED; }
        }

        /// <summary>
        /// ffmpeg's exit code once it has ended; 0 before and while it runs.
        /// </summary>
        public int ErrorState
        {
            get { return this.process != null && this.process.HasExited ? this.process.ExitCode : 0; }
        }

        /// <summary>
        /// The real PrepareToEncode readies the encoder's own pipeline. This stub only builds and
        /// stores the ffmpeg argument string from the first source group, so further groups are
        /// ignored.
        /// </summary>
        public void PrepareToEncode(bool bPrepare)
        {
            this.arguments = null;
            if (!bPrepare)
            {
                return;
            }
            WMEncSourceGroupClass sourceGroup = this.sourceGroupCollection.First;
            WMEncAudioSourceClass source = sourceGroup.AudioSource;
            WMEncProfile2Class profile = (WMEncProfile2Class)sourceGroup.Profile;
            StringBuilder builder = new StringBuilder("-y -nostdin -loglevel error");
            builder.AppendFormat(CultureInfo.InvariantCulture, " -ss {0:0.000}", source.MarkIn / 1000.0);
            if (source.MarkOut > source.MarkIn)
            {
                builder.AppendFormat(CultureInfo.InvariantCulture, " -t {0:0.000}", (source.MarkOut - source.MarkIn) / 1000.0);
            }
            builder.Append(" -i ").Append(Quote(source.Input));
            builder.AppendFormat(CultureInfo.InvariantCulture, " -vn -c:a wmav2 -b:a {0} -ar {1} -ac {2}", profile.Bitrate, profile.SampleRate, profile.Channels);
            AppendMetadata(builder, "title", this.displayInfo.Title);
            AppendMetadata(builder, "author", this.displayInfo.Author);
            AppendMetadata(builder, "copyright", this.displayInfo.Copyright);
            AppendMetadata(builder, "comment", this.displayInfo.Description);
            foreach (DictionaryEntry attribute in this.attributes.Values)
            {
                AppendMetadata(builder, (string)attribute.Key, Convert.ToString(attribute.Value, CultureInfo.InvariantCulture));
            }
            builder.Append(" -f asf ").Append(Quote(this.file.LocalFileName));
            this.arguments = builder.ToString();
        }

        /// <summary>
        /// The real encoder encodes in-process. This stub instead starts an ffmpeg process with the
        /// arguments from PrepareToEncode(true) and returns while it runs, so progress shows only
        /// through RunState and ErrorState.
        /// </summary>
        public void Start()
        {
            ProcessStartInfo startInfo = new ProcessStartInfo("ffmpeg", this.arguments);
            startInfo.UseShellExecute = false;
            this.process = Process.Start(startInfo);
        }

        /// <summary>
        /// This kills ffmpeg and waits for it to end, so the output file is cut off, whereas the
        /// real Stop ends encoding and closes the file normally.
        /// </summary>
        public void Stop()
        {
            if (this.RunState == ENCODER_STATE.ENCODER_RUNNING)
            {
                this.process.Kill();
                this.process.WaitForExit();
            }
        }

        private static void AppendMetadata(StringBuilder builder, string name, string value)
        {
            if (value != null)
            {
                builder.Append(" -metadata ").Append(Quote(name + "=" + value));
            }
        }

        /// <summary>
        /// One argument in double quotes, with backslashes and quotes escaped.
        /// </summary>
        private static string Quote(string value)
        {
            return "\"" + value.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        public bool AutoIndex { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public bool AutoStop { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public IWMEncBroadcast Broadcast { get { throw new NotImplementedException(); } }
        public IWMEncContentAnalyzer ContentAnalyzer { get { throw new NotImplementedException(); } }
        public IWMEncDeviceControlPluginInfoManager DeviceControlPluginInfoManager { get { throw new NotImplementedException(); } }
        public bool EnableAutoArchive { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public bool EnableTimecode { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public IWMDRMContentAuthor EncoderDRMContentAuthor { get { throw new NotImplementedException(); } }
        public INDEXER_STATE IndexerState { get { throw new NotImplementedException(); } }
        public string Name { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public bool PreserveSourceTimecode { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public IWMEncProfileCollection ProfileCollection { get { throw new NotImplementedException(); } }
        public bool RemoteAdmin { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public IWMEncSourcePluginInfoManager SourcePluginInfoManager { get { throw new NotImplementedException(); } }
        public int StartingTimecode { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public IWMEncStatistics Statistics { get { throw new NotImplementedException(); } }
        public bool SynchronizeOperation { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public int TimecodeFrameRate { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public IWMEncTransformPluginInfoManager TransformPluginInfoManager { get { throw new NotImplementedException(); } }
        public VIDEOCOMPLEXITY VideoComplexity { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public void Archive(ARCHIVE_TYPE enumArchiveType, ARCHIVE_OPERATION enumArchiveOp) { throw new NotImplementedException(); }
        public void Flush() { throw new NotImplementedException(); }
        public void GenerateBroadcastInfo(string bstrFileName) { throw new NotImplementedException(); }
        public ARCHIVE_STATE get_ArchiveState(ARCHIVE_TYPE enumType) { throw new NotImplementedException(); }
        public int get_RecordingLevel(short iIndex) { throw new NotImplementedException(); }
        public bool get_RecordingMute(short iIndex) { throw new NotImplementedException(); }
        public IWMEncWatermarkCollection get_WatermarkCollection(SOURCE_TYPE enumSourceType) { throw new NotImplementedException(); }
        public void GetAudioLevel(AUDIOLEVEL_UNITS units, short iIndex, ref int plDuration, out double pdLMin, out double pdLAvg, out double pdLMax, out double pdRMin, out double pdRAvg, out double pdRMax) { throw new NotImplementedException(); }
        public string GetWatermark(SOURCE_TYPE enumSourceType, short iIndex, out object pvarConfigFile, out object pvarCLSID) { throw new NotImplementedException(); }
        public void Indexer(INDEXER_OPERATION enumIndexerOp) { throw new NotImplementedException(); }
        public void InsertCleanpoint() { throw new NotImplementedException(); }
        public void Load(string bstrFileName) { throw new NotImplementedException(); }
        public void Pause() { throw new NotImplementedException(); }
        public void Reset() { throw new NotImplementedException(); }
        public void Save(string bstrFileName) { throw new NotImplementedException(); }
        public void SendScript(short iIndex, string bstrType, string bstrData) { throw new NotImplementedException(); }
        public void set_RecordingLevel(short iIndex, int lLevel) { throw new NotImplementedException(); }
        public void set_RecordingMute(short iIndex, bool pbRecordMute) { throw new NotImplementedException(); }
        public void SetLocaleID(int lLocaleID) { throw new NotImplementedException(); }
        public void SetWatermark(SOURCE_TYPE enumSourceType, short iIndex, string bstrWaterMarkName, string bstrCLSID, string bstrConfigFile) { throw new NotImplementedException(); }
    }

    public class WMEncSourceGroupCollectionClass : IWMEncSourceGroupCollection
    {
        private ArrayList groups = new ArrayList();

        public WMEncSourceGroupClass First { get { return (WMEncSourceGroupClass)this.groups[0]; } }

        public IWMEncSourceGroup Add(string bstrName)
        {
            WMEncSourceGroupClass sourceGroup = new WMEncSourceGroupClass(bstrName);
            this.groups.Add(sourceGroup);
            return sourceGroup;
        }

        /// <summary>
        /// This stub matches by name only, casting var to string, so an index throws
        /// InvalidCastException here; the real collection accepts an index or a name.
        /// </summary>
        public void Remove(object var)
        {
            foreach (WMEncSourceGroupClass sourceGroup in this.groups)
            {
                if (sourceGroup.GroupName == (string)var)
                {
                    this.groups.Remove(sourceGroup);
                    return;
                }
            }
        }

        public IWMEncSourceGroup Active { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public int Count { get { throw new NotImplementedException(); } }
        public int length { get { throw new NotImplementedException(); } }
        public IEnumerator GetEnumerator() { throw new NotImplementedException(); }
        public IWMEncSourceGroup Item(object var) { throw new NotImplementedException(); }
        public void Move(IWMEncSourceGroup pSourceGroup, IWMEncSourceGroup pSourceGroupInfront) { throw new NotImplementedException(); }
    }

    public class WMEncSourceGroupClass : IWMEncSourceGroup
    {
        private string groupName;
        private WMEncAudioSourceClass audioSource;
        private IWMEncProfile profile;

        public WMEncSourceGroupClass(string Name) { this.groupName = Name; }
        public string GroupName { get { return this.groupName; } }
        public WMEncAudioSourceClass AudioSource { get { return this.audioSource; } }
        public IWMEncProfile Profile { get { return this.profile; } set { this.profile = value; } }

        /// <summary>
        /// Only audio sources are accepted here, where the real group also takes video and script
        /// sources. Each call replaces the single audio source that this group keeps.
        /// </summary>
        public IWMEncSource AddSource(SOURCE_TYPE enumType)
        {
            if (enumType != SOURCE_TYPE.AUDIO)
            {
                throw new NotImplementedException();
            }
            return this.audioSource = new WMEncAudioSourceClass();
        }

        public object AudienceCollection { get { throw new NotImplementedException(); } }
        public IWMEncTransformCollection GroupTransformCollection { get { throw new NotImplementedException(); } }
        public string Name { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public void AutoSetFileSource(string bstrFileName) { throw new NotImplementedException(); }
        public ARCHIVE_OPERATION get_AutoArchive(ARCHIVE_TYPE enumArchiveType) { throw new NotImplementedException(); }
        public IWMEncSource get_Source(SOURCE_TYPE enumType, short iIndex) { throw new NotImplementedException(); }
        public short get_SourceCount(SOURCE_TYPE enumType) { throw new NotImplementedException(); }
        public void GetGroupTransformPlugin(uint dwIndex, out object ppUnkPlugin) { throw new NotImplementedException(); }
        public void GetGroupTransformPluginCount(out uint pdwCount) { throw new NotImplementedException(); }
        public void PrepareToEncode(bool bPrepare) { throw new NotImplementedException(); }
        public void RemoveSource(SOURCE_TYPE enumType, object var) { throw new NotImplementedException(); }
        public void set_AutoArchive(ARCHIVE_TYPE enumArchiveType, ARCHIVE_OPERATION penumArchiveOp) { throw new NotImplementedException(); }
    }

    /// <summary>
    /// The input file and the span to encode, MarkIn to MarkOut in milliseconds.
    /// </summary>
    public class WMEncAudioSourceClass : IWMEncAudioSource
    {
        private string input;
        private int markIn;
        private int markOut;

        public string Input { get { return this.input; } }
        /// <summary>
        /// bstrScheme and bstrStreamName are ignored in this stub, which hands the input string to
        /// ffmpeg as a file path. The real source uses the scheme to choose between a file and a
        /// device.
        /// </summary>
        public void SetInput(string bstrInput, string bstrScheme, string bstrStreamName) { this.input = bstrInput; }
        public int MarkIn { get { return this.markIn; } set { this.markIn = value; } }
        public int MarkOut { get { return this.markOut; } set { this.markOut = value; } }

        public string ContentEDL { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public CONTENT_MODE ContentMode { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public int Duration { get { throw new NotImplementedException(); } }
        public IWMEncDataViewCollection PostviewCollection { get { throw new NotImplementedException(); } }
        public short PreProcessPass { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public IWMEncDataViewCollection PreviewCollection { get { throw new NotImplementedException(); } }
        public bool Repeat { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public IWMEncTransformCollection TransformCollection { get { throw new NotImplementedException(); } }
        public SOURCE_TYPE Type { get { throw new NotImplementedException(); } }
        public string GetInput(out string bstrStreamName, out string bstrScheme) { throw new NotImplementedException(); }
        public object GetSourcePlugin() { throw new NotImplementedException(); }
        public void GetTransformPlugin(uint dwIndex, out object ppUnkTransformPlugin) { throw new NotImplementedException(); }
        public void GetTransformPluginCount(out uint pdwCount) { throw new NotImplementedException(); }
    }

    public class WMEncFileClass : IWMEncFile
    {
        private string localFileName;

        public string LocalFileName { get { return this.localFileName; } set { this.localFileName = value; } }

        public string RemoteFileName { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
    }

    public class WMEncDisplayInfoClass : IWMEncDisplayInfo
    {
        private string author;
        private string copyright;
        private string description;
        private string title;

        public string Author { get { return this.author; } set { this.author = value; } }
        public string Copyright { get { return this.copyright; } set { this.copyright = value; } }
        public string Description { get { return this.description; } set { this.description = value; } }
        public string Title { get { return this.title; } set { this.title = value; } }

        public string Rating { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
    }

    /// <summary>
    /// Name-value pairs in the order added; each becomes one metadata entry of the file.
    /// </summary>
    public class WMEncAttributesClass : IWMEncAttributes
    {
        private ArrayList values = new ArrayList();

        public ArrayList Values { get { return this.values; } }
        public void Add(string bstrName, object varValue) { this.values.Add(new DictionaryEntry(bstrName, varValue)); }

        public int Count { get { throw new NotImplementedException(); } }
        public object Item(int Index, out string pbstrName) { throw new NotImplementedException(); }
        public void Remove(object var) { throw new NotImplementedException(); }
        public void RemoveAll() { throw new NotImplementedException(); }
    }

    /// <summary>
    /// Keeps the audio settings of a profile element: streamconfig/@bitrate and
    /// waveformatex/@nSamplesPerSec and @nChannels.
    /// </summary>
    public class WMEncProfile2Class : IWMEncProfile2
    {
        private int bitrate;
        private int sampleRate;
        private int channels;

        public int Bitrate { get { return this.bitrate; } }
        public int SampleRate { get { return this.sampleRate; } }
        public int Channels { get { return this.channels; } }

        /// <summary>
        /// The real profile loads every setting, but this keeps only the first streamconfig bitrate
        /// and the first waveformatex sample rate and channel count. The codec the profile names is
        /// ignored, since PrepareToEncode always asks ffmpeg for wmav2, and a missing element or
        /// attribute throws.
        /// </summary>
        public void LoadFromMemory(string bstrData)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(bstrData);
            XmlElement waveFormat = (XmlElement)document.SelectSingleNode("//waveformatex");
            this.bitrate = int.Parse(((XmlElement)document.SelectSingleNode("//streamconfig")).GetAttribute("bitrate"), CultureInfo.InvariantCulture);
            this.sampleRate = int.Parse(waveFormat.GetAttribute("nSamplesPerSec"), CultureInfo.InvariantCulture);
            this.channels = int.Parse(waveFormat.GetAttribute("nChannels"), CultureInfo.InvariantCulture);
        }

        public object AudienceCollection { get { throw new NotImplementedException(); } }
        public int AudienceCount { get { throw new NotImplementedException(); } }
        public int AudioCodecCount { get { throw new NotImplementedException(); } }
        public PROFILE_BROADCAST_MODE BroadcastMode { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public PROFILE_COMPATIBILITY CompatibilityMode { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public int ContentType { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public string Description { get { throw new NotImplementedException(); } }
        public int MaxPacketSize { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public int MinPacketSize { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public bool MultipleBitrate { get { throw new NotImplementedException(); } }
        public string Name { get { throw new NotImplementedException(); } }
        public string ProfileDescription { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public string ProfileName { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public bool ValidateMode { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public int VideoCodecCount { get { throw new NotImplementedException(); } }
        public IWMEncAudienceObj AddAudience(int lBitrate) { throw new NotImplementedException(); }
        public void AddLanguage(SOURCE_TYPE enumSrcType, short iRenderSite, int lcidLanguage) { throw new NotImplementedException(); }
        public void Clear() { throw new NotImplementedException(); }
        public void Clone(WMEncProfile2 pObj) { throw new NotImplementedException(); }
        public bool Compare(WMEncProfile2 pCompObj, out bool pfSubset) { throw new NotImplementedException(); }
        public void DeleteAudience(int lIndex) { throw new NotImplementedException(); }
        public PROFILE_COMPATIBILITY DetectCompatibility() { throw new NotImplementedException(); }
        public int EnumAudioCodec(int lCodecIndex, out object pvarName) { throw new NotImplementedException(); }
        public int EnumAudioFormat(int lCodecIndex, int lFormatIndex, out object pvarName, out object pvarSamplingRate, out object pvarNChannels, out object pvarBitsPerSample) { throw new NotImplementedException(); }
        public int EnumVideoCodec(int lCodecIndex, out object pvarName) { throw new NotImplementedException(); }
        public IWMEncAudienceObj get_Audience(int lIndex) { throw new NotImplementedException(); }
        public int get_AudioFormatCount(int lCodecIndex) { throw new NotImplementedException(); }
        public bool get_EnableTimecode(short iRenderSiteIndex) { throw new NotImplementedException(); }
        public bool get_InterlaceMode(short iRenderSiteIndex) { throw new NotImplementedException(); }
        public int get_Language(SOURCE_TYPE enumSrcType, short iRenderSite, int lLanguageIndex) { throw new NotImplementedException(); }
        public int get_LanguageCount(SOURCE_TYPE enumSrcType, short iRenderSite) { throw new NotImplementedException(); }
        public short get_MediaCount(SOURCE_TYPE enumType) { throw new NotImplementedException(); }
        public bool get_NonSquarePixelMode(short iRenderSiteIndex) { throw new NotImplementedException(); }
        public PROFILE_VBR_MODE get_VBRMode(SOURCE_TYPE enumSrcType, short iRenderSite) { throw new NotImplementedException(); }
        public int GetCodecFourCCFromIndex(SOURCE_TYPE enumSrcType, int lIndex) { throw new NotImplementedException(); }
        public int GetCodecIndexFromFourCC(SOURCE_TYPE enumSrcType, int lFourCC) { throw new NotImplementedException(); }
        public void LoadFromFile(string bstrFileName) { throw new NotImplementedException(); }
        public void LoadFromIWMProfile(object pUnkProfile) { throw new NotImplementedException(); }
        public void Merge(WMEncProfile2 pWMEncProfileObj) { throw new NotImplementedException(); }
        public void RemoveLanguage(SOURCE_TYPE enumSrcType, short iRenderSite, int lcidLanguage) { throw new NotImplementedException(); }
        public void SaveToFile(string bstrFileName) { throw new NotImplementedException(); }
        public object SaveToIWMProfile() { throw new NotImplementedException(); }
        public string SaveToMemory() { throw new NotImplementedException(); }
        public void set_EnableTimecode(short iRenderSiteIndex, bool pfTimecode) { throw new NotImplementedException(); }
        public void set_InterlaceMode(short iRenderSiteIndex, bool pfInterlaceMode) { throw new NotImplementedException(); }
        public void set_NonSquarePixelMode(short iRenderSiteIndex, bool pfNonSquarePixelMode) { throw new NotImplementedException(); }
        public void set_VBRMode(SOURCE_TYPE enumSrcType, short iRenderSite, PROFILE_VBR_MODE penumVBR) { throw new NotImplementedException(); }
        public void Validate() { throw new NotImplementedException(); }
    }
}
