using System.Runtime.InteropServices;

namespace LectionEncoder2.MODI
{
	/// <summary>
	/// The interop's coclass interface for ILayout; it adds no members of its own.
	/// </summary>
	[Guid ("C300C846-A3FD-4A5B-AD65-4A6AB46B7821")]
	[ComImport]
	public interface Layout : ILayout
	{
	}
}
