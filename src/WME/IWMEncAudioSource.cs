/*
 * Declares the IDispatch view of an audio source, extending IWMEncSource with an edit-list string,
 * a content mode, a read-only duration and a pre-processing pass number. The members inherited
 * from IWMEncSource are declared again with the same DispIds, so a call through either interface
 * reaches the same dispatch member on the object.
 */
using System.Runtime.InteropServices;

namespace LectionEncoder2.WME
{
    [Guid("c0973772-5f87-456a-b31b-5171c28ac01e")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWMEncAudioSource : IWMEncSource
    {
        [DispId(190)]
        string ContentEDL { get; set; }

        [DispId(191)]
        CONTENT_MODE ContentMode { get; set; }

        [DispId(188)]
        int Duration { get; }

        [DispId(154)]
        int MarkIn { get; set; }

        [DispId(155)]
        int MarkOut { get; set; }

        [DispId(158)]
        IWMEncDataViewCollection PostviewCollection { get; }

        [DispId(192)]
        short PreProcessPass { get; set; }

        [DispId(157)]
        IWMEncDataViewCollection PreviewCollection { get; }

        [DispId(153)]
        bool Repeat { get; set; }

        [DispId(156)]
        IWMEncTransformCollection TransformCollection { get; }

        [DispId(150)]
        SOURCE_TYPE Type { get; }

        /// <summary>
        /// Returns the input string and hands back stream name and scheme through out parameters,
        /// in the reverse of the order SetInput takes those two.
        /// </summary>
        [DispId(152)]
        string GetInput(out string bstrStreamName, out string bstrScheme);

        [DispId(159)]
        object GetSourcePlugin();

        [DispId(161)]
        void GetTransformPlugin(uint dwIndex, out object ppUnkTransformPlugin);

        /// <summary>
        /// The count comes back through an out uint rather than as the result, matching the uint
        /// index GetTransformPlugin takes.
        /// </summary>
        [DispId(160)]
        void GetTransformPluginCount(out uint pdwCount);

        [DispId(151)]
        void SetInput(string bstrInput, string bstrScheme, string bstrStreamName);
    }
}
