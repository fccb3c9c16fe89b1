/*
 * Profile properties bound by DispId. ID, ProviderURL and ContentRevocation are read-only, while
 * Name, Description and both acquisition URLs have setters. Attributes returns IWMDRMAttributes,
 * and Update is a separate call.
 */
using System;
using System.Runtime.InteropServices;

namespace LectionEncoder2.WME
{
	[ComImport]
	[Guid ("632B609E-BBC6-11D2-A329-006097C4E476")]
	[InterfaceType (ComInterfaceType.InterfaceIsIDispatch)]
	public interface IWMDRMProfile
	{
		[DispId (1526)]
		IWMDRMAttributes Attributes { get; }
		
		[DispId (1528)]
		string ContentRevocation { get; }
		
		[DispId (1523)]
		string Description { get; set; }
		
		[DispId (1520)]
		string ID { get; }
		
		[DispId (1524)]
		string LicenseAcquisitionURL { get; set; }
		
		[DispId (1522)]
		string Name { get; set; }
		
		[DispId (1521)]
		string ProviderURL { get; }
		
		[DispId (1525)]
		string V1LicenseAcquisitionURL { get; set; }
		
		[DispId (1527)]
		void Update ();
	}
}
