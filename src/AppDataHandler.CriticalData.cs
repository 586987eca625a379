/*
 * Holds the settings the user is not meant to edit: edition, activation and usage state, security
 * and VPN details, service addresses and account data. These settings are stored as one binary
 * file, CData.zbn, in a folder the caller supplies. LoadData and SaveData pass the whole object
 * graph through BinaryFormatter, so each nested type that is stored as a field carries
 * [Serializable]. When either method fails, writeToFile appends the failure to a log in the
 * current working directory. The error is then rethrown wrapped in ApplicationException, so
 * callers must catch that type. The constructor supplies the defaults for a fresh instance.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using EncDecHandler;
using System.Xml.Serialization;
using CommonInterfaces;
using ClientInterfaces;

namespace CyreZo
{
	/// <summary>
	/// Stored under UserSecurityDetails. The constructor is internal, so only this assembly builds
	/// fresh instances. BinaryFormatter does not run constructors when it rebuilds objects on load.
	/// </summary>
	[Serializable]
	public class CriticalUserData
	{
		public bool				AdminPwdEnabled;
		public string			AdminPassword;
		public bool				UserPwdEnabled;
		public string			UserLoginID;
		public string			UserPassword;
		public string			UserQues1;
		public string			UserAns1;
		public string			UserQues2;
		public string			UserAns2;

		internal CriticalUserData()
		{
			this.AdminPwdEnabled = false;
			this.AdminPassword = "";
			this.UserPwdEnabled = false;
			this.UserLoginID = "";
			this.UserPassword = "";
			this.UserQues1 = "";
			this.UserAns1 = "";
			this.UserQues2 = "";
			this.UserAns2 = "";
		}
	}

	/// <summary>
	/// The constructor starts with automatic security, required data encryption and the PPTP
	/// account type. It never sets EncryptionType, the authentication flags, AllowEAP, EAPType or
	/// DomainName, so they keep their type defaults (0, false, null).
	/// </summary>
	[Serializable]
	public class CriticalVPNData
	{		
		public string           VPNAddress;
        public int				SecurityOption;
		public int				SecuritySubOption;
		public bool				UseWindowsLogon;
		public bool             RequireDataEncryption;
		public string           CustomVPNExe;
		public int				VPNType;
		public string			VPNUserName;
		public string			VPNPwd;
		public int				DefaultVPN;
		
		//encryption type
		public int				EncryptionType;
		//Authentication
		public bool CHAPRequired, MSCHAPRequired, MSCHAPV2Required, OldMSCHAPRequired,
			        PAPRequired, SPAPRequired;
		public bool AllowEAP;
		public int EAPType;
		public string DomainName;

		public CriticalVPNData()
		{			
			this.VPNAddress = "";
			this.SecurityOption = (int)SecurityMethods.Automatic;
			this.SecuritySubOption = 0;
			this.UseWindowsLogon = false;
			this.RequireDataEncryption = true;
			this.CustomVPNExe = "";
			this.VPNType = (int)VPNAccountTypes.PPTP;
			this.VPNUserName = "";
			this.VPNPwd = "";
			this.DefaultVPN = 0;
		}
	}

	/// <summary>
	/// Every id starts at 0, and UsageStarted starts at DateTime.MinValue.
	/// </summary>
	[Serializable]
	public class CriticalServerData
	{
		public int UserId, LicenseId, ActivationId;
		public DateTime UsageStarted;
		public CriticalServerData()
		{
			this.UserId = this.LicenseId = this.ActivationId = 0;
			this.UsageStarted = DateTime.MinValue;
		}
	}

	/// <summary>
	/// This class represents the user critical data which is
	/// not suppossed to be modified by the user.
	/// </summary>
	[Serializable]
	public class CriticalData
	{
		public ZMEdition        Edition;
		public OEMCard			OEMFlag;
		public string			GUILanguage;
		public string			ProductKey;
		public string			MachineHash;
		public string			InstallerTicks;
		public bool				Activated;		
		public long				UsageTicks;
		public bool				IsTrial;
		public bool             IsCDDistribution;
		public string			UserEmail;
		public string			SrvProviderEmail;
		public bool				SystemSleeping;		
		public bool				ConnectedOnSleep;
		public string			SkinName;
		public byte				MaxBespokeApps;
		public CriticalUserData	UserSecurityDetails;
		public CriticalVPNData	VPNDetails;		
		public string			SelectedPCCard;
		public string			WSProductKeyURL;
		public string			WSSessionURL;
		public string			WSAutoUpdateURL;
		public CriticalServerData ServerDetails;
		public DialAccountsData     DialAccountCredentials;					
		public VPNAccountsData      ExternalVPNAccountsData;

		/// <summary>
		/// Holds the log writer most recently opened by writeToFile, so the catch block there can
		/// still reach and close it.
		/// </summary>
		private static TextWriter writer;

		/// <summary>
		/// The only place defaults are set. A loaded instance instead carries whatever values were
		/// saved in the file.
		/// </summary>
		internal CriticalData()
		{			
			this.Edition = ZMEdition.ZMEnterprise;
			this.OEMFlag = OEMCard.None;
			this.GUILanguage = "en";
			this.ProductKey = "";
			this.MachineHash = "";
			this.InstallerTicks = "";
			this.Activated = true;
			this.UsageTicks = (long)10000000; //10 million ticks or more simply 1 second in that unit
			this.IsTrial = false;
			this.UserEmail = "";
			this.SrvProviderEmail = "";
			this.SystemSleeping = false;
			this.ConnectedOnSleep = false;
			this.SkinName = "Default";
			this.MaxBespokeApps = 20;
			this.UserSecurityDetails = new CriticalUserData();
			this.VPNDetails = new CriticalVPNData();
			
			this.WSProductKeyURL = "http://services.example/zm2/ws/zm2productkey/productkey.asmx";
			this.WSSessionURL = "http://services.example/zm2/ws/zm2sessionlogs/sessionlogs.asmx";
			this.WSAutoUpdateURL = "http://services.example/zm2/ws/zm2autoupdate/auwebservice.asmx";
			
			this.ServerDetails = new CriticalServerData();
			// These two fields take whatever the Instance properties return rather than newly
			// built objects, and they are saved along with the rest of the graph.
			this.DialAccountCredentials=DialAccountsData.Instance;
			this.ExternalVPNAccountsData=VPNAccountsData.Instance;	
		}

		/// <summary>
		/// Opening with FileShare.None fails if another handle already has the file open. That case
		/// ends in ApplicationException, as do a missing file, a damaged stream and stored types
		/// that no longer match.
		/// </summary>
		internal static CriticalData LoadData(string pathOfData)
		{
			Stream str = null;
			CriticalData critData;
			try
			{
				IFormatter formatter = new BinaryFormatter();
				str = new FileStream(Path.Combine(pathOfData, "CData.zbn"),
                    FileMode.Open, FileAccess.Read, FileShare.None);							
				critData = (CriticalData)formatter.Deserialize(str);		
			}
			catch (Exception e)
			{
				writeToFile(e, "Load Critical Data");
				critData = new CriticalData();
				throw new ApplicationException("Unable to load critical details.", e);												
			}
			finally
			{
				// str stays null when the FileStream constructor throws, so only a stream that was
				// actually opened gets closed.
				if (str != null)
					str.Close();
			}
			return critData;
		}
		
		/// <summary>
		/// FileMode.Create truncates an existing file before writing. If serialization fails
		/// partway, the file may be left partially written.
		/// </summary>
		internal static void SaveData(string pathOfData, CriticalData data)
		{
			Stream str = null;
			try
			{
				IFormatter formatter = new BinaryFormatter();
				str = new FileStream(Path.Combine(pathOfData, "CData.zbn"),
					FileMode.Create, FileAccess.Write, FileShare.None);				
				formatter.Serialize(str, data);		
			}
			catch (Exception e)
			{
				writeToFile(e, "Save Critical Data");
				throw new ApplicationException("Unable to save critical details.", e);
			}
			finally
			{
				if (str != null)
					str.Close();
			}
		}

		/// <summary>
		/// A nested type, not a field, so it is not part of the graph that SaveData writes.
		/// </summary>
		public struct ConnectionDetail
		{
			public bool				SystemSleeping;
			public bool				ConnectedOnSleep;
			public NetworkType		typeOfNetwork;
			public Profile			profileType;
			public DevicePlugin		plugin;
		}

		/// <summary>
		/// Appends to the log when it already exists and creates it otherwise. Each entry is the
		/// caller label, then the message and stack trace when they are non-empty.
		/// </summary>
		private static void writeToFile(Exception exception, string caller)
		{			
			try
			{
				if (!File.Exists(Path.Combine(System.Environment.CurrentDirectory, "CriticalDataError.txt")))
					writer = new StreamWriter(Path.Combine(System.Environment.CurrentDirectory, "CriticalDataError.txt"));
				else
					writer = new StreamWriter(Path.Combine(System.Environment.CurrentDirectory, "CriticalDataError.txt"), true);
				writer.WriteLine("Error From " + caller);
				if (exception.Message.Length > 0)
					writer.WriteLine(exception.Message);
				if (exception.StackTrace.Length > 0)
					writer.WriteLine(exception.StackTrace);
				writer.Flush();
				writer.Close();
			}
			catch (Exception)
			{
				// If logging fails, this flushes and closes the writer, if one was assigned.
				if (writer != null)
				{
					writer.Flush();
					writer.Close();
				}
			}
		}
	}
}
