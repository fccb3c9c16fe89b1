/*
 * Binds the content-author object by DispId. Its members import, export, create, get and remove
 * profiles, set the session profile, and generate content and key IDs. CreateDRMProfile returns a
 * string and also hands back two values through out object parameters, which callers must cast.
 * SetSessionDRMProfile takes a ref object. GetSessionDRMProfile returns a string and also an out
 * object.
 */
using System;
using System.Runtime.InteropServices;

namespace LectionEncoder2.WME
{
	[ComImport]
	[InterfaceType (ComInterfaceType.InterfaceIsIDispatch)]
	[Guid ("632B609D-BBC6-11D2-A329-006097C4E476")]
	public interface IWMDRMContentAuthor
	{
		[DispId (1502)]
		IWMDRMAttributes Attributes { get; }
		
		[DispId (1508)]
		string ContentID { get; set; }
		
		[DispId (1511)]
		IWMDRMProfileCollection DRMProfileCollection { get; }
		
		[DispId (1507)]
		string CreateDRMProfile (string bstrProviderURL, string bstrSignaturePrivKey, string bstrSignatureCrt, string bstrSignatureLicSrvCert, string bstrSignatureRootCert, out object pbstrProfileID, out object pvarSeed);
		
		[DispId (1506)]
		void ExportDRMProfile (string bstrProfileID, string bstrPassword, string bstrFile);
		
		[DispId (1510)]
		string GenerateContentID ();
		
		[DispId (1509)]
		string GenerateKeyID ();
		
		[DispId (1503)]
		IWMDRMProfile GetDRMProfile (string bstrProfileID);
		
		[DispId (1501)]
		string GetSessionDRMProfile (out object pvar);
		
		[DispId (1505)]
		void ImportDRMProfile (string bstrPassword, string bstrFile);
		
		[DispId (1504)]
		void RemoveDRMProfile (string bstrProfileID);
		
		[DispId (1500)]
		void SetSessionDRMProfile (string bstrProfileID, ref object pvartrKID);
	}
}
