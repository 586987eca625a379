using System;
using CommonInterfaces;

namespace CyreZo
{
	public enum NetworkType { Ethernet, WLAN, PSTN, GSM, CDMA, Gen3G }

	/// <summary>
	/// A network device plug-in, handed in by the client.
	/// </summary>
	public abstract class DevicePlugin
	{
		public abstract HardwareDevice SelectedDevice { get; }
		public abstract string ProfileName { get; }
		public abstract void RefreshDeviceData();
	}

	/// <summary>
	/// A plug-in that lets the user choose among the networks it sees.
	/// </summary>
	public interface INetworkSelection
	{
		object Selected { get; }
	}

	/// <summary>
	/// A plug-in whose device sends SMS.
	/// </summary>
	public interface ISMS
	{
		SMSSettings Settings { get; }
	}

	[Serializable]
	public class HardwareDevice
	{
		public string Name;
		public string Manufacturer;
		public string Model;
	}

	[Serializable]
	public class EnvironInfo
	{
		public string CyreZoVersion;
		public string Browser;
		public string Framework;
		public string OperatingSystem;
	}

	public class WLANNetwork
	{
		public string SSID;
		public SignalStrengthType SignalStrength;
	}

	public class SMSSettings
	{
		public string ServiceCentreNo;
	}
}
