using System;
using System.IO;
using System.Threading;
using System.Xml;
using EncDecHandler;
using CommonInterfaces;
using ClientInterfaces;

namespace CyreZo
{
	/// <summary>
	/// Summary description for AppDataHandler.
	/// </summary>
	public class AppDataHandler
	{
		//-- Static instance creation --//
		private static readonly AppDataHandler instance = new AppDataHandler();
		private string dataPath;
		//
		private CriticalData critData = null;
		private Preferences prefsData = null;
		private ToolkitPreferences tkitPrefsData = null;
		private BespokeApps customApps = null;
		private StdApps stdApps = null;
		private SearchNetwork mncmccMapper = null;
		private BugsHandler bugHandler = null;
		private ZMContactsHandler contHandler = null;		
		private ProfPriorities colPriorities = null;
		//
		private XmlDocument m_xdocData = null;

		//-- Static instance access --//
		public static AppDataHandler Instance
		{
			get { return instance; }
		}

		//-- End of instance creation --//

		/// <summary>
		/// Route to the folder containing the datafile.
		/// </summary>
		public string PathOfData
		{			
			get { return dataPath; }
			set 
			{ 
				dataPath = value;
				// The GUI datafile opens only on the first non-blank path while no document is
				// held. Later path changes do not reload it, though saves go to the path current
				// at save time.
				if (this.m_xdocData == null && dataPath.Trim().Length > 0)
					this.openGUIDataFile();
			}
		}

		/// <summary>
		/// Returns critical details held by the datafile.
		/// </summary>
		public CriticalData CriticalDetails
		{
			get
			{
				// Double-checked lazy load under a lock on this instance, and the getters below
				// follow the same pattern. If LoadData throws, the field stays null and the next
				// read tries again. The error is wrapped as ApplicationException.
				if (critData == null)
				{
					try
					{
						Monitor.Enter(this);
						if (critData == null)
							critData = CriticalData.LoadData(dataPath);
					}
					catch (Exception e)
					{
						throw new ApplicationException("Unable to retrieve critical details.", e);	
					}
					finally
					{
						Monitor.Exit(this);
					}
				}
				return critData;
			}
		}

		/// <summary>
		/// Returns preferences held by the datafile.
		/// </summary>
		public Preferences ZMPreferences
		{
			get
			{
				if (prefsData == null)
				{
					try
					{
						Monitor.Enter(this);
						if (prefsData == null)
							prefsData = Preferences.LoadData(dataPath);
					}
					catch (Exception e)
					{
						throw new ApplicationException("Unable to retrieve preferences.", e);							
					}
					finally
					{
						Monitor.Exit(this);
					}				
				}
				return prefsData;
			}
		}

		/// <summary>
		/// Returns Toolkit preferences held by the datafile.
		/// </summary>
		public ToolkitPreferences ZMToolkitPreferences
		{
			get
			{
				if (tkitPrefsData == null)
				{
					try
					{
						Monitor.Enter(this);
						if (tkitPrefsData == null)
							tkitPrefsData = ToolkitPreferences.LoadData(dataPath);
					}
					catch (Exception e)
					{
						throw new ApplicationException("Unable to retrieve toolkit preferences.", e);							
					}
					finally
					{
						Monitor.Exit(this);
					}				
				}
				return tkitPrefsData;
			}
		}

		/// <summary>
		/// Returns bespoke applications held by the datafile. 
		/// </summary>
		public BespokeApps BespokeApplications
		{
			get
			{
				if (customApps == null)
				{
					try
					{
						Monitor.Enter(this);
						if (customApps == null)
							customApps = BespokeApps.LoadData(dataPath);
					}
					catch (Exception e)
					{
						throw new ApplicationException("Unable to retrieve bespoke applications.", e);						
					}
					finally
					{
						Monitor.Exit(this);
					}				
				}
				return customApps;
			}
		}

