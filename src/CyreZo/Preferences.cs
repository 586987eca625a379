/*
 * Holds the application's persisted settings and reads and writes them as binary-serialized files
 * in a caller-supplied directory. Preferences pairs general and hibernate settings. On save,
 * ShiftData splits its nine email, site and login fields out into a separate UserCred.zbn, and on
 * load they are copied back over the loaded values. ToolkitPreferences is stored alone in
 * TKitPrefs.zbn, and ProfPriorities maps profile names to a 1-based ordering number in
 * ProfOrder.zbn. Every deserialization uses DataFileBinder. Load failures surface as
 * ApplicationException, except for the profile ordering, which falls back to an empty list.
 */
namespace CyreZo
{
	using System;

	#region Melsatia preferences

	/// <summary>
	/// Class for storing Melsatia preferences
	/// </summary>
	[Serializable]
	public class MelsatiaPrefs
	{
		/// <summary>
		/// No defaults are set in this class, so every field starts as false, zero or null.
		/// </summary>
		public bool LaunchOnWindowsStart;
		public bool CreateDefaultConnectionOnStart;
		public bool AskBeforeCreateConnection;
		public bool AppsOnStart;
		public string AppKeyOnStart;
		public bool AskBeforeClose;
		public bool AskBeforeExit;
		public bool AdhocWifiConnection;
		public bool AskLocAtStartup;
		public bool AllowMultilingualSMS;
		public bool AlwaysOnTop;
		public bool MinimizeOnUse;
		public bool AutoConnectToVPN;
		public bool AutoConnectToWLAN;
		public bool ShowNonBroadCastWiFi;
		public bool EnableAutoUpdates;
		/// <summary>
		/// SiteAddress, SMTPServer, EmailAddress, SupportLogsEmailAddress, EmailFrom, EmailSubject,
		/// EmailBody, UserName and Password are mirrored into UserCredentials by ShiftData and
		/// overwritten from UserCred.zbn by Preferences.LoadData. UsageStatistics is not among
		/// them.
		/// </summary>
		public string SiteAddress;
		public string SMTPServer;
		public string EmailAddress;
		public string SupportLogsEmailAddress;
		public string UsageStatistics;
		public string EmailFrom;		public string EmailSubject;		public string EmailBody;
		public string UserName;		public string Password;
		public bool EnableLogs;
		public int PurgeDuration;
		public int ScanDuration;
		public bool ShowDialTips;
		public int PreferredVPNConnection;
        public bool LicenseAccepted;
	}
	#endregion

	#region Hibernate preferences

	[Serializable]
	/// <summary>
	/// Class for storing Hibernate preferences.
	/// </summary>
	public class HibernatePrefs
	{
		public PowerMgmtPrefs PowerManagement;
	}
	#endregion

	#region Encompassing structure
	[Serializable]
	public class Preferences
	{
		public MelsatiaPrefs MelsatiaPreferences;
		public HibernatePrefs HibernatePreferences;

		/// <summary>
		/// constructor to initialize the structure.
		/// </summary>
		internal Preferences()
		{
			this.MelsatiaPreferences = new MelsatiaPrefs();
			this.HibernatePreferences = new HibernatePrefs();
		}

		/// <summary>
		/// Starts from a fresh Preferences, replaces it with the contents of Prefs.zbn, then
		/// overlays the nine credential fields from UserCred.zbn. Both files are opened with
		/// FileShare.None, so a handle held elsewhere makes the open fail. Any failure, including a
		/// missing file, is rethrown as ApplicationException with the original as inner exception.
		/// </summary>
		internal static Preferences LoadData(string pathOfData)
		{
			Preferences objPrefs = new Preferences();

			System.Runtime.Serialization.IFormatter bFormatter;
			System.IO.Stream sZbnPrefs = null;
			UserCredentials ucCurValue = new UserCredentials();
			string prefilePath = "";

			try
			{				
				bFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
				bFormatter.Binder = new DataFileBinder();
				prefilePath = System.IO.Path.Combine(pathOfData, "Prefs.zbn");
				sZbnPrefs = new System.IO.FileStream(prefilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.None);

				objPrefs = (Preferences)bFormatter.Deserialize(sZbnPrefs);
				// Closed here because the variable is reused for the second file, and the finally
				// block only closes whatever stream it last holds.
				sZbnPrefs.Close();

				string credfilepath = System.IO.Path.Combine(pathOfData, "UserCred.zbn");
				bFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
				bFormatter.Binder = new DataFileBinder();
				sZbnPrefs = new System.IO.FileStream(credfilepath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.None);
				ucCurValue = (UserCredentials)bFormatter.Deserialize(sZbnPrefs);

				// These values replace whatever the same fields held in Prefs.zbn.
				objPrefs.MelsatiaPreferences.EmailAddress = ucCurValue.EmailAddress;
				objPrefs.MelsatiaPreferences.EmailBody = ucCurValue.EmailBody;
				objPrefs.MelsatiaPreferences.EmailFrom = ucCurValue.EmailFrom;
				objPrefs.MelsatiaPreferences.EmailSubject = ucCurValue.EmailSubject;
				objPrefs.MelsatiaPreferences.Password = ucCurValue.Password;
				objPrefs.MelsatiaPreferences.SiteAddress = ucCurValue.SiteAddress;
				objPrefs.MelsatiaPreferences.SMTPServer = ucCurValue.SMTPServer;
				objPrefs.MelsatiaPreferences.SupportLogsEmailAddress = ucCurValue.SupportLogsEmailAddress;
				objPrefs.MelsatiaPreferences.UserName = ucCurValue.UserName;
			}
			catch (System.Exception exc)
			{
				throw new System.ApplicationException("Exception in loading preferences.", exc);
			}
			finally
			{
				if (sZbnPrefs!=null)
					sZbnPrefs.Close();
			}
			return objPrefs;
		}

