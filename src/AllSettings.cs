/*
 * Holds the general program settings: worker thread priority and count, the output encoding, two
 * flags, three working directories, the UTC date at start and the program's assembly version. The
 * constructor first gives every field a default. It then walks the child nodes of the given XML
 * element and, for each <setting> whose name attribute it knows, overrides one field from the
 * value attribute. Only the three directory paths have setters; ApplicationSettings forwards them.
 */
using System;
using System.Text;
using System.Xml;
using System.Threading;
using System.Reflection;

namespace LectionEncoder2
{
	public struct AllSettings
	{
		private ThreadPriority threadPriority;
		public ThreadPriority ThreadPriority { get { return threadPriority; } }
		
		private int threadCount;
		public int ThreadCount { get { return threadCount; } }
		
		private Encoding encodingOut;
		public Encoding EncodingOut { get { return encodingOut; } }
		
		private bool readOnly;
		public bool ReadOnly { get { return readOnly; } }
		
		private bool buildExists;
		public bool BuildExists { get { return buildExists; } }
		
		private string directoryWMETemp;
		public string DirectoryWMETemp
		{ 
			get { return directoryWMETemp; }
			set { directoryWMETemp = value; }
		}
		private string directoryDestination;
		public string DirectoryDestination
		{
			get { return directoryDestination; } 
			set { directoryDestination = value; }
		}
		private string directory7z;
		public string Directory7z
		{
			get { return directory7z; }
			set { directory7z = value; }
		}
		
		private DateTime dateTimeToday;
		public DateTime DateTimeToday { get { return dateTimeToday; } }
		
		private Version versionProgram;
		public Version VersionProgram { get { return versionProgram; } }

		public AllSettings( XmlNode NodeAll )
		{
			threadPriority				= ThreadPriority.BelowNormal;
			threadCount					= 1;
			encodingOut					= Encoding.GetEncoding( 1251 );
			readOnly					= true;
			buildExists					= false;
			directoryWMETemp			= "C:\\";
			directoryDestination		= "C:\\";
			directory7z					= "C:\\";
			// This is read once at construction and cut to midnight UTC, so the value stays fixed
			// for the whole run even if the day changes.
			dateTimeToday				= DateTime.UtcNow.Date;
			versionProgram				= Assembly.GetExecutingAssembly().GetName().Version;

			foreach ( XmlNode node in NodeAll.ChildNodes )
			{
				// Each setting is parsed in its own try block, so one bad entry does not stop the
				// rest. A malformed number or boolean, an unknown enum name, or a missing name or
				// value attribute throws; the empty catch drops it and the field keeps its current
				// value. If a name appears twice, the last value that parsed wins.
				try
				{
					if ( node.Name != "setting" )
						continue;

					switch ( node.Attributes[ "name" ].Value )
					{
						case "ThreadPriority": threadPriority = ( ThreadPriority ) Enum.Parse( typeof( ThreadPriority ), node.Attributes[ "value" ].Value ); break;

						case "ThreadCount": threadCount = Int32.Parse( node.Attributes[ "value" ].Value ); break;

						case "EncodingOut": encodingOut = Encoding.GetEncoding( Int32.Parse( node.Attributes[ "value" ].Value ) ); break;

						case "ReadOnly": readOnly = Boolean.Parse( node.Attributes[ "value" ].Value ); break;

						case "BuildExists": buildExists = Boolean.Parse( node.Attributes[ "value" ].Value ); break;

						case "DirectoryWMETemp": directoryWMETemp = node.Attributes[ "value" ].Value; break;

						case "DirectoryDestination": directoryDestination = node.Attributes[ "value" ].Value; break;

						case "Directory7z": directory7z = node.Attributes[ "value" ].Value; break;
					}
				}
				catch { }
			}
		}
	}
}
