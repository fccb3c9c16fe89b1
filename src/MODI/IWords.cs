/*
 * Binds a word collection with the indexer at default DispId 0; DispId -4 supplies the enumerator
 * used by foreach.
 */
using System.Collections;
using System.Runtime.InteropServices;

namespace LectionEncoder2.MODI
{
	[Guid ("D8363824-4B07-423B-8803-49B470434F3D")]
	[ComImport]
	[InterfaceType (ComInterfaceType.InterfaceIsIDispatch)]
	public interface IWords : System.Collections.IEnumerable
	{
		[DispId (0)]
		object this [int Index] { get; }
		
		[DispId (1)]
		int Count { get; }

		[DispId (-4)]
		new IEnumerator GetEnumerator ();
	}
}