		/// <summary>
		/// Writes two files in order, Prefs.zbn then UserCred.zbn, each created or truncated with
		/// FileMode.Create. If the second write fails, the first file has already been replaced.
		/// Errors are wrapped in ApplicationException.
		/// </summary>
		internal static void SaveData(string pathOfData, Preferences objPrefs)
		{
			System.Runtime.Serialization.IFormatter serialFormatter;
			System.IO.Stream sZbnPrefs = null;

			try
			{
				// ShiftData copies the credential fields without clearing them, so Prefs.zbn also
				// contains them.
				UserCredentials ucCurValue = ShiftData(ref objPrefs);
				string prefilePath = "";

				serialFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
				prefilePath = System.IO.Path.Combine(pathOfData, "Prefs.zbn");
				sZbnPrefs = new System.IO.FileStream(prefilePath, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None);
				serialFormatter.Serialize(sZbnPrefs, objPrefs);
				// Closed before the variable is reused for the credentials file.
				sZbnPrefs.Close();


				string credfilepath = System.IO.Path.Combine(pathOfData, "UserCred.zbn");
				serialFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
				sZbnPrefs = new System.IO.FileStream(credfilepath, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None);
				serialFormatter.Serialize(sZbnPrefs, ucCurValue);
			}
			catch (System.Exception exc)
			{
				throw new System.ApplicationException("Exception in saving preferences.", exc);
			}
			finally
			{
				if (sZbnPrefs!=null)
					sZbnPrefs.Close();
			}
		}

		/// <summary>
		/// Copies the nine credential fields into a new UserCredentials, and a null Prefs yields
		/// one with only its own defaults. A null MelsatiaPreferences throws
		/// NullReferenceException, which the catch rethrows unchanged.
		/// </summary>
		internal static UserCredentials ShiftData(ref Preferences Prefs)
		{
			UserCredentials ucCurValue = new UserCredentials();
			try
			{
				if (Prefs != null)
				{
					ucCurValue.EmailAddress = Prefs.MelsatiaPreferences.EmailAddress;
					ucCurValue.EmailBody = Prefs.MelsatiaPreferences.EmailBody;
					ucCurValue.EmailFrom = Prefs.MelsatiaPreferences.EmailFrom;
					ucCurValue.EmailSubject = Prefs.MelsatiaPreferences.EmailSubject;
					ucCurValue.Password = Prefs.MelsatiaPreferences.Password;
					ucCurValue.SiteAddress = Prefs.MelsatiaPreferences.SiteAddress;
					ucCurValue.SMTPServer = Prefs.MelsatiaPreferences.SMTPServer;
					ucCurValue.SupportLogsEmailAddress = Prefs.MelsatiaPreferences.SupportLogsEmailAddress;
					ucCurValue.UserName = Prefs.MelsatiaPreferences.UserName;
				}
			}
			catch (System.Exception)
			{
				throw;
			}

			return ucCurValue;
		}
	}
	#endregion

	#region Toolkit preferences

	#region Autoupdate structure

	[Serializable]
	public class AutoUpdateInfo
	{
		public bool EnableAutoUpdate;
		public bool ViaHome;
		public bool ViaOffice;
		public bool ViaRoaming;

