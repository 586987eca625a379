/*
 * Describes connection-service details for each connection kind, all deriving from one abstract
 * base meant for XML serialization. The XmlInclude attributes let XmlSerializer write and read any
 * of the five subclasses wherever BaseServiceInfo is the declared type, marking each element with
 * its concrete type. Every class has a public parameterless constructor, which the serializer
 * requires, and most also have one that fills every field.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using EncDecHandler;
using System.Xml.Serialization;
using CommonInterfaces;
using ClientInterfaces;

namespace CyreZo
{
	[Serializable]
	[XmlInclude(typeof(LANServiceInfo))]
	[XmlInclude(typeof(DialupServiceInfo))]
	[XmlInclude(typeof(WLANServiceInfo))]
	[XmlInclude(typeof(Gen25ServiceInfo))]
	[XmlInclude(typeof(Gen3ServiceInfo))]
	[XmlRootAttribute(ElementName="ServiceInformation")]
	public abstract class BaseServiceInfo
	{		
		protected BaseServiceInfo() { }	
	}

	[Serializable]
	public class Gen25ServiceInfo : BaseServiceInfo
	{			 		
		public string Profile;
		public string SMSCNo;

		public Gen25ServiceInfo()
		{
			this.Profile = "";
			this.SMSCNo = "";
		}
		
		public Gen25ServiceInfo(string strProfile, string strSMSCNo)
		{
			this.Profile = strProfile;
			this.SMSCNo = strSMSCNo;
		}		
	}

	/// <summary>
	/// Adds no fields of its own and reuses Profile and SMSCNo. It has only the parameterless
	/// constructor, so values are set on the fields after creation.
	/// </summary>
	[Serializable]
	public class Gen3ServiceInfo : Gen25ServiceInfo { }

	[Serializable]
	public class DialupServiceInfo : BaseServiceInfo
	{		
		public string Profile;

		public DialupServiceInfo() { this.Profile = ""; }		
		public DialupServiceInfo(string strProfile) { this.Profile = strProfile; }		
	}

	[Serializable]
	public class WLANServiceInfo : BaseServiceInfo
	{		
		public SignalStrengthType SignalStrength;
		public string SSID;
		public string Profile;

		public WLANServiceInfo()
		{
			this.SignalStrength = SignalStrengthType.Bad;
			this.SSID = "";
			this.Profile = "";
		}

		public WLANServiceInfo(SignalStrengthType enSignalStrength, string strSSID, string strProfile)
		{
			this.SignalStrength = enSignalStrength;
			this.SSID = strSSID;
			this.Profile = strProfile;
		}
	}

	[Serializable]
	public class LANServiceInfo : BaseServiceInfo
	{		
		public string Profile;

		public LANServiceInfo() { this.Profile = ""; }
		public LANServiceInfo(string strProfile) { this.Profile = strProfile; }
	}
}
