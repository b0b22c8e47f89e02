using System.IO; 

namespace LanreVo
{
	public class StreamHelper
	{
		private StreamHelper()
		{
		}

		/// <summary>
		/// Copies from the current position of source to its end; neither stream is rewound or
		/// closed.
		/// </summary>
		public static void CopyStream(Stream source, Stream target)
		{			
			// copy from the source to the target stream until we've got it all 
			byte [] buf = new byte[4096]; 
			int readCount; 
			while ( (readCount = source.Read(buf, 0, buf.Length)) > 0 )
				target.Write(buf, 0, readCount);
		}
		public static void CopyStreamToFile(Stream source, string filename)
		{
			// FileMode.Create truncates any existing file before copying.
			using (FileStream fs = new FileStream(filename, FileMode.Create, FileAccess.Write))
			{
				CopyStream(source, fs); 
				fs.Flush(); 
				fs.Close(); 
			}
		}
	}
}
