/*
 * Tests ProfilesManager, taken from the shared AppDataHandler with its root set to the temporary
 * folder. saveNewProfile creates Folder/kind/bearer, saves a new profile there and returns the
 * path name.xml. The tests use that path as the profile's identity in location slots and standard
 * profiles. Location and standard profiles are saved and then loaded again, so the checks read
 * what reached the files.
 */
using System;
using System.IO;
using Xunit;

namespace CyreZo.Tests
{
	public class ProfilesTests : DataFolderTest
	{
		private readonly ProfilesManager profiles;

		public ProfilesTests()
		{
			profiles = Data.ProfilesMgr;
			profiles.ProfilesRootPath = Folder;
		}

		private string saveNewProfile(string kind, string bearer, string name, string ssid)
		{
			string folder = Directory.CreateDirectory(Path.Combine(Folder, kind, bearer)).FullName;
			// The argument true saves into a folder, and the file takes the profile's name; false,
			// used later, overwrites the file at the given path.
			profiles.SaveProfile(folder, new Profile { Name = name, GeneralInformation = { SSID = ssid } }, true);
			return Path.Combine(folder, name + ".xml");
		}

		[Fact]
		public void ConnectionProfilesAreSavedLoadedAndListedByBearer()
		{
			string home = saveNewProfile(ProfilesManager.STR_USERDEF_FOLDER, "WLAN", "Home", "HomeNet");
			saveNewProfile(ProfilesManager.STR_USERDEF_FOLDER, "WLAN", "Office", "OfficeNet");
			string hotspot = saveNewProfile(ProfilesManager.STR_PREDEF_FOLDER, "WLAN", "Hotspot", "Hotspot");
			Profile profile = profiles.LoadProfile(home, typeof(Profile));
			profile.GeneralInformation.SSID = "HomeNet5";
			profiles.SaveProfile(home, profile, false);

			Assert.Equal("Home", profiles.LoadProfile(home, typeof(Profile)).Name);
			Assert.Equal("HomeNet5", profiles.LoadProfile(home, typeof(Profile)).GeneralInformation.SSID);
			// Listing by bearer separates user-defined profiles (true) from predefined ones
			// (false); a bearer with no profiles gives null, not an empty array.
			Assert.Equal(2, profiles.getBearerProfiles("WLAN", true).Length);
			Assert.Equal(new[] { hotspot }, profiles.getBearerProfiles("WLAN", false));
			Assert.Null(profiles.getBearerProfiles("GSM", true));
			Assert.Throws<ApplicationException>(() => profiles.LoadProfile(Path.Combine(Folder, "Missing.xml"), typeof(Profile)));
		}