		/// <summary>
		/// EnableAutoUpdate defaults to true and the three Via flags to false. The binary formatter
		/// does not run constructors when loading, so these defaults apply only to newly created
		/// instances.
		/// </summary>
		public AutoUpdateInfo()
		{
			this.EnableAutoUpdate = true;
		}
	}
	#endregion

	[Serializable]
	public class ToolkitPreferences
	{
		public AutoUpdateInfo AutoUpdates;

		public bool EnableSIMAuthentication;

		public bool EnableLog;
		public PrefFrequency LogFrequency;

		public bool EnableUsageStats;
		public PrefFrequency StatFrequency;

		public bool EnablePassword;

		public bool AutoVPN;

		public bool AdHocWiFi;
		public string WiFiProviders;

		public bool EnableSessionLog;

        public bool EnableCASetup;
        public bool EnableCAAlerts;

		/// <summary>
		/// Defaults: logging, session log, usage statistics and both CA flags are on. Every other
		/// flag is false, WiFiProviders is null and the two frequencies hold their enum default.
		/// </summary>
		internal ToolkitPreferences()
		{
			this.AutoUpdates = new AutoUpdateInfo();

			this.EnableLog = true;

			this.EnableSessionLog = this.EnableUsageStats = true;

            this.EnableCASetup = true;
            this.EnableCAAlerts = true;
		}

		/// <summary>
		/// The default instance built first is replaced by the deserialized one. A missing or
		/// unreadable TKitPrefs.zbn throws ApplicationException rather than returning defaults.
		/// </summary>
		internal static ToolkitPreferences LoadData(string pathOfData)
		{
			ToolkitPreferences objPrefs = new ToolkitPreferences();
			System.IO.Stream sZbnTKitPrefs = null;

			try
			{
				System.Runtime.Serialization.IFormatter bFormatter;

				bFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
				bFormatter.Binder = new DataFileBinder();
				string tkitprefilePath = System.IO.Path.Combine(pathOfData, "TKitPrefs.zbn");
				sZbnTKitPrefs = new System.IO.FileStream(tkitprefilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.None);

				objPrefs = (ToolkitPreferences)bFormatter.Deserialize(sZbnTKitPrefs);

			}
			catch (Exception ex)
			{
				throw new System.ApplicationException("Exception in loading toolkit preferences.", ex);
			}
			finally
			{
				if (sZbnTKitPrefs != null)
					sZbnTKitPrefs.Close();
			}

			return objPrefs;
		}

		/// <summary>
		/// Creates or truncates TKitPrefs.zbn and writes objPrefs. Errors are wrapped in
		/// ApplicationException, and the stream is closed in finally.
		/// </summary>
		internal static void SaveData(string pathOfData, ToolkitPreferences objPrefs)
		{
			System.IO.Stream sZbnPrefs = null;
			System.Runtime.Serialization.IFormatter serialFormatter;

			try
			{
				serialFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
				string tkitprefilePath = System.IO.Path.Combine(pathOfData, "TKitPrefs.zbn");
				sZbnPrefs = new System.IO.FileStream(tkitprefilePath, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None);
				serialFormatter.Serialize(sZbnPrefs, objPrefs);
			}
			catch (System.Exception exc)
			{
				throw new System.ApplicationException("Exception in saving toolkit preferences.", exc);
			}
			finally
			{
				if (sZbnPrefs != null)
					sZbnPrefs.Close();
			}
		}
	}
	#endregion

	#region Profile ordering for access.
	/// <summary>
	/// Pairs a profile name with its ordering number.
	/// </summary>
	[Serializable]
	public class ProfPriority: IComparable
	{
		int profNo;
		string  profName;

		public int ProfileNo
		{
			get { return profNo; }
			set { profNo = value; }
		}

		public string ProfileName
		{
			get { return profName; }
			set { profName = value; }
		}


		#region IComparable interface

		/// <summary>
		/// Compares by profile number only. It returns -1 when this number is lower and 1
		/// otherwise, equal numbers included, and 0 when obj is not a ProfPriority.
		/// </summary>
		public int CompareTo(Object obj)
		{
			int res = 0;

			if (obj is ProfPriority)
			{
				if (this.profNo < ((ProfPriority)obj).profNo)
					res = -1;
				else
					res = 1;
			}

			return res;
		}
		#endregion
	}

	/// <summary>
	/// A SortedList keyed by profile name, so enumeration follows key order, not ProfileNo. The
	/// ordering lives only in each entry's ProfileNo.
	/// </summary>
	[Serializable]
	public class ProfPriorities: System.Collections.SortedList
	{
		public void Add(string key, ProfPriority newValue)
		{
			base.Add (key, newValue);
		}

