/*
 * Binds a page collection. DispId 0 makes the indexer the default member, and DispId -4 is the
 * standard enumerator DispId that foreach uses.
 */
using System.Collections;
using System.Runtime.InteropServices;

namespace LectionEncoder2.MODI
{
	[Guid ("77096557-54CA-45C8-81C9-E70C2ABAA0FB")]
	[ComImport]
	[InterfaceType (ComInterfaceType.InterfaceIsIDispatch)]
	public interface IImages : System.Collections.IEnumerable
	{
		[DispId (5)]
		void Remove (object Page);
		
		[DispId (1)]
		int Count { get; }
		
		[DispId (2)]
		void Add (object Page, object BeforePage);
		
		[DispId (0)]
		object this [int Index] { get; }

		[DispId (-4)]
		new IEnumerator GetEnumerator ();
	}
}
