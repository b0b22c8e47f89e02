using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace LanreVo
{
	public class XmlSerializationHelper
	{
		/// <summary>
		/// Returns an object of objectType read from the file; the file stays open for other
		/// readers meanwhile.
		/// </summary>
		public static object DeserializeFromFile(Type objectType, string filePath)
		{
			XmlSerializer serializer = new XmlSerializer(objectType);

			object deserializedObject = null; 
			using (Stream stream = new FileStream(filePath, FileMode.Open, 
				FileAccess.Read, FileShare.Read))
			{
				// create a TextReader over the stream and read the xml through it
				TextReader tr = new StreamReader(stream); 
				XmlTextReader reader =  new XmlTextReader(tr); 
				// With no resolver, external entities and DTD references in the file are not
				// fetched.
				reader.XmlResolver = null; 
				deserializedObject = serializer.Deserialize(reader);
				tr.Close();  
				stream.Close(); 
			}

			return deserializedObject; 
		}
		/// <summary>
		/// Writes the object as UTF-8 XML, replacing any existing file; indented with two spaces
		/// when bTidyXml is set.
		/// </summary>
		public static void SerializeToFile(object objectToSerialize, string filePath, bool bTidyXml)
		{
			if (objectToSerialize == null) 
				throw new ArgumentNullException("objectToSerialize");

			// don't use serializer.Serialize(Stream, object);
			// instead, use TextWriter / XmlTextWriter 

			// ensure directory exists - else exception 
			string directory = Path.GetDirectoryName(filePath); 
			// GetDirectoryName gives an empty string for a bare file name: the current folder.
			if (directory.Length > 0 && ! Directory.Exists(directory)) Directory.CreateDirectory(directory); 
			using (Stream stream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
			{
				TextWriter tw = new StreamWriter(stream, Encoding.UTF8); 
				XmlTextWriter writer = new XmlTextWriter(tw); 				
				if (bTidyXml)
				{
					writer.Indentation = 2; 
					writer.IndentChar = ' '; 
					writer.Formatting = Formatting.Indented; 
				}
				// The runtime type is used, so derived objects serialize with all their own
				// members.
				XmlSerializer serializer = new XmlSerializer(objectToSerialize.GetType()); 
				serializer.Serialize(writer, objectToSerialize); 
				writer.Flush(); 
				tw.Flush(); 
				stream.Flush(); 
				stream.Close(); 
			}
		}

	}
}
