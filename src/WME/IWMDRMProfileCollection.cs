/*
 * Profile collection in which Item, at default DispId 0, takes an object key and returns
 * IWMDRMProfile. The restricted DispId -4 enumerator supports foreach, and Count and length are
 * separate members.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace LectionEncoder2.WME
{
	[InterfaceType (ComInterfaceType.InterfaceIsIDispatch)]
	[ComImport]
	[Guid ("097A1BE3-4692-4ADD-BF3F-1ADBC370F662")]
	public interface IWMDRMProfileCollection : System.Collections.IEnumerable
	{
		[DispId (10)]
		int Count { get; }
		
		[DispId (9)]
		int length { get; }
		
		[DispId (0)]
		IWMDRMProfile Item (object var);
		
		[DispId (-4)]
		[TypeLibFunc (TypeLibFuncFlags.FRestricted)]
		new IEnumerator GetEnumerator ();
	}
}
