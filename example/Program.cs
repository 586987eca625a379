// The README's example: lays a data folder out from data/ and runs some of the library's jobs on it.
using System;
using System.IO;
using System.Linq;
using CommonInterfaces;
using CyreZo;
using Stubs;

namespace Example
{
	public static class Program
	{
		public static void Main()
		{
			// Each run gets a new, uniquely named folder under the system temp directory, so the
			// copies below never clash with files left by earlier runs.
			string folder = Directory.CreateTempSubdirectory("cyrezo").FullName;
			foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "data")))
				File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));

			AppDataHandler data = AppDataHandler.Instance;
			data.PathOfData = folder;
			data.CreateAppDataFiles();
			// Order sorts the file names, so the listing does not depend on the order in which the
			// file system returns them.
			Console.WriteLine("Data folder " + folder + ": " + string.Join(", ", Directory.GetFiles(folder).Select(Path.GetFileName).Order()));

			data.ZMPreferences.MelsatiaPreferences.EmailAddress = "ann@example.org";
			data.UpdateZMPreferences();
			Console.WriteLine("Preference saved: e-mail address " + data.ZMPreferences.MelsatiaPreferences.EmailAddress);

			data.WriteKey("Skin", "Blue");
			Console.WriteLine("GUI key Skin: " + data.ReadKey("Skin"));

			Console.WriteLine("Operator of 23415: " + data.MNCMCCMapper.GetNetworkName("23415", false));

			string report = Path.Combine(folder, "Diagnostics.xml");
			HardwareDevice adapter = new HardwareDevice { Name = "wlan0", Manufacturer = "Acme", Model = "W1" };
			WLANNetwork network = new WLANNetwork { SSID = "HomeNet", SignalStrength = SignalStrengthType.Bad };
			// The report is written into the data folder and read back whole below, so this call
			// must finish before File.ReadAllText.
			DiagnosticsInfo.saveDiagnosticsInfo(report, new DiagnosticsInfo("2.1", NetworkType.WLAN, new StandInWLANAdapter(adapter, "Home", network)));
			Console.WriteLine("Diagnostics report of the stand-in WLAN adapter:");
			Console.WriteLine(File.ReadAllText(report));

			data.CloseApplicationData();
			Console.WriteLine("Application data closed.");
		}
	}
}