		/// <summary>
		/// Returns standard applications held by the datafile.
		/// </summary>
		public StdApps StandardApplications
		{
			get
			{
				if (stdApps == null)
				{
					try
					{
						Monitor.Enter(this);
						if (stdApps == null)
							stdApps = StdApps.LoadData(dataPath);
					}
					catch (Exception e)
					{
						throw new ApplicationException("Unable to retrieve standard applications.", e);						
					}
					finally
					{
						Monitor.Exit(this);
					}				
				}
				return stdApps;
			}
		}

		/// <summary>
		/// Returns ordered WLAN profiles held by the datafile.
		/// </summary>
		public ProfPriorities WLANOrderedProfiles
		{
			get
			{
				if (colPriorities == null)
				{
					try
					{
						Monitor.Enter(this);						
						if (colPriorities == null)
							colPriorities = ProfPriorities.LoadData(dataPath);
					}
					catch (Exception e)
					{
						throw new ApplicationException("Unable to retrieve WLAN ordered profiles.", e);						
					}
					finally
					{
						Monitor.Exit(this);
					}	
				}
				return colPriorities;
			}
		}

		/// <summary>
		/// Returns MNCMCC mapper held by the datafile.
		/// </summary>
		public SearchNetwork MNCMCCMapper
		{
			get
			{
				if (mncmccMapper == null)
				{
					try
					{
						Monitor.Enter(this);						
						if (mncmccMapper == null)
						{
							mncmccMapper = new SearchNetwork();
							mncmccMapper.LoadData(dataPath);
						}
					}
					catch (Exception e)
					{
						throw new ApplicationException("Unable to retrieve MNCMCC mapper.", e);						
					}
					finally
					{
						Monitor.Exit(this);
					}	
				}
				return mncmccMapper;
			}
		}

		/// <summary>
		/// Returns instance of the ProfilesManager.
		/// </summary>		
		public ProfilesManager ProfilesMgr
		{
			// Not cached here. Each read returns the current ProfilesManager singleton.
			get { return ProfilesManager.Instance; }
		}

		/// <summary>
		/// Returns an instance of the ZMContactsHandler.
		/// </summary>
		public ZMContactsHandler ContactsHandler
		{
			get
			{
				if (contHandler == null)
				{
					try
					{
						Monitor.Enter(this);						
						if (contHandler == null)
						{
							contHandler = ZMContactsHandler.Instance;
							// The handler is a shared singleton. The path is set before contacts
							// are loaded so they come from dataPath.
							contHandler.PathOfContacts = dataPath;
						}
					}
					catch (Exception e)
					{
						throw new ApplicationException("Unable to retrieve contacts handler.", e);						
					}
					finally
					{
						Monitor.Exit(this);
					}	
					// Runs outside the lock, and only when this read saw no handler yet. A load
					// failure is logged rather than thrown, so the handler is returned even
					// without its contacts.
					try
					{
						contHandler.LoadContacts();
					}
					catch (Exception e)
					{
						bugHandler.Log(e, "CyreZo");
					}
				}
				return contHandler;
			}
		}

		/// <summary>
		/// Default constructor.
		/// </summary>
		private AppDataHandler()
		{
			// Starts empty, so the GUI datafile stays closed and getters read before PathOfData is
			// set pass an empty path.
			this.dataPath = "";
			this.bugHandler = BugsHandler.Instance;
		}

		/// <summary>
		/// This function first checks whether the 'GUIData.xml' 
		/// instance variable has been created. If not created is 
		/// used to create the variable.
		/// </summary>
		private void openGUIDataFile()
		{
			if (this.m_xdocData == null)
			{
				try
				{
					if (this.m_xdocData == null)
					{
						this.m_xdocData = new XmlDocument();
						this.m_xdocData.XmlResolver = null;
						this.m_xdocData.Load(Path.Combine(dataPath, "GUIData.xml"));
					}
				}
				catch (Exception e)
				{
					throw new ApplicationException("Unable to retrieve GUI datafile.", e);			
				}
			}
		}

		/// <summary>
		/// Function to save and then close the GUI xml 
		/// data file that was opened.
		/// </summary>
		private void closeGUIDataFile()
		{			
			try
			{
				this.UpdateGUIDataFile();
			}
			catch (Exception e)
			{
				throw new ApplicationException("Unable to close GUI datafile.", e);						
			}
			finally
			{
				// Cleared even when saving fails, so unsaved edits are dropped and the next
				// non-blank PathOfData set reopens the file from disk.
				this.m_xdocData = null;
			}
		}

