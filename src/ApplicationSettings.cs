/*
 * Loads the settings file and builds one settings struct from each section under
 * configuration/applicationSettings: all, ussf, jpg, wma, uspf and archiver7z. Each struct parses
 * its own <setting> children; this class only locates the elements and keeps the results in
 * fields. Because the struct-valued getters hand out copies, the values that may change later are
 * reached through forwarding properties that write straight into the stored field.
 */
using System.Xml;
using System.Security.Cryptography;
using Microsoft.Win32;

namespace LectionEncoder2
{
	public sealed class ApplicationSettings
	{
		private AllSettings		allSettings;
		private UssfSettings	ussfSettings;
		private JpgSettings		jpgSettings;
		private WmaSettings		wmaSettings;
		private UspfSettings	uspfSettings;
		private Archiver7zSettings archiver7zSettings;

		public AllSettings		AllSettings			{ get { return allSettings; } }
		
		public string DirectoryWMETemp
		{
			get { return allSettings.DirectoryWMETemp; }
			set { allSettings.DirectoryWMETemp = value; }
		}
		public string DirectoryDestination
		{ 
			get { return allSettings.DirectoryDestination; }
			set { allSettings.DirectoryDestination = value; }
		}
		public string Directory7z
		{
			get { return allSettings.Directory7z; }
			set { allSettings.Directory7z = value; }
		}
		/// <summary>
		/// Compares the two paths as exact, case-sensitive strings, so "C:\dir" and "c:\dir" count
		/// as different.
		/// </summary>
		public bool DirectoryDestinationRemove { get { return DirectoryDestination == Directory7z; } }
		
		public UssfSettings		UssfSettings		{ get { return ussfSettings; } }
		
		public bool GenerateNew
		{ 
			get { return ussfSettings.GenerateNew; } 
			set { ussfSettings.GenerateNew = value; }
		}
		public bool GenerateExists
		{
			get { return ussfSettings.GenerateExists; }
			set { ussfSettings.GenerateExists = value; }
		}
		
		public JpgSettings		JpgSettings			{ get { return jpgSettings; } }
		
		public WmaSettings		WmaSettings			{ get { return wmaSettings; } }
		
		public int ProfileIndex
		{ 
			get { return wmaSettings.ProfileIndex; } 
			set { wmaSettings.ProfileIndex = value; }
		}
		
		public UspfSettings		UspfSettings		{ get { return uspfSettings; } }
		public Archiver7zSettings Archiver7zSettings { get { return archiver7zSettings; } }

		public ApplicationSettings( string FilePath )
		{
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.Load( FilePath );
			
			XmlNode xmlConfiguration = xmlDocument[ "configuration" ];
			XmlNode xmlApplicationSettings = xmlConfiguration[ "applicationSettings" ];
			
			// If a section element is missing, its indexer returns null and that struct's
			// constructor throws on ChildNodes. WmaSettings also throws when it finds no profile.
			// Either error leaves this constructor without a result.
			allSettings		= new AllSettings( xmlApplicationSettings[ "all" ] );
			ussfSettings	= new UssfSettings( xmlApplicationSettings[ "ussf" ] );
			jpgSettings		= new JpgSettings( xmlApplicationSettings[ "jpg" ] );
			wmaSettings		= new WmaSettings( xmlApplicationSettings[ "wma" ] );
			uspfSettings	= new UspfSettings( xmlApplicationSettings[ "uspf" ] );
			archiver7zSettings = new Archiver7zSettings( xmlApplicationSettings[ "archiver7z" ] );
		}
	}
}
