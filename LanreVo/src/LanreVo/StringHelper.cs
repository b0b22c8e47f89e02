/*
 * Offers case-insensitive prefix and suffix tests, substring extraction up to a marker, and UTF-8
 * conversion between strings, streams and files.
 */
using System;
using System.Globalization;
using System.Text; 
using System.IO;

namespace LanreVo
{
	public class StringHelper
	{
		private StringHelper()
		{
		}
		public static bool StartsWithIgnoreCase(string str, string prefix)
		{
			// A longer prefix can never match; the check also keeps the Compare range inside str.
			if (prefix.Length > str.Length) return false; 
			// check in one comparison 
			if (string.Compare(str, 0, prefix, 0, prefix.Length, true, CultureInfo.InvariantCulture) == 0) return true;
			else return false;  
		}
		public static bool EndsWithIgnoreCase(string str, string suffix)
		{
			if (suffix.Length > str.Length) return false; 
			// check in one comparison 
			if (string.Compare(str, str.Length - suffix.Length, suffix, 0, suffix.Length, true, CultureInfo.InvariantCulture) == 0) return true;
			else return false;  
		}

		public static string SubstringUntilSequence(string str, int startIndex, string sequence)
		{
			// Example: str "key=value;rest", startIndex 4, sequence ";" gives seqPos 9 and returns
			// "value"; with no match the rest of the string is returned.
			int seqPos = str.IndexOf(sequence, startIndex); 
			if (seqPos < 0) seqPos = str.Length; 
			return str.Substring(startIndex, seqPos - startIndex); 
		}

		public static MemoryStream CreateMemoryStream(string str)
		{
			byte [] strBytes = System.Text.Encoding.UTF8.GetBytes(str); 
			MemoryStream ms = new MemoryStream(strBytes); 
			return ms; 
		}
		public static string ReadFromStream(Stream stream)
		{
			// Disposing the reader also closes the passed stream, so the caller cannot use it
			// afterwards.
			using (StreamReader sr = new StreamReader(stream, Encoding.UTF8))
			{
				string str = sr.ReadToEnd(); 
				return str; 
			}
		}
		public static string ReadFromFile(string filename)
		{
			using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				string str = ReadFromStream(fs); 
				fs.Close(); 
				return str; 
			}
		}
	}
}
