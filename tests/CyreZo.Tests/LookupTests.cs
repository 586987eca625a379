/*
 * Checks the lookups fed by files in the data folder: the operator-name mapper held by
 * AppDataHandler, and the static AutoDisconnect durations read from AutoDisconnect.xml.
 */
using System;
using System.IO;
using Xunit;

namespace CyreZo.Tests
{
	public class LookupTests : DataFolderTest
	{
		[Fact]
		public void OperatorNamesComeFromTheirCodesAndOtherCodesComeBackAsGiven()
		{
			SearchNetwork mapper = Data.MNCMCCMapper;

			Assert.Equal("Vodafone UK", mapper.GetNetworkName("23415", false));
			// Spaces and quotes around a code are stripped before the lookup. Unknown codes and
			// N/A come back unchanged, but with the second argument true the text comes back
			// spaced and padded.
			Assert.Equal("Telekom.de", mapper.GetNetworkName(" \"26201\" ", false));
			Assert.Equal("E E     ", mapper.GetNetworkName("23430", true));
			Assert.Equal("99999", mapper.GetNetworkName("99999", false));
			Assert.Equal("N/A", mapper.GetNetworkName("N/A", false));
			Assert.Equal("N / A     ", mapper.GetNetworkName("N/A", true));
		}

		[Fact]
		public void AutoDisconnectDurationsComeByNetworkType()
		{
			AutoDisconnect.LoadXml(Path.Combine(Folder, "AutoDisconnect.xml"));

			Assert.Equal(30, AutoDisconnect.GetDuration(NetworkType.GSM));
			Assert.Equal(60, AutoDisconnect.GetDuration(NetworkType.Gen3G));
			Assert.Equal(0, AutoDisconnect.GetDuration(NetworkType.WLAN));
			Assert.Equal(30, AutoDisconnect.GetPopupDuration());
			// After UnLoadXml a duration reads 0, and loading a missing file throws
			// ApplicationException.
			AutoDisconnect.UnLoadXml();
			Assert.Equal(0, AutoDisconnect.GetDuration(NetworkType.GSM));
			Assert.Throws<ApplicationException>(() => AutoDisconnect.LoadXml(Path.Combine(Folder, "Missing.xml")));
		}
	}
}
