/*
 * Presents several TextReaders as one, reading each to its end before the next; current only moves
 * forward, so exhausted readers are not read again.
 */
using System.IO; 
using System.Text; 

namespace Welmetia.IO
{
	public class ComboTextReader: TextReader
	{
		private TextReader[] readers;
		private int current;

		public ComboTextReader(TextReader r1, TextReader r2): this(new TextReader[] { r1, r2 })
		{
		}
		public ComboTextReader(TextReader[] readers)
		{
			this.readers = readers; 
			current = 0; 
		}

		public override int Peek()
		{
			return -1; 
		}

		public override int Read()
		{
			while (current < readers.Length)
			{
				int nextC = readers[current].Read(); 
				if (nextC != -1) return nextC; 

				// move to the next reader since we didn't find another char here 
				current++; 
			}
			return -1; 
		}

		public override int Read(char[] buffer, int index, int count)
		{
			int totalCharsRead = 0; 
			// Keeps reading until count is filled, so one call may span readers: with "ab" then
			// "cde" and count 4, it takes 2 chars, gets 0 and advances, then takes "cd".
			while (count > 0 && current < readers.Length)
			{
				int charsRead = readers[current].Read(buffer, index, count); 
				totalCharsRead += charsRead; 
				index += charsRead; 
				count -= charsRead; 

				if (charsRead == 0)
				{
					// move to the next reader since this one is exhausted
					current++; 
				}
			}
			return totalCharsRead; 
		}

		public override string ReadLine()
		{
			string str = null; 
			// A line never joins text from two readers; a final partial line of one reader is
			// returned on its own.
			while (str == null && current < readers.Length)
			{
				str = readers[current].ReadLine(); 
				if (str == null) current++; 
			}
			return str; 
		}

		public override string ReadToEnd()
		{
			StringBuilder sb = new StringBuilder(); 

			while (current < readers.Length)
			{
				string str = readers[current].ReadToEnd(); 
				sb.Append(str); 
				current++; 
			}
			return sb.ToString(); 
		}
	}
}
