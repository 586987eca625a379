// Stand-in for the client's device plug-ins, which drive a real LAN card, WLAN adapter,
// dial-up modem or GSM/CDMA/3G modem: none is here, so this one reports the device, the
// profile and the selected network or SMS settings that its creator gives it.
using CyreZo;

namespace Stubs
{
	public class StandInDevicePlugin : DevicePlugin
	{
		private readonly HardwareDevice device;
		private readonly string profileName;

		public StandInDevicePlugin(HardwareDevice device, string profileName)
		{
			this.device = device;
			this.profileName = profileName;
		}

		public override HardwareDevice SelectedDevice
		{
			get { return device; }
		}

		public override string ProfileName
		{
			get { return profileName; }
		}

		// No device to read again: what the creator gave stays.
		public override void RefreshDeviceData() { }
	}

	/// <summary>
	/// A WLAN adapter, with the network chosen on it, or null for none.
	/// </summary>
	public class StandInWLANAdapter : StandInDevicePlugin, INetworkSelection
	{
		private readonly WLANNetwork selected;

		public StandInWLANAdapter(HardwareDevice device, string profileName, WLANNetwork selected) : base(device, profileName)
		{
			this.selected = selected;
		}

		public object Selected
		{
			get { return selected; }
		}
	}

	/// <summary>
	/// A GSM, CDMA or 3G modem, with its SMS settings.
	/// </summary>
	public class StandInModem : StandInDevicePlugin, ISMS
	{
		private readonly SMSSettings settings;

		public StandInModem(HardwareDevice device, string profileName, SMSSettings settings) : base(device, profileName)
		{
			this.settings = settings;
		}

		public SMSSettings Settings
		{
			get { return settings; }
		}
	}
}