		[Fact]
		public void LocationProfilesKeepOneDefaultABearerAndEmptyADeletedSlot()
		{
			string home = saveNewProfile(ProfilesManager.STR_USERDEF_FOLDER, "WLAN", "Home", "HomeNet");
			string office = saveNewProfile(ProfilesManager.STR_USERDEF_FOLDER, "WLAN", "Office", "OfficeNet");
			string operatorProfile = saveNewProfile(ProfilesManager.STR_PREDEF_FOLDER, "GSM", "Operator", "");
			profiles.loadLocationProfiles();
			// Slots are addressed by location and a string slot id. The last argument marks the
			// default, and marking office as the Indoor default takes the default from home.
			profiles.setLocationProfile(Locations.Outdoor, "1", "WLAN", home, false);
			profiles.setLocationProfile(Locations.Outdoor, "2", "GSM", operatorProfile, false);
			profiles.setLocationProfile(Locations.Indoor, "1", "WLAN", home, true);
			profiles.setLocationProfile(Locations.Indoor, "2", "WLAN", office, true);
			profiles.saveLocationProfiles();
			profiles.loadLocationProfiles();

			Assert.Equal(home, profiles.getDefaultLocationProfilePath(Locations.Outdoor, "WLAN"));
			Assert.True(profiles.IsProfileSelected("GSM", "Outdoor"));
			Assert.False(profiles.isDefaultLocationProfilePath(Locations.Indoor, home));
			Assert.Equal(office, profiles.getDefaultLocationProfilePath(Locations.Indoor));
			Assert.Contains("GSM|" + operatorProfile, profiles.getLocationProfiles(Locations.Outdoor, true, "|"));
			Assert.False(profiles.IsProfileAvailable("CDMA"));
			// The SSID match ignores case; true searches the location profiles, while false, in
			// the test below, searches the standard ones.
			Assert.True(profiles.IsSSIDPreDefined("OFFICENET", true, typeof(Profile)));
			Assert.False(profiles.IsSSIDPreDefined("CAFE", true, typeof(Profile)));

			profiles.setDefaultLocationProfile(Locations.Indoor, "1", true);
			Assert.Equal(home, profiles.getDefaultLocationProfilePath(Locations.Indoor, "WLAN"));
			// Editing rewrites each slot that named office to the new path, and deleting the
			// operator profile leaves no GSM profile selected.
			Assert.True(profiles.updateLocProfiles(office, home + ".old", ProfileAction.Edited));
			Assert.Equal(home + ".old", profiles.getLocationProfile(Locations.Indoor, "2"));
			Assert.True(profiles.updateLocProfiles(operatorProfile, "", ProfileAction.Deleted));
			Assert.False(profiles.IsProfileAvailable("GSM"));
			// Deleting home empties Outdoor slot 1, which then gives an empty path and bearer and
			// clears the default flag, while Indoor slot 1 is expected to keep home.
			profiles.deleteFromLocationProfiles(home);
			bool blnIsDefault = true;
			Assert.Equal("", profiles.getLocationProfilePath(Locations.Outdoor, "1", ref blnIsDefault));
			Assert.False(blnIsDefault);
			Assert.Equal("", profiles.getLocationProfileBearer(Locations.Outdoor, "1"));
			Assert.Equal(home, profiles.getLocationProfile(Locations.Indoor, "1"));
		}

		[Fact]
		public void StandardProfilesAreSetReadUnsetAndDeleted()
		{
			string home = saveNewProfile(ProfilesManager.STR_USERDEF_FOLDER, "WLAN", "Home", "HomeNet");
			string hotspot = saveNewProfile(ProfilesManager.STR_PREDEF_FOLDER, "WLAN", "Hotspot", "Hotspot");
			string operatorProfile = saveNewProfile(ProfilesManager.STR_PREDEF_FOLDER, "GSM", "Operator", "");
			profiles.loadStandardProfiles();
			// The third argument records the profile as user-defined; without it the type reads
			// back as predefined.
			profiles.setStdProfile("WLAN", home, ProfilesManager.STR_USERDEF_FOLDER);
			profiles.setStdProfile("GSM", operatorProfile);
			profiles.loadStandardProfiles();

			Assert.Equal(operatorProfile, profiles.getStdProfile("GSM", out string strType));
			Assert.Equal(ProfilesManager.STR_PREDEF_FOLDER, strType);
			Assert.True(profiles.IsSSIDPreDefined("HOMENET", false, typeof(Profile)));
			profiles.setStdProfile("WLAN", hotspot);
			Assert.Equal(hotspot, profiles.getStdProfile("WLAN", out strType));
			Assert.Equal(ProfilesManager.STR_PREDEF_FOLDER, strType);
			profiles.unsetStdProfile("GSM", operatorProfile);
			profiles.unsetStdProfile("WLAN", hotspot);
			Assert.False(profiles.IsSSIDPreDefined("HOTSPOT", false, typeof(Profile)));
			// After unsetting and deleting, a reload must show an empty GSM entry and no WLAN
			// Profile node.
			profiles.deleteFromStdProfile("WLAN");
			profiles.loadStandardProfiles();
			Assert.Equal("", profiles.getStdProfile("GSM"));
			Assert.Null(profiles.getStandardProfilesDoc().SelectSingleNode("//Profile[@Bearer='WLAN']"));
			File.Delete(Path.Combine(Folder, "StdProfiles.xml"));
			// Without StdProfiles.xml, loading throws ApplicationException.
			Assert.Throws<ApplicationException>(() => profiles.loadStandardProfiles());
		}
	}
}
