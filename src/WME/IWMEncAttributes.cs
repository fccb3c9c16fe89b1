/*
 * Attribute collection bound by DispId; Item at default DispId 0 returns a value and gives its
 * name through an out string.
 */
using System;
using System.Runtime.InteropServices;

namespace LectionEncoder2.WME
{
	[ComImport]
	[InterfaceType (ComInterfaceType.InterfaceIsIDispatch)]
	[Guid ("632B6075-BBC6-11D2-A329-006097C4E476")]
	public interface IWMEncAttributes
	{
		[DispId (511)]
		void Add (string bstrName, object varValue);
		
		[DispId (10)]
		int Count { get; }
		
		[DispId (0)]
		object Item (int Index, out string pbstrName);
		
		[DispId (512)]
		void Remove (object var);
		
		[DispId (513)]
		void RemoveAll ();
	}
}
