/*
 * Finds the 7-Zip directory and the command-line template used for archiving. A DirectoryPath
 * setting wins and sets DirectoryFlag. Without it, the constructor reads the Path value under the
 * local machine key SOFTWARE\7-Zip, and DirectoryFlag stays false only if that lookup throws too.
 */
using System.Xml;
using Microsoft.Win32;

namespace LectionEncoder2
{
	public struct Archiver7zSettings
	{
		private string directoryPath;
		public string DirectoryPath { get { return directoryPath; } }
		
		private bool directoryFlag;
		public bool DirectoryFlag { get { return directoryFlag; } }
		
		private string arguments;
		public string Arguments { get { return arguments; } }

		public Archiver7zSettings( XmlNode NodeArchiver7z )
		{
			directoryPath   = @"C:\Program Files\7-Zip\";
			directoryFlag   = false;
			// This is a format template with two quoted placeholders: formatting it with "x.7z"
			// and "src" gives a -t7z -mx=9 "x.7z" "src".
			arguments       = "a -t7z -mx=9 \"{0}\" \"{1}\"";

			foreach ( XmlNode node in NodeArchiver7z.ChildNodes )
			{
				try
				{
					if ( node.Name != "setting" )
						continue;

					switch ( node.Attributes[ "name" ].Value )
					{
						case "DirectoryPath":
							directoryPath = node.Attributes[ "value" ].Value;
							directoryFlag = true;
							break;
						case "Arguments": arguments = node.Attributes[ "value" ].Value; break;
					}
				}
				catch { }
			}

			// На всякий случай ищем ключ в реестре.
			if ( directoryFlag == false )
			{
				try
				{
					RegistryKey rLM = Registry.LocalMachine;
					RegistryKey r7z = rLM.OpenSubKey( "SOFTWARE" ).OpenSubKey( "7-Zip" );
					directoryPath = ( string ) r7z.GetValue( "Path" );
					directoryFlag = true;
				}
				catch { directoryFlag = false; }
			}
		}
	}
}
