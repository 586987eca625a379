/*
 * Tests AppDataHandler against a fresh data folder laid out by DataFolderTest. Each test changes
 * data through the shared Data instance and saves it with the matching Update call. It then reads
 * the data back through NextStart, a second AppDataHandler from its own load context that has
 * loaded nothing, so a passing check means the value reached disk and not only memory. Results are
 * dynamic and exceptions are matched by type name because NextStart's types belong to the other
 * context. Several tests spoil or delete a file to check how loading fails.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using CommonInterfaces;
using Xunit;

namespace CyreZo.Tests
{
	public class AppDataTests : DataFolderTest
	{
		[Fact]
		public void CreateAppDataFilesWritesEveryFileWithTheDefaultStandardApps()
		{
			Data.CreateAppDataFiles();

			// CreateAppDataFiles must write all eight files into Folder; the file name is the
			// assertion message, so a failure names the missing file.
			foreach (string file in new[] { "CData.zbn", "Prefs.zbn", "UserCred.zbn", "TKitPrefs.zbn", "BespokeApps.xml", "Contacts.zbn", "ProfOrder.zbn", "StdApps.xml" })
				Assert.True(File.Exists(Path.Combine(Folder, file)), file);
			dynamic next = NextStart();
			// The defaults hold 13 standard applications;
			// StandardApplicationsAreFoundByKeyAndRefuseADuplicateKey depends on this when it
			// expects the next Add to return 13.
			Assert.Equal(13, next.StandardApplications.Count);
			Assert.Equal("Email", next.StandardApplications.GetItem("KeyStdEmail").strAppName);
			Assert.Equal("en", next.CriticalDetails.GUILanguage);
			Assert.Equal(0, next.BespokeApplications.Count);
		}

		[Fact]
		public void CriticalDataIsSavedAndReadBackButNotSavedBeforeItIsLoaded()
		{
			Data.CreateAppDataFiles();
			Data.CriticalDetails.SkinName = "Blue";
			Data.CriticalDetails.UserSecurityDetails.UserLoginID = "ann";
			Data.UpdateCriticalData();

			dynamic next = NextStart();
			// The fresh instance has not loaded CriticalDetails yet, so UpdateCriticalData must
			// refuse with a ZMException. This check must come before the reads below, which load
			// the data.
			Assert.Equal("ZMException", Record.Exception(() => { next.UpdateCriticalData(); }).GetType().Name);
			Assert.Equal("Blue", next.CriticalDetails.SkinName);
			Assert.Equal("ann", next.CriticalDetails.UserSecurityDetails.UserLoginID);
		}

		[Fact]
		public void PreferencesKeepTheirCredentialsInUserCred()
		{
			Data.CreateAppDataFiles();
			Data.ZMPreferences.MelsatiaPreferences.AlwaysOnTop = true;
			Data.ZMPreferences.MelsatiaPreferences.EmailAddress = "ann@example.org";
			Data.ZMPreferences.MelsatiaPreferences.SiteAddress = "intranet.example.org";
			Data.UpdateZMPreferences();

			dynamic next = NextStart();
			Assert.True(next.ZMPreferences.MelsatiaPreferences.AlwaysOnTop);
			Assert.Equal("ann@example.org", next.ZMPreferences.MelsatiaPreferences.EmailAddress);
			// Without UserCred.zbn the preferences can't load, so each fresh start must throw
			// ApplicationException.
			File.Delete(Path.Combine(Folder, "UserCred.zbn"));
			Assert.Equal("ApplicationException", Record.Exception(() => NextStart().ZMPreferences).GetType().Name);
			// Hashtable is not among DataFileBinder's allowed types, so BindToType's
			// SerializationException must surface two levels down, wrapped twice on its way out.
			using (FileStream file = File.Create(Path.Combine(Folder, "Prefs.zbn")))
				new BinaryFormatter().Serialize(file, new Hashtable());
			Assert.IsType<SerializationException>(Record.Exception(() => NextStart().ZMPreferences).InnerException.InnerException);
		}

		[Fact]
		public void ToolkitPreferencesAreSavedAndReadBack()
		{
			Data.CreateAppDataFiles();
			Data.ZMToolkitPreferences.EnableLog = false;
			Data.ZMToolkitPreferences.StatFrequency = PrefFrequency.Monthly;
			Data.UpdateZMToolkitPreferences();

			dynamic next = NextStart();
			Assert.False(next.ZMToolkitPreferences.EnableLog);
			// Compared as text because the enum value is the other load context's PrefFrequency,
			// not this one's.
			Assert.Equal("Monthly", next.ZMToolkitPreferences.StatFrequency.ToString());
		}

		[Fact]
		public void BespokeApplicationsAreAddedRemovedAndSaved()
		{
			Data.CreateAppDataFiles();
			Data.BespokeApplications.Add(new BespokeAppConfig("Mail", "/usr/bin/mail", true, false));
			Data.BespokeApplications.Add(new BespokeAppConfig("Maps", "/usr/bin/maps", false, true));
			// Removing index 0 drops Mail, the first added, which leaves Maps at index 0.
			Data.BespokeApplications.Remove(0);
			Data.UpdateBespokeApplications();

			dynamic next = NextStart();
			Assert.Equal(1, next.BespokeApplications.Count);
			Assert.Equal("Maps", next.BespokeApplications[0].strAppName);
			Assert.True(next.BespokeApplications[0].blnIsMandatory);
		}

		[Fact]
		public void StandardApplicationsAreFoundByKeyAndRefuseADuplicateKey()
		{
			Data.CreateAppDataFiles();
			Assert.Equal("Web", Data.StandardApplications.GetItem("KeyStdWeb").strAppName);
			Assert.Null(Data.StandardApplications.GetItem("KeyMaps"));
			// Add returns -1 for a key already held, and otherwise the new item's index: 13 after
			// the 13 defaults.
			Assert.Equal(-1, Data.StandardApplications.Add(new StdAppConfig("KeyStdWeb", "Browser", "", StdAppGroup.Applications)));
			Assert.Equal(13, Data.StandardApplications.Add(new StdAppConfig("KeyMaps", "Maps", "/usr/bin/maps", StdAppGroup.Applications)));
			Data.UpdateStandardApplications();

			dynamic next = NextStart();
			Assert.Equal(14, next.StandardApplications.Count);
			Assert.Equal("/usr/bin/maps", next.StandardApplications.GetItem("KeyMaps").strLocation);
			Assert.Equal("Web", next.StandardApplications.GetItem("KeyStdWeb").strAppName);
		}

		[Fact]
		public void RemovingAWLANProfileMovesTheOthersUp()
		{
			Data.CreateAppDataFiles();
			ProfPriorities order = Data.WLANOrderedProfiles;
			foreach (string name in new[] { "Home", "Office", "Cafe" })
				order.Add(name, new ProfPriority { ProfileName = name, ProfileNo = order.Count + 1 });
			// Removing Home must renumber the rest, Office to 1 and Cafe to 2, so GetMaxOrder
			// gives 2.
			order.Remove("Home");
			Assert.Equal(2, order.GetMaxOrder());
			Assert.True(order.Contains(order["Cafe"]));
			Assert.Equal(2, order.Keys.Count); //--A screen that lists the order reads Keys.
			Data.UpdateWLANOrderedProfiles();

			dynamic next = NextStart();
			Assert.Equal(2, next.WLANOrderedProfiles.Count);
			Assert.Equal(1, next.WLANOrderedProfiles["Office"].ProfileNo);
			Assert.Equal(2, next.WLANOrderedProfiles["Cafe"].ProfileNo);
		}

		[Fact]
		public void ContactsAreAddedAndSaved()
		{
			Data.CreateAppDataFiles();
			Data.ContactsHandler.CyreZoContacts.Add(new Contact { Name = "Ann", Number = "+441234" });
			Data.ContactsHandler.CyreZoContacts.Add(new Contact { Name = "Bob", Number = "+445678" });
			Data.UpdateContacts();

			dynamic next = NextStart();
			Assert.Equal(2, next.ContactsHandler.CyreZoContacts.Count);
			Assert.Equal("+445678", next.ContactsHandler.CyreZoContacts[1].Number);
			// Version is not a type the binder allows. The save still succeeds, but the next start
			// reads an empty contact list rather than failing.
			Data.ContactsHandler.CyreZoContacts.Add(new Version(1, 0));
			Data.UpdateContacts();
			Assert.Equal(0, NextStart().ContactsHandler.CyreZoContacts.Count);
		}

		[Fact]
		public void GUIKeysAreWrittenReadAndPersisted()
		{
			Data.WriteKey("Skin", "Blue");
			Data.WriteKey("Language", "en");
			// A second write to a key replaces its value, and a key never written reads as an
			// empty string, not null.
			Data.WriteKey("Skin", "Green");
			Assert.Equal("Green", Data.ReadKey("Skin"));
			Assert.Equal("", Data.ReadKey("Volume"));
			Data.UpdateGUIDataFile();

			dynamic next = NextStart();
			Assert.Equal("Green", next.ReadKey("Skin"));
			Assert.Equal("en", next.ReadKey("Language"));
		}

		[Fact]
		public void ClosingSavesTheGUIFileAndClearsWhatIsHeld()
		{
			Data.CreateAppDataFiles();
			Data.ZMPreferences.MelsatiaPreferences.AlwaysOnTop = true;
			Data.BespokeApplications.Add(new BespokeAppConfig("Mail", "/usr/bin/mail", true, false));
			Data.WriteKey("Skin", "Blue");
			// Closing saves the GUI keys and drops everything held.
			Data.CloseApplicationData();

			// With the preferences dropped, updating them throws ZMException until they are loaded
			// again.
			Assert.Throws<ZMException>(() => Data.UpdateZMPreferences());
			Assert.Throws<ZMException>(() => Data.UpdateZMToolkitPreferences());
			Assert.Empty(Data.BespokeApplications);
			Assert.Empty(Data.StandardApplications);
			Assert.Equal("", Data.ReadKey("Skin"));
			// A second close with nothing loaded still empties what was added since the first.
			Data.BespokeApplications.Add(new BespokeAppConfig("Maps", "/usr/bin/maps", false, true));
			Data.CloseApplicationData();
			Assert.Empty(Data.BespokeApplications);
			// Reopening the folder shows that the key survived because CloseApplicationData saved
			// it, while the unsaved AlwaysOnTop change was lost.
			Data.PathOfData = Folder;
			Assert.Equal("Blue", Data.ReadKey("Skin"));
			Assert.False(Data.ZMPreferences.MelsatiaPreferences.AlwaysOnTop);
		}

		[Fact]
		public void AMissingDatafileIsRefused()
		{
			// Without CreateAppDataFiles, each of these loads must fail with ApplicationException.
			Assert.Throws<ApplicationException>(() => Data.ZMPreferences);
			Assert.Throws<ApplicationException>(() => Data.ZMToolkitPreferences);
			// These are checked on fresh instances, because a failed load on Data would say
			// nothing about a clean start.
			Assert.Equal("ApplicationException", Record.Exception(() => NextStart().CriticalDetails).GetType().Name);
			Assert.Equal("ApplicationException", Record.Exception(() => NextStart().BespokeApplications).GetType().Name);
		}
	}
}
