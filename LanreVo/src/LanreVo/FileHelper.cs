using System.IO;

namespace LanreVo
{
	public class FileHelper
	{
		private FileHelper()
		{
		}
		public static System.IO.Stream OpenReadStream(string filepath)
		{
			// set up so don't get lock on the file 
			// first make sure can read - could throw exception 
			FileStream fs = new FileStream(filepath, FileMode.Open, FileAccess.Read, FileShare.Read);  
			return fs; 
		}
		/// <summary>
		/// Renames a fresh temp file to carry the prefix and extension; the file exists, empty,
		/// when the path is returned.
		/// </summary>
		public static string CreateTemporaryFileWithExtension(string tempFilePrefix, string extension)
		{
			string randomTempFilename = Path.GetTempFileName(); 

			string tempDir = Path.GetDirectoryName(randomTempFilename);			
			string newFileName = tempDir + @"\" + tempFilePrefix 
				+ Path.GetFileNameWithoutExtension(randomTempFilename) + extension;
			// File.Move fails if the target exists, so an earlier file with the same name is
			// deleted first.
			if (System.IO.File.Exists(newFileName)) 
				System.IO.File.Delete(newFileName); 
			System.IO.File.Move(randomTempFilename, newFileName);
			return newFileName; 
		}
	}
}
