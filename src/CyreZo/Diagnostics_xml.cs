/*
 * Gathers a snapshot of the runtime environment and the active network device into a
 * DiagnosticsInfo and writes it out as XML. The three-argument constructor does the gathering. It
 * fills Environment from the caller's version string, the registry and System.Environment. It then
 * picks a service-info subclass from the network type and copies profile and device data from the
 * plugin. saveDiagnosticsInfo is called on the finished object to serialize its public fields to a
 * UTF-8 file.
 */
namespace CyreZo
{
	#region class DiagnosticsInfo
	/// <summary>
	/// Summary description for DiagnosticsInfo.
	/// </summary>
	[System.Serializable]
	public class DiagnosticsInfo
	{
		#region Member data

		public HardwareDevice Device;
		public EnvironInfo Environment;
		public BaseServiceInfo Services;
		
		#endregion

		#region Private functions

		/// <summary>
		/// Reads the Version value under HKLM\SOFTWARE\Microsoft\Internet Explorer and keeps one
		/// character after the first dot, so "8.0.6001" becomes "Internet Explorer 8.0". Any
		/// exception, such as a missing key, makes the result an empty string.
		/// </summary>
		private string getBrowser()
		{	
			Microsoft.Win32.RegistryKey Rkey, Rm, Rs;
			string bVersion = "";
			try
			{
				Rkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE");

				Rm = Rkey.OpenSubKey("Microsoft");
				Rs = Rm.OpenSubKey("Internet Explorer");
				
				bVersion = "Internet Explorer " + (string)Rs.GetValue("Version");
				bVersion = bVersion.Substring(0, bVersion.IndexOf(".") + 2);

				Rs.Close();
				Rm.Close();
				Rkey.Close();
			}
			catch
			{
				bVersion = "";
			}
			return bVersion;
		}

		#endregion

		#region Constructor

		/// <summary>
		/// XmlSerializer needs a public parameterless constructor. This one only creates
		/// Environment and leaves Device and Services null.
		/// </summary>
		public DiagnosticsInfo()
		{
			Environment = new EnvironInfo();
		}

		public DiagnosticsInfo(string zmVersion, NetworkType enType, DevicePlugin devPlugin)
		{
			Environment = new EnvironInfo();

			Environment.CyreZoVersion = zmVersion;
			Environment.Browser = getBrowser();
			Environment.Framework = System.Environment.Version.ToString();

			// Major version 5 is split by minor version: 5.0 is reported as Windows 2000 and any
			// other 5.x as Windows XP. Other major versions fall back to the full OSVersion
			// string.
			if (System.Environment.OSVersion.Version.Major == 5)
				if (System.Environment.OSVersion.Version.Minor == 0)
					Environment.OperatingSystem = "Windows 2000";
				else
					Environment.OperatingSystem = "Windows XP";
			else
				Environment.OperatingSystem = System.Environment.OSVersion.ToString();

			// A network type not listed here leaves Device and Services null. Each listed case
			// stores the plugin's selected device and a service-info object carrying the plugin's
			// profile name.
			switch (enType)
			{                
				case NetworkType.Ethernet:
					Device = devPlugin.SelectedDevice;

					Services = new LANServiceInfo();
					((LANServiceInfo)Services).Profile = devPlugin.ProfileName;
					break;

				case NetworkType.WLAN:
					Device = devPlugin.SelectedDevice;

					Services = new WLANServiceInfo();
					((WLANServiceInfo)Services).Profile = devPlugin.ProfileName;
					// Without a selected network the SSID is empty and the signal strength is
					// None.
					if (((INetworkSelection)devPlugin).Selected != null)
					{
						((WLANServiceInfo)Services).SSID = ((WLANNetwork)((INetworkSelection)devPlugin).Selected).SSID;
						((WLANServiceInfo)Services).SignalStrength = ((WLANNetwork)((INetworkSelection)devPlugin).Selected).SignalStrength;
					}
					else
					{
						((WLANServiceInfo)Services).SSID = "";
						((WLANServiceInfo)Services).SignalStrength = CommonInterfaces.SignalStrengthType.None;
					}
					((WLANServiceInfo)Services).Profile = devPlugin.ProfileName;
					break;

				case NetworkType.PSTN:
                    Device = devPlugin.SelectedDevice;

                    Services = new DialupServiceInfo();
                    ((DialupServiceInfo)Services).Profile = devPlugin.ProfileName;
                    break;

                case NetworkType.GSM:
                    //force data refresh
                    devPlugin.RefreshDeviceData();
                    Device = devPlugin.SelectedDevice;

                    Services = new Gen25ServiceInfo();
                    ((Gen25ServiceInfo)Services).Profile = devPlugin.ProfileName;
                    // The SMS service-centre number is read through ISMS. Any exception, including
                    // a failed cast when the plugin does not implement ISMS, leaves SMSCNo empty.
                    try
                    {
                        ((Gen25ServiceInfo)Services).SMSCNo = ((ISMS)devPlugin).Settings.ServiceCentreNo;
                    }
                    catch
                    {
                        ((Gen25ServiceInfo)Services).SMSCNo = "";
                    }
                    break;

                case NetworkType.CDMA:
                    //force data refresh
                    devPlugin.RefreshDeviceData();
                    Device = devPlugin.SelectedDevice;

                    Services = new Gen25ServiceInfo();
                    ((Gen25ServiceInfo)Services).Profile = devPlugin.ProfileName;
                    // Same fallback as the GSM case: a failed read leaves SMSCNo empty.
                    try
                    {
                        ((Gen25ServiceInfo)Services).SMSCNo = ((ISMS)devPlugin).Settings.ServiceCentreNo;

                    }
                    catch
                    {
                        ((Gen25ServiceInfo)Services).SMSCNo = "";
                    }
                    break;

                // Only this case uses Gen3ServiceInfo; GSM and CDMA share Gen25ServiceInfo.
                case NetworkType.Gen3G:
                    //force data refresh now
                    devPlugin.RefreshDeviceData();
                    Device = devPlugin.SelectedDevice;

                    Services = new Gen3ServiceInfo();
                    ((Gen3ServiceInfo)Services).Profile = devPlugin.ProfileName;
                    try
                    {
                        ((Gen3ServiceInfo)Services).SMSCNo = ((ISMS)devPlugin).Settings.ServiceCentreNo;
                    }
                    catch
                    {
                        ((Gen3ServiceInfo)Services).SMSCNo = "";
                    }

                    break;
			}
		}

		#endregion

		#region public static functions

		/// <summary>
		/// The serializer is built from the runtime type of objDiagInfo and writes to strPath as
		/// UTF-8, replacing any existing file. Exceptions from opening or serializing propagate to
		/// the caller.
		/// </summary>
		public static void saveDiagnosticsInfo(string strPath, DiagnosticsInfo objDiagInfo)
		{
			System.Xml.XmlTextWriter writer = new System.Xml.XmlTextWriter(strPath, System.Text.Encoding.UTF8);
			System.Xml.Serialization.XmlSerializer x = new System.Xml.Serialization.XmlSerializer(objDiagInfo.GetType());
			x.Serialize(writer, objDiagInfo);
			writer.Close();
		}

		#endregion
	}
	#endregion
}
