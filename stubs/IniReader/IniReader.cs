// Stand-in for Org.Mentalis.Files.IniReader, the INI file class that TeldaTia.DeviceNode uses.
// Only the members DeviceNode calls; the INI work is handed to the NuGet package
// ini-parser-netstandard. Sections and keys are case-insensitive, as in Windows' INI files; a
// missing file reads as empty and each Write goes to the file at once.
using System.IO;
using IniParser;
using IniParser.Model;

namespace Org.Mentalis.Files
{
	public class IniReader
	{
		private readonly string filename;

		public IniReader( string file )
		{
			filename = file;
		}

		public string Section { get; set; }

		private FileIniDataParser Parser()
		{
			FileIniDataParser parser = new FileIniDataParser();
			parser.Parser.Configuration.CaseInsensitive = true;
			parser.Parser.Configuration.SkipInvalidLines = true;
			parser.Parser.Configuration.AllowDuplicateKeys = true;
			parser.Parser.Configuration.AllowDuplicateSections = true;
			return parser;
		}

		private IniData Read( FileIniDataParser parser )
		{
			return File.Exists( filename ) ? parser.ReadFile( filename ) : new IniData();
		}

		public string ReadString( string key )
		{
			KeyDataCollection keys = Read( Parser() )[Section];
			return keys == null || keys[key] == null ? "" : keys[key];
		}

		public int ReadInteger( string key, int defVal )
		{
			int value;
			return int.TryParse( ReadString( key ), out value ) ? value : defVal;
		}

		public void Write( string key, string value )
		{
			FileIniDataParser parser = Parser();
			IniData data = Read( parser );
			data.Sections.AddSection( Section );
			data[Section][key] = value;
			parser.WriteFile( filename, data );
		}
	}
}
