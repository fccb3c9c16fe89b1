/*
 * Defines the enum values passed across the encoder's dispatch interface. Each numeric value is
 * sent as-is, so it must match what the server expects.
 */
namespace LectionEncoder2.WME
{
    public enum PLUGIN_TYPE
    {
        PLUGIN_SOURCE = 1,
        PLUGIN_TRANSFORM = 2,
        PLUGIN_DEVICECONTROL = 3
    }

    public enum PROFILE_BROADCAST_MODE
    {
        PFM_CUSTOM = 1,
        PFM_NTSC = 2,
        PFM_PAL = 3
    }

    public enum PROFILE_COMPATIBILITY
    {
        /// <summary>
        /// ENCODER_V8 has no initializer, so it is 0 and ENCODER_V9 is 1. Most other enums here
        /// start at 1, so their default(T) value of 0 names no member.
        /// </summary>
        ENCODER_V8,
        ENCODER_V9
    }

    public enum PROFILE_VBR_MODE
    {
        PVM_NONE = 1,
        PVM_PEAK = 2,
        PVM_UNCONSTRAINED = 3,
        PVM_BITRATE_BASED = 4
    }

    public enum SOURCE_STATE
    {
        SOURCE_START = 1,
        SOURCE_STOP = 2,
        SOURCE_PREPARE = 3,
        SOURCE_UNPREPARE = 4,
        START_FILETRANSFER = 5,
        STOP_FILETRANSFER = 6
    }

    public enum SOURCE_TYPE
    {
        /// <summary>
        /// The values are distinct bits (1, 2, 4, 8), so an OR such as AUDIO | VIDEO gives 3, which
        /// names no member.
        /// </summary>
        AUDIO = 1,
        VIDEO = 2,
        SCRIPT = 4,
        FILETRANSFER = 8
    }

    public enum VIDEOCOMPLEXITY
    {
        /// <summary>
        /// -1 is the default choice, and the named levels run from 0 to 100 in uneven steps.
        /// </summary>
        DEFAULT_COMPLEXITY = -1,
        COMPLEXITY_LEVEL0 = 0,
        COMPLEXITY_LEVEL20 = 20,
        COMPLEXITY_LEVEL40 = 40,
        COMPLEXITY_LEVEL50 = 50,
        COMPLEXITY_LEVEL60 = 60,
        COMPLEXITY_LEVEL80 = 80,
        COMPLEXITY_LEVEL100 = 100
    }
}
