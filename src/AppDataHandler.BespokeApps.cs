using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using CommonInterfaces;

namespace CyreZo
{
	/// <summary>
	/// This class represents each entry in the bespoke applications.
	/// </summary>
	[Serializable]
	[XmlRootAttribute(ElementName="BespokeAppConfig")]
	public class BespokeAppConfig
	{
		public string strAppName;		
		public string strLocation;
		public bool blnShortCut;
		public bool blnIsMandatory;

		public BespokeAppConfig()
		{
			this.strAppName = "";
			this.strLocation = "";
			this.blnShortCut = false;
			this.blnIsMandatory = false;
		}

		public BespokeAppConfig(bool blnMandatory)
		{
			this.strAppName = "";
			this.strLocation = "";
			this.blnShortCut = false;
			this.blnIsMandatory = blnMandatory;
		}

		public BespokeAppConfig(string strAppNameArg, string strLocationArg, bool blnShortCutArg, bool blnIsMandatoryArg)
		{
			this.strAppName = strAppNameArg;			
			this.strLocation = strLocationArg;
			this.blnShortCut = blnShortCutArg;
			this.blnIsMandatory = blnIsMandatoryArg;
		}		
	}

	/// <summary>
	/// This class allows access to individual bespoke applications.
	/// </summary>
	[Serializable]
	public class BespokeApps : System.Collections.CollectionBase
	{
		public BespokeApps() {}

		public BespokeAppConfig this[int intIndex]
		{
			get { return (BespokeAppConfig)this.List[intIndex]; }
			set { this.List[intIndex] = value; }
		}
		
		public int Add(BespokeAppConfig objApp)
		{	    
			return this.List.Add(objApp);
		}
		
		public void Remove(int index)
		{
			this.List.RemoveAt(index);
		}

		/// <summary>
		/// Function to save data to the BespokeApps datafile.
		/// </summary>
		/// <param name="strPath">Path to the BespokeApps datafile.</param>
		/// <param name="objApps">Actual info to be written to the datafile.</param>
		internal static void SaveData(string strPath, BespokeApps objApps)
		{
			try
			{
				XmlTextWriter writer = new XmlTextWriter(Path.Combine(strPath, "BespokeApps.xml"), System.Text.Encoding.UTF8);					
				XmlSerializer serializer = new XmlSerializer(objApps.GetType());
				serializer.Serialize(writer, objApps);
				writer.Close();
			}
			catch (Exception e)
			{
				throw new ApplicationException("Unable to save bespoke data.", e);											
			}
		}
		
		/// <summary>
		/// Function to load data from the BespokeApps datafile.
		/// </summary>
		/// <param name="strPath">Path to the BespokeApps datafile.</param>
		/// <returns>The place holder for the info read from the datafile.</returns>
		internal static BespokeApps LoadData(string strPath)
		{
			BespokeApps objBespokeApps = null;
			try
			{
				XmlTextReader reader = new XmlTextReader(Path.Combine(strPath, "BespokeApps.xml"));
				reader.XmlResolver = null;
				XmlSerializer serializer = new XmlSerializer(typeof(BespokeApps));
				objBespokeApps = (BespokeApps)serializer.Deserialize(reader);
				reader.Close();
			}
			catch (Exception e)
			{
				throw new ApplicationException("Unable to load bespoke data.", e);
			}
			return objBespokeApps;
		}

	}
}
