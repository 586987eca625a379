using System.IO;
using System.Xml;
using CommonInterfaces;
using Stubs;
using Xunit;

namespace CyreZo.Tests
{
	public class DiagnosticsTests
	{
		private static readonly HardwareDevice device = new HardwareDevice { Name = "dev0", Manufacturer = "Acme", Model = "X1" };

		private static XmlNode saveAndRead(NetworkType enType, DevicePlugin devPlugin)
		{
			string file = Path.GetTempFileName();
			DiagnosticsInfo.saveDiagnosticsInfo(file, new DiagnosticsInfo("2.1", enType, devPlugin));
			XmlDocument doc = new XmlDocument();
			doc.Load(file);
			// The file is deleted as soon as it is loaded, before the checks, so a failed assert
			// leaves no temp file behind.
			File.Delete(file);
			Assert.Equal("2.1", doc.SelectSingleNode("/DiagnosticsInfo/Environment/CyreZoVersion").InnerText);
			Assert.Equal("Acme", doc.SelectSingleNode("/DiagnosticsInfo/Device/Manufacturer").InnerText);
			Assert.Equal("Work", doc.SelectSingleNode("/DiagnosticsInfo/Services/Profile").InnerText);
			return doc.SelectSingleNode("/DiagnosticsInfo/Services");
		}

		[Theory]
		[InlineData(NetworkType.Ethernet, "LANServiceInfo")]
		[InlineData(NetworkType.PSTN, "DialupServiceInfo")]
		public void ALANOrDialupReportNamesTheDeviceAndProfile(NetworkType enType, string strServices)
		{
			XmlNode services = saveAndRead(enType, new StandInDevicePlugin(device, "Work"));

			Assert.Equal(strServices, services.Attributes["xsi:type"].Value);
		}

		[Fact]
		public void AWLANReportCarriesTheSelectedNetworkOrNone()
		{
			WLANNetwork network = new WLANNetwork { SSID = "HomeNet", SignalStrength = SignalStrengthType.Bad };
			XmlNode services = saveAndRead(NetworkType.WLAN, new StandInWLANAdapter(device, "Work", network));
			Assert.Equal("HomeNet", services["SSID"].InnerText);
			Assert.Equal("Bad", services["SignalStrength"].InnerText);

			// With no network selected, both elements are still written: an empty SSID and a
			// signal strength of None.
			services = saveAndRead(NetworkType.WLAN, new StandInWLANAdapter(device, "Work", null));
			Assert.Equal("", services["SSID"].InnerText);
			Assert.Equal("None", services["SignalStrength"].InnerText);
		}

		/// <summary>
		/// GSM and CDMA share one service kind; 3G has its own.
		/// </summary>
		[Theory]
		[InlineData(NetworkType.GSM, "Gen25ServiceInfo")]
		[InlineData(NetworkType.CDMA, "Gen25ServiceInfo")]
		[InlineData(NetworkType.Gen3G, "Gen3ServiceInfo")]
		public void AModemReportCarriesTheSMSCentreNumberWhereTheDeviceHasOne(NetworkType enType, string strServices)
		{
			XmlNode services = saveAndRead(enType, new StandInModem(device, "Work", new SMSSettings { ServiceCentreNo = "+447785016005" }));
			Assert.Equal(strServices, services.Attributes["xsi:type"].Value);
			Assert.Equal("+447785016005", services["SMSCNo"].InnerText);

			// A plug-in that isn't an ISMS still gets an SMSCNo element, left empty.
			services = saveAndRead(enType, new StandInDevicePlugin(device, "Work"));
			Assert.Equal("", services["SMSCNo"].InnerText);
		}
	}
}
