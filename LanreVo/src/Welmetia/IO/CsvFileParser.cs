using System.IO;
using System.Collections;
using System.Text; 

namespace Welmetia.IO
{
	/// <summary>
	/// Splits comma-separated lines, honouring double-quoted values with doubled quotes inside
	/// them; values never span lines.
	/// </summary>
	public class CsvFileParser
	{
		private TextReader _csvReader;

		public CsvFileParser(TextReader csvReader)
		{
			_csvReader = csvReader; 
		}
		public static CsvFileParser FromFile(string filename)
		{
			FileStream fs = new FileStream(filename, FileMode.Open, 
				FileAccess.Read); 
			TextReader tr = new StreamReader(fs); 
			return new CsvFileParser(tr); 
		}
		public void Close()
		{
			if (_csvReader != null)
			{
				_csvReader.Close(); 
				_csvReader = null; 
			}
		}

		/// <summary>
		/// Returns null both at the end of input and for an empty line, so reading stops at the
		/// first blank line.
		/// </summary>
		public string[] ReadNextLine()
		{
			if (_csvReader == null) return null; 
			// return next set of values from file - parsing the csv format requires
			// text input in 1 line at a time 
			string line = _csvReader.ReadLine(); 
			if (line == null || line.Length == 0) return null; 

			// might have quotes around them and comma delimiters  
			int readPos = 0; 
			// keep the values in an array list until we're done. 
			ArrayList vals = new ArrayList(5); 
			do 
			{
				// read all values 
				int newPos; 
				string val; 
				ReadNextValue(readPos, line, out newPos, out val); 

				readPos = newPos; 
				vals.Add(val); 
			}
			while (readPos < line.Length); 

			// if the last value on the line is a delimiter, add another value - 
			// we're already at the end of the string 
			if (readPos == line.Length) 
				vals.Add(""); 

			return (string[])vals.ToArray(typeof(string));
		}

		/// <summary>
		/// Sets newPos one past the comma that ends the value, or one past the end of the line for
		/// the last value.
		/// </summary>
		private void ReadNextValue(int pos, string line, out int newPos, out string value)
		{
			// initially, point at the start of the value
			newPos = pos; 
			if (line[newPos] != '\"') 
			{
				while (newPos < line.Length && line[newPos] != ',')
					newPos++; 
				value = line.Substring(pos, newPos - pos); 
				// skip past the comma before returning
				newPos++; 
			}
			else 
			{
				// create a string builder for holding the full value
				StringBuilder sb = new StringBuilder(100); 

				// a quote mark is either the end of the value followed by a comma delimiter or 
				// the first half of a doubled quote in the value
				
				// go past the initial quotation mark to the next char
				newPos++; 
				bool bLastCharWasAQuote = false; 
				while (newPos < line.Length) 
				{
					char c = line[newPos]; 
					// After a quote, a comma ends the value and any other character is kept; so in
					// "a""b" the second quote is kept, giving a"b.
					if (bLastCharWasAQuote)
					{
						// if we find a comma after a quotation mark, we're done
						if (c == ',') break; 
						// else add the char and continue 
						sb.Append(c); 
						bLastCharWasAQuote = false; 
					}
					else if (c == '\"') bLastCharWasAQuote = true; 
					else sb.Append(c); 
					newPos++; 
				}
				value = sb.ToString(); 
				// go past the comma
				newPos++; 
			}
		}
	}
}
