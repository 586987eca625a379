/*
 * Reads a UTF-8 XML file into one static document shared by all callers, then pulls integer
 * durations from its attributes. LoadXml must run first. UnLoadXml drops the document, after which
 * each getter returns 0.
 */
using System;
using System.Xml;
using System.IO;
using System.Text;
using CommonInterfaces;

namespace CyreZo
{
	/// <summary>
	/// Summary description for AutoDisconnect.
	/// </summary>
	public class AutoDisconnect
	{
		static XmlDocument xmlDoc=null;
		
		public AutoDisconnect()
		{
		}

		 public static void LoadXml(string path)
		{
			try
			{
				FileStream fs =new FileStream(path,FileMode.Open,FileAccess.Read);
				StreamReader sr=new StreamReader(fs,Encoding.UTF8);
				string str=sr.ReadToEnd();
				sr.Close();
				xmlDoc=new XmlDocument();
				// With no resolver, external resources referenced by the XML are not fetched while
				// parsing.
				xmlDoc.XmlResolver=null;
				xmlDoc.LoadXml(str);
			}
			catch(Exception e)
			{
				throw new ApplicationException("Exception in loading xml.", e);			
			}
			
		}
		public static int GetDuration(NetworkType netType)
		{
			
			int duration=0;
			string durationString="0";
			
			try
			{
				// Finds the AutoDisconnect element whose NetworkType attribute equals the enum's
				// name. A missing node leaves "0". A missing document, a missing attribute or a
				// non-numeric value throws, and the empty catch turns that into 0.
				XmlNode node =xmlDoc.SelectSingleNode("//AutoDisconnect[@NetworkType='"+ netType.ToString()+"']");
				if(node!=null)  durationString = node.Attributes.GetNamedItem("Duration").Value;
				duration = Convert.ToInt32(durationString);

			}
			catch
			{
			}

			return duration;
		}

		public static int GetPopupDuration()
		{
			int popupduration=0;
			string popupdurationString="0";
			
			try
			{
				// Reads PopupDuration from the first AutoDisconnects element, with the same
				// fallback to 0.
				XmlNode node =xmlDoc.SelectSingleNode("//AutoDisconnects");
				if(node!=null)  popupdurationString = node.Attributes.GetNamedItem("PopupDuration").Value;
				popupduration = Convert.ToInt32(popupdurationString);

			}
			catch
			{
			}

			return popupduration;	
		}
	
		public static void UnLoadXml()
		{
			xmlDoc=null;
		}
	}
}
