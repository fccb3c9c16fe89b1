/*
 * Declares the base IDispatch view of one media source in a source group. Its input is set and
 * read as an input string, scheme and stream name; mark-in, mark-out and repeat are read-write;
 * and it exposes preview and postview data-view collections and a transform collection. Transform
 * plug-ins are reached by uint index, with GetTransformPluginCount reporting how many there are
 * through an out parameter.
 */
using System.Runtime.InteropServices;

namespace LectionEncoder2.WME
{
    [Guid("632b6084-bbc6-11d2-a329-006097c4e476")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWMEncSource
    {
        [DispId(154)]
        int MarkIn { get; set; }

        [DispId(155)]
        int MarkOut { get; set; }

        [DispId(158)]
        IWMEncDataViewCollection PostviewCollection { get; }

        [DispId(157)]
        IWMEncDataViewCollection PreviewCollection { get; }

        [DispId(153)]
        bool Repeat { get; set; }

        [DispId(156)]
        IWMEncTransformCollection TransformCollection { get; }

        [DispId(150)]
        SOURCE_TYPE Type { get; }

        [DispId(152)]
        string GetInput(out string bstrStreamName, out string bstrScheme);

        [DispId(159)]
        object GetSourcePlugin();

        [DispId(161)]
        void GetTransformPlugin(uint dwIndex, out object ppUnkTransformPlugin);

        [DispId(160)]
        void GetTransformPluginCount(out uint pdwCount);

        [DispId(151)]
        void SetInput(string bstrInput, string bstrScheme, string bstrStreamName);
    }
}