		/// <summary>
		/// Private method that creates an empty standard apps
		/// data with some default entries.
		/// </summary>
		private void createEmptyStandardAppsData()
		{
			// Defaults are eight Applications slots and five Messaging slots, and the custom keys
			// have empty names. The result is written to disk at once.
			this.stdApps = new StdApps();
			this.stdApps.Add(new StdAppConfig("KeyStdWeb", "Web", "", StdAppGroup.Applications));
			this.stdApps.Add(new StdAppConfig("KeyStdIntranet", "Intranet", "", StdAppGroup.Applications));
			this.stdApps.Add(new StdAppConfig("KeyStdVPN", "VPN", "", StdAppGroup.Applications));
			this.stdApps.Add(new StdAppConfig("KeyStdCustom1", "", "", StdAppGroup.Applications));
			this.stdApps.Add(new StdAppConfig("KeyStdCustom2", "", "", StdAppGroup.Applications));
			this.stdApps.Add(new StdAppConfig("KeyStdCustom3", "", "", StdAppGroup.Applications));
			this.stdApps.Add(new StdAppConfig("KeyStdCustom6", "", "", StdAppGroup.Applications));
			this.stdApps.Add(new StdAppConfig("KeyStdCustom7", "", "", StdAppGroup.Applications));
			this.stdApps.Add(new StdAppConfig("KeyStdEmail", "Email", "", StdAppGroup.Messaging));
			this.stdApps.Add(new StdAppConfig("KeyStdIM", "IM", "", StdAppGroup.Messaging));
			this.stdApps.Add(new StdAppConfig("KeyStdMMS", "MMS", "", StdAppGroup.Messaging));
			this.stdApps.Add(new StdAppConfig("KeyStdCustom4", "", "", StdAppGroup.Messaging));
			this.stdApps.Add(new StdAppConfig("KeyStdCustom5", "", "", StdAppGroup.Messaging));
			StdApps.SaveData(dataPath, stdApps);
		}

