using System;

namespace CyreZo
{
	public enum Locations { Outdoor, Indoor, Abroad }
	public enum ProfileAction { Edited, Deleted }

	/// <summary>
	/// A connection profile, saved by ProfilesManager as XML.
	/// </summary>
	[Serializable]
	public class Profile
	{
		public string Name = "";
		public GeneralInformation GeneralInformation = new GeneralInformation();
	}

	[Serializable]
	public class GeneralInformation
	{
		public string SSID = "";
	}
}
