using System.Runtime.InteropServices;

namespace LectionEncoder2.WME
{
    /// <summary>
    /// The interop's coclass interface for IWMEncProfile2; it adds no members of its own.
    /// </summary>
    [Guid("c70e1cac-32d2-4e22-a0ff-3a32e315d095")]
    [ComImport]
    public interface WMEncProfile2 : IWMEncProfile2
    {
    }
}