		/// <summary>
		/// Function that creates the application data files.
		/// </summary>
		public void CreateAppDataFiles()
		{
			try
			{
				Monitor.Enter(this);
				// Writes fresh files for every data set and replaces the cached instances, all
				// under the lock on this so lazy getters cannot load in between. A failure partway
				// leaves the earlier files already rewritten. The GUI datafile and MNCMCC mapper
				// are not created here.
				critData = new CriticalData();
				CriticalData.SaveData(dataPath, critData);
				prefsData = new Preferences();
				Preferences.SaveData(dataPath, prefsData);
				tkitPrefsData = new ToolkitPreferences();
				ToolkitPreferences.SaveData(dataPath, tkitPrefsData);
				customApps = new BespokeApps();
				BespokeApps.SaveData(dataPath, customApps);

				contHandler = ZMContactsHandler.Instance;
				contHandler.PathOfContacts = dataPath;
				// Contacts are loaded from dataPath before saving, so the saved file holds
				// whatever LoadContacts read.
				contHandler.LoadContacts();
				contHandler.SaveContacts();

				colPriorities = new ProfPriorities();
				ProfPriorities.SaveData(this.colPriorities, this.dataPath);

				createEmptyStandardAppsData();
			}
			catch (Exception e)
			{
				throw new ApplicationException("Unable to create application data files.", e);							
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Closes the application data files that were opened only 
		/// if they have already been instantiated.
		/// </summary>
		public void CloseApplicationData()
		{
			try
			{
				Monitor.Enter(this);
				// Data sets are released in different ways here. The GUI document is saved and
				// dropped. Preferences and toolkit preferences are nulled, so their getters reload
				// them. Standard apps, WLAN priorities and bespoke apps are only emptied, so their
				// getters keep returning the emptied objects. Critical data is left as is.
				if (this.m_xdocData != null)
					this.closeGUIDataFile();
				if (this.contHandler != null)
					this.contHandler.Cleanup();
				if (this.stdApps != null)
					this.stdApps.Clear();
				if (this.colPriorities != null)
					this.colPriorities.Clear();
				if (this.customApps != null)
					this.customApps.Clear();
				if (this.prefsData != null)
					this.prefsData = null;
				if (this.tkitPrefsData != null)
					this.tkitPrefsData = null;
				if (this.mncmccMapper != null)
					this.mncmccMapper.UnloadData();
			}
			catch (Exception e)
			{
				throw new ApplicationException("Unable to close application data files.", e);										
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Updates the critical details data held in the disk file
		/// by the in-memory one.
		/// </summary>
		public void UpdateCriticalData()
		{
			if (critData == null)
				throw new ZMException((ushort)ErrorCodes.InvalidInstance, "Invalid instance of critical data.");
			try
			{
				// Saves lock the data object itself rather than this, so they do not block the
				// lazy getters or each other. Calling before the getter has loaded the data throws
				// InvalidInstance.
				Monitor.Enter(this.critData);
				CriticalData.SaveData(dataPath, critData);
			}
			catch (Exception e)
			{
				throw new ApplicationException("Unable to update critical details.", e);							
			}
			finally
			{
				Monitor.Exit(this.critData);
			}
		}

		/// <summary>
		/// Updates the preferences data held in the disk file
		/// by the in-memory one.
		/// </summary>
		public void UpdateZMPreferences()
		{
			if (prefsData == null)
				throw new ZMException((ushort)ErrorCodes.InvalidInstance, "Invalid instance of preferences.");
			try
			{
				Monitor.Enter(prefsData);
				Preferences.SaveData(dataPath, prefsData);
			}
			catch (Exception e)
			{
				throw new ApplicationException("Unable to update preferences.", e);														
			}
			finally
			{
				Monitor.Exit(prefsData);
			}
		}

		/// <summary>
		/// Updates the toolkit preferences data held in the disk file
		/// by the in-memory one.
		/// </summary>
		public void UpdateZMToolkitPreferences()
		{
			if (tkitPrefsData == null)
				throw new ZMException((ushort)ErrorCodes.InvalidInstance, "Invalid instance of toolkit preferences.");
			try
			{
				Monitor.Enter(this.tkitPrefsData);
				ToolkitPreferences.SaveData(dataPath, tkitPrefsData);
			}
			catch (Exception e)
			{
				throw new ApplicationException("Unable to update toolkit preferences.", e);														
			}
			finally
			{
				Monitor.Exit(this.tkitPrefsData);
			}
		}

		/// <summary>
		/// Updates the bepoke data held in the disk file
		/// by the in-memory one.
		/// </summary>
		public void UpdateBespokeApplications()
		{
			if (customApps == null)
				throw new ZMException((ushort)ErrorCodes.InvalidInstance, "Invalid instance of bespoke applications.");
			try
			{
				Monitor.Enter(this.customApps);
				BespokeApps.SaveData(dataPath, customApps);				
			}
			catch (Exception e)
			{
				throw new ApplicationException("Unable to update bespoke applications.", e);																		
			}
			finally
			{
				Monitor.Exit(this.customApps);
			}
		}

		/// <summary>
		/// Updates the ordered WLAN profiles data held in the disk file
		/// by the in-memory one.
		/// </summary>
		public void UpdateWLANOrderedProfiles()
		{
			if (colPriorities == null)
				throw new ApplicationException("Invalid instance of WLAN ordered profiles.");
			try
			{
				Monitor.Enter(this.colPriorities);
				ProfPriorities.SaveData(this.colPriorities, this.dataPath);
			}
			catch (Exception e)
			{
				throw new ApplicationException("Unable to update WLAN ordered profiles.", e);																		
			}
			finally
			{
				Monitor.Exit(this.colPriorities);
			}
		}

		/// <summary>
		/// Updates the standard application data held in the disk file
		/// by the in-memory one.
		/// </summary>
		public void UpdateStandardApplications()
		{
			if (stdApps == null)
				throw new ZMException((ushort)ErrorCodes.InvalidInstance, "Invalid instance of standard applications.");
			try
			{
				Monitor.Enter(this.stdApps);
				StdApps.SaveData(this.dataPath, this.stdApps);				
			}
			catch (Exception e)
			{
				throw new ApplicationException("Unable to update standard applications.", e);																		
			}
			finally
			{
				Monitor.Exit(this.stdApps);
			}
		}

		/// <summary>
		/// Updates the contacts data held in the disk file
		/// by the in-memory one.
		/// </summary>
		public void UpdateContacts()
		{			
			if (contHandler == null)
				throw new ZMException((ushort)ErrorCodes.InvalidInstance, "Invalid instance of contacts.");
			try
			{
				Monitor.Enter(contHandler);
				// Reapplied so contacts are saved under the current dataPath even if it changed
				// since loading.
				contHandler.PathOfContacts = dataPath;				
				contHandler.SaveContacts();
			}
			catch (Exception e)
			{
				throw new ApplicationException("Unable to update contacts.", e);																		
			}
			finally
			{
				Monitor.Exit(this.contHandler);
			}
		}

		/// <summary>
		/// Function to persist the GUI xml data file that 
		/// was instantiated.
		/// </summary>
		public void UpdateGUIDataFile()
		{			
			try
			{
				Monitor.Enter(this.m_xdocData);
				// Saved under the current dataPath, which may differ from the folder the document
				// was loaded from.
				this.m_xdocData.Save(Path.Combine(dataPath, "GUIData.xml"));
			}
			catch (Exception e)
			{
				throw new ApplicationException("Unable to update GUI data files.", e);			
			}
			finally
			{
				Monitor.Exit(this.m_xdocData);
			}
		}

		/// <summary>
		/// Function that reads the GUI xml to retrieve data
		/// for the request key.
		/// </summary>
		/// <param name="strKey">Key to read data of.</param>
		/// <returns>Data for key if found else empty string.</returns>
		public string ReadKey(string strKey)
		{
			string strData = "";
			if (this.m_xdocData == null)
				return strData;
			try
			{
				Monitor.Enter(this.m_xdocData);
				// Returns the empty string when there is no document or no matching Key. A
				// matching Key without a Value attribute throws, wrapped as ApplicationException.
				// With duplicate Ids only the first in document order is read.
				if (this.m_xdocData != null)
					strData = this.m_xdocData.SelectSingleNode("//Key[@Id='" + strKey + "']")?.Attributes["Value"].Value ?? strData; 
			}
			catch (Exception e)
			{
				throw new ApplicationException("Unable to read key.", e);			
			}
			finally
			{
				Monitor.Exit(this.m_xdocData);
			}
			return strData;
		}

		/// <summary>
		/// Function that writes the GUI xml to save updated data
		/// for the respective key.
		/// </summary>
		/// <param name="strKey">Key to update value of.</param>
		/// <param name="strValue">The updated value for the key.</param>
		public void WriteKey(string strKey, string strValue)
		{
			// Without a loaded document the write is silently ignored. Changes stay in memory
			// until UpdateGUIDataFile or CloseApplicationData saves them.
			if (this.m_xdocData != null)
			{
				try
				{
					Monitor.Enter(this.m_xdocData);
					XmlElement xelmt = (XmlElement)this.m_xdocData.SelectSingleNode("//Key[@Id='" + strKey + "']");					
					if (xelmt != null)
						xelmt.SetAttribute("Value", strValue);
					else
					{
						//Key not found we need to add a new one...						
						xelmt = this.m_xdocData.CreateElement("Key");
						xelmt.SetAttribute("Id", strKey);
						xelmt.SetAttribute("Value", strValue);
						// A new Key goes under the root element, or becomes the root if the
						// document is empty.
						if (this.m_xdocData.DocumentElement != null)
							this.m_xdocData.DocumentElement.AppendChild(xelmt);
						else
							this.m_xdocData.AppendChild(xelmt);
					}
				}
				catch (Exception e)
				{
					throw new ApplicationException("Unable to write key.", e);			
				}
				finally
				{
					Monitor.Exit(this.m_xdocData);
				}
			}
		}
	}
}
