/*
 * Writes a Profile to a file as UTF-8 XML with XmlSerializer and reads one back, through one
 * shared instance; both methods close the file in finally, even when serialization throws.
 */
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace CyreZo
{
	/// <summary>
	/// Writes and reads connection profiles as XML files.
	/// </summary>
	public class EncDecHandler
	{
		private static readonly EncDecHandler instance = new EncDecHandler();

		private EncDecHandler() { }

		public static EncDecHandler Instance
		{
			get { return instance; }
		}

		public void SerializeProfile(Profile objProfile, string strPath)
		{
			XmlTextWriter writer = new XmlTextWriter(strPath, Encoding.UTF8);
			try
			{
				new XmlSerializer(typeof(Profile)).Serialize(writer, objProfile);
			}
			finally
			{
				writer.Close();
			}
		}

		public Profile DeSerializeProfile(string strPath)
		{
			XmlTextReader reader = new XmlTextReader(strPath);
			// With no resolver, external entities and DTDs named in the file are not fetched while
			// reading.
			reader.XmlResolver = null;
			try
			{
				return (Profile)new XmlSerializer(typeof(Profile)).Deserialize(reader);
			}
			finally
			{
				reader.Close();
			}
		}
	}
}