		/// <summary>
		/// Removes a profile and closes the gap in numbering while holding a lock on the list.
		/// Example: with entries numbered 1, 2 and 3, removing number 2 leaves 1 and 3, and 3
		/// becomes 2. If exactly one entry remains, it is set to 1. An unknown key makes the lookup
		/// return null, so reading ProfileNo throws; the exception is logged, not rethrown, and the
		/// list is left unchanged.
		/// </summary>
		public void Remove(string key)
		{
			try
			{
				System.Threading.Monitor.Enter(this);
				int i;
				int iCurOrder;
				ProfPriority objPrio;

				objPrio = (ProfPriority)base[key];
				iCurOrder = objPrio.ProfileNo;
				
				base.Remove(key);

				// With two or more entries left, every number above the removed one drops by one.
				if (base.Count > 1)
				{
					for (i = 0; i < this.Count; i++)
					{
						objPrio = (ProfPriority)base.GetByIndex(i);
						if (objPrio.ProfileNo > iCurOrder)
							objPrio.ProfileNo -= 1;
					}
				}
				else if (this.Count == 1)
				{
					((ProfPriority)base.GetByIndex(0)).ProfileNo = 1;
				}
			}
			catch (System.Exception ex)
			{
				BugsHandler.Instance.Log(ex, "CyreZo");
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}

		/// <summary>
		/// ProfPriority does not override Equals, so Contains and ContainsValue only match the same
		/// instance, not one with an equal name and number.
		/// </summary>
		public bool Contains (ProfPriority curValue)
		{
			return base.ContainsValue (curValue);
		}

		public bool ContainsKey(string key)
		{
			return base.ContainsKey(key);
		}

		public bool ContainsValue(ProfPriority curValue)
		{
			return base.ContainsValue(curValue);
		}

		public ProfPriority this[string key]
		{
			get { return (ProfPriority)base[key]; }
			set { base[key] = value; }
		}

		public int IndexOfKey (string key)
		{
			return base.IndexOfKey(key);
		}

		public int IndexOfValue(ProfPriority value)
		{
			return base.IndexOfValue(value);
		}

		/// <summary>
		/// Returns the highest ProfileNo with 1 as the floor: an empty list gives 1, and numbers 2,
		/// 5 and 3 give 5. Errors are logged, and the value found so far is returned.
		/// </summary>
		public int GetMaxOrder()
		{
			int iMaxOrder = 1;
			try
			{
				System.Threading.Monitor.Enter(this);
				for (int i = 0; i < this.Count; i++)
				{
					if (((ProfPriority)base.GetByIndex(i)).ProfileNo > iMaxOrder)
						iMaxOrder = ((ProfPriority)base.GetByIndex(i)).ProfileNo;
				}
			}
			catch (System.Exception ex)
			{
				BugsHandler.Instance.Log(ex, "CyreZo");
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
			return iMaxOrder;
		}

		/// <summary>
		/// Unlike the other loaders, any failure, such as a missing ProfOrder.zbn, yields an empty
		/// list instead of an exception.
		/// </summary>
		internal static ProfPriorities LoadData(string pathOfData)
		{
			ProfPriorities oData;
			System.Runtime.Serialization.IFormatter bFormatter;
			System.IO.Stream sZbnPreference = null;

			try
			{
				bFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
				bFormatter.Binder = new DataFileBinder();
				sZbnPreference = new System.IO.FileStream(System.IO.Path.Combine(pathOfData, "ProfOrder.zbn"), System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.None);
				oData = (ProfPriorities)bFormatter.Deserialize(sZbnPreference);

			}
			catch
			{
				oData = new ProfPriorities();
			}
			finally
			{
				if (sZbnPreference != null)
					sZbnPreference.Close();
			}
			return oData;
		}

		/// <summary>
		/// Creates or truncates ProfOrder.zbn. Exceptions propagate unwrapped, and the stream is
		/// closed in finally.
		/// </summary>
		internal static void SaveData(ProfPriorities data, string pathOfData)
		{
			System.Runtime.Serialization.IFormatter serialFormatter;
			System.IO.Stream sZbnPreference = null;

			try
			{
				serialFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
				sZbnPreference = new System.IO.FileStream(System.IO.Path.Combine(pathOfData, "ProfOrder.zbn"), System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None);
				serialFormatter.Serialize(sZbnPreference, data);
			}
			catch
			{
				throw;
			}
			finally
			{
				if (sZbnPreference != null)
					sZbnPreference.Close();
			}
		}
	}
	#endregion
}
