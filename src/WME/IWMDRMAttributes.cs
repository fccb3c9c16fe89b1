/*
 * A name/value attribute collection bound by DispId. Item sits at default DispId 0 and returns the
 * value, with the name through an out parameter. The name and value getters are written as get_
 * methods because they take arguments.
 */
using System;
using System.Runtime.InteropServices;

namespace LectionEncoder2.WME
{
	[ComImport]
	[InterfaceType (ComInterfaceType.InterfaceIsIDispatch)]
	[Guid ("632B60A0-BBC6-11D2-A329-006097C4E476")]
	public interface IWMDRMAttributes
	{
		[DispId (1530)]
		void Add (string bstrName, object varValue);
		
		[DispId (10)]
		int Count { get; }
		
		[DispId (1533)]
		string get_Name (int lIndex);
		
		[DispId (1534)]
		object get_Value (object var);
		
		[DispId (1531)]
		void Remove (object var);
		
		[DispId (1532)]
		void RemoveAll ();
		
		[DispId (0)]
		object Item (int Index, out object pvarName);
	}
}
