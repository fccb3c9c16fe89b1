using System.Runtime.InteropServices;

namespace LectionEncoder2.MODI
{
	/// <summary>
	/// The interop's coclass interface for IImages; it adds no members of its own.
	/// </summary>
	[Guid ("77096557-54CA-45C8-81C9-E70C2ABAA0FB")]
	[ComImport]
	public interface Images : IImages
	{
	}
}
