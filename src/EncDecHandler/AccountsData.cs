using System;

namespace EncDecHandler
{
	/// <summary>
	/// The dial-up accounts' credentials, held in the critical data.
	/// </summary>
	[Serializable]
	public class DialAccountsData
	{
		private static readonly DialAccountsData instance = new DialAccountsData();

		private DialAccountsData() { }

		public static DialAccountsData Instance
		{
			get { return instance; }
		}
	}

	/// <summary>
	/// The external VPN accounts' credentials, held in the critical data.
	/// </summary>
	[Serializable]
	public class VPNAccountsData
	{
		private static readonly VPNAccountsData instance = new VPNAccountsData();

		private VPNAccountsData() { }

		public static VPNAccountsData Instance
		{
			get { return instance; }
		}
	}
}
