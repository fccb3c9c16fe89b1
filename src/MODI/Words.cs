using System.Runtime.InteropServices;

namespace LectionEncoder2.MODI
{
	/// <summary>
	/// The interop's coclass interface for IWords; it adds no members of its own.
	/// </summary>
	[Guid ("D8363824-4B07-423B-8803-49B470434F3D")]
	[ComImport]
	public interface Words : IWords
	{
	}
}
