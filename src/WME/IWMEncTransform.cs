/*
 * Declares the IDispatch view of one transform: its input is set as input string, scheme and init
 * data, read back with scheme and init data as out parameters, and its plug-in is returned as
 * object.
 */
using System.Runtime.InteropServices;

namespace LectionEncoder2.WME
{
    [Guid("58441831-0b0c-4a19-ae34-542f1d393678")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWMEncTransform
    {
        [DispId(385)]
        string GetInput(out string pbstrScheme, out string pbstrInitData);

        [DispId(386)]
        object GetTransformPlugin();

        [DispId(384)]
        void SetInput(string bstrInput, string bstrScheme, string bstrInitData);
    }
}
