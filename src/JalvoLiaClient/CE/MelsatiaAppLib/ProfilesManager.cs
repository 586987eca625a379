/*
 * Keeps two XML tables in memory, both read from files under the folder held in ProfilesRootPath,
 * and reads and edits their Profile elements by XPath. The first, LocationProfiles.xml, holds
 * profile entries grouped by location. The second, StdProfiles.xml, holds one standard profile
 * entry per bearer. Most getters load a table on first use and then work on the cached copy, but
 * updateLocProfiles, deleteFromLocationProfiles and IsSSIDPreDefined reload from disk first, which
 * drops any unsaved edits. Location edits reach disk only through saveLocationProfiles, which
 * first settles the IsDefault flags for each bearer. Individual profile files are written and read
 * through EncDecHandler.
 */
#pragma warning disable 1591

namespace CyreZo
{
    using System;
    using System.IO;
    using System.Xml;
    using System.Xml.Serialization;
    using System.Windows;
    using System.Threading;

    public class ProfilesManager
    {
        /// <summary>
        /// Private, so the static instance field is the only object; m_strPath starts empty, so
        /// until ProfilesRootPath is set every file name is combined into a path relative to the
        /// current directory.
        /// </summary>
        private ProfilesManager()
        {
            m_strPath = "";
            bugHandler = BugsHandler.Instance;
            objEncDecHandler = CyreZo.EncDecHandler.Instance;
        }
        /// <summary>
        /// Sub-folder of the root that getBearerProfiles searches for built-in profiles;
        /// STR_USERDEF_FOLDER below is its counterpart for user profiles.
        /// </summary>
        public const string STR_PREDEF_FOLDER = "PreDefined";
        public const string STR_USERDEF_FOLDER = "UserDefined";
        /// <summary>
        /// Created by the static initializer, so Instance hands the same object to every caller and
        /// the handler singletons are captured once, in the constructor.
        /// </summary>
        private static readonly ProfilesManager instance = new ProfilesManager();

        public static ProfilesManager Instance
		{
            get { return instance; }
        }

        #region private variables
        private string m_strPath;
        /// <summary>
        /// Cached location table; it stays null until loadLocationProfiles runs, and
        /// getLocationProfilesDoc treats null as the cue to load.
        /// </summary>
        private XmlDocument m_xdocLocProfiles;
        /// <summary>
        /// Cached standard-profile table, with the same null-means-not-loaded rule used by
        /// getStandardProfilesDoc.
        /// </summary>
        private XmlDocument m_xdocStdProfiles;
        private BugsHandler bugHandler;
        private EncDecHandler objEncDecHandler;
        #endregion

        /// <summary>
        /// Gets or sets the Bearer Path ProfilesRootPath. For savongs and loading pass the folder.
        /// </summary>
        /// <value>The Profiles Path.</value>
        public string ProfilesRootPath
        {
            get { return m_strPath; }
            set { m_strPath = value; }
        }
        /// <summary>
        /// This method saves the profile to the specified location.
        /// </summary>
        public void SaveProfile(string strPath,Profile objProfile,bool blnIsNew)
        {
            try
            {
                // A new profile has no file yet, so its path is built from the folder and the
                // profile name: folder C:\P and name Home give C:\P\Home.xml. An existing profile
                // is written back to strPath, which is then the full file path.
                if (blnIsNew)
                    objEncDecHandler.SerializeProfile(objProfile,Path.Combine(strPath, objProfile.Name + ".xml"));
                else
                    objEncDecHandler.SerializeProfile(objProfile,strPath);
                
            }
            catch(Exception)
			{
				throw;
			}
			
        }
        /// <summary>
        /// This method loads the profile from the specified location.
        /// </summary>
        public Profile LoadProfile(string strPath, Type objType)
        {
            XmlTextReader xtr = null;
            Profile objProfile = null;

            try
            {
                objProfile = objEncDecHandler.DeSerializeProfile(strPath);
            }
            catch(Exception e)
            {
                if (xtr != null)
                    xtr.Close();
                // Any failure from the handler is wrapped, so callers see one exception type with
                // the cause kept as InnerException.
                throw new ApplicationException("Unable to retrieve profile.", e);
            }

            return objProfile;
        }
        /// <summary>
        /// Lists the *.xml files in &lt;root&gt;\UserDefined\&lt;bearer&gt; or
        /// &lt;root&gt;\PreDefined\&lt;bearer&gt;; for example bearer WLAN and user-defined give
        /// &lt;root&gt;\UserDefined\WLAN. It returns null, not an empty array, when that folder is
        /// missing.
        /// </summary>
        public string[] getBearerProfiles(string strBearer, bool blnIsUserDefined)
        {
            string[] strFiles = null;
            string strFolder;

            if (blnIsUserDefined)
                strFolder = Path.Combine(m_strPath,STR_USERDEF_FOLDER);
            else
                strFolder = Path.Combine(m_strPath,STR_PREDEF_FOLDER);

            if (Directory.Exists(Path.Combine(strFolder,strBearer)))
                strFiles = Directory.GetFiles(Path.Combine(strFolder, strBearer),"*.xml");

            return strFiles;
        }
        /// <summary>
        /// Always replaces the cached table with a fresh read of LocationProfiles.xml, so edits
        /// made in memory but not yet saved are lost.
        /// </summary>
        public void loadLocationProfiles()
        {
            try
            {
                // Locks on this object; loadStandardProfiles and saveStandardProfiles take the
                // same lock.
                Monitor.Enter(this);
                string strPath = Path.Combine(m_strPath,"LocationProfiles.xml");
                m_xdocLocProfiles = new XmlDocument();
                // With a null resolver, loading does not fetch external DTDs or entities.
                m_xdocLocProfiles.XmlResolver = null;

                try
                {
                    m_xdocLocProfiles.Load(strPath);
                }
                catch(Exception e)
				{
					throw new ApplicationException("Unable to retrieve location profiles.", e);
				}
            }
            catch(Exception e)
            {
                // A parse or IO failure is wrapped twice, so the caller receives "Unable to load"
                // with "Unable to retrieve" as its inner exception.
                throw new ApplicationException("Unable to load location profiles.", e);
            }
            finally
            {
                Monitor.Exit(this);
            }

        }
        /// <summary>
        /// Settles the IsDefault flags for each bearer within one location, walking its Profile
        /// children in document order. A profile is cleared when another profile of the same bearer
        /// is currently default, so when several are default the last one in document order
        /// survives. For example, PId 1 and PId 2 are both WLAN and both True: PId 1 is cleared,
        /// then PId 2 sees no other default and stays True. A non-default profile is promoted only
        /// when it is the sole profile of its bearer and its Path is non-empty.
        /// </summary>
        private void selectLocProfiles(XmlDocument xdoc, Locations enLocation)
        {
            XmlNodeList xnl,xnl1;

            // LocId is matched against the enum name, for example Locations.Indoor matches
            // LocId='Indoor'. The Location element must exist, or reading ChildNodes on the null
            // result throws.
            XmlNode xnLocation = xdoc.SelectSingleNode("//Location[@LocId='"+ enLocation.ToString() + "']");
            
            xnl = xnLocation.ChildNodes;
            foreach (XmlNode xnode in xnl)
            {
                // Looks for other default profiles of the same bearer in this location, using PId
                // to exclude the current node.
                xnl1 = xnLocation.SelectNodes("Profile[@Bearer='" + xnode.Attributes["Bearer"].Value + "' and @PId!='" + xnode.Attributes["PId"].Value + "' and @IsDefault='True']");
                if (xnl1.Count == 0)
                {
                    // Cleared slots have an empty Path, so they are never promoted, even though
                    // they all share the empty bearer.
                    if (xnLocation.SelectNodes("Profile[@Bearer='" + xnode.Attributes["Bearer"].Value + "' and @PId!='" + xnode.Attributes["PId"].Value + "']").Count == 0 && !Boolean.Parse(xnode.Attributes["IsDefault"].Value) && xnode.Attributes["Path"].Value != string.Empty)
                        xnode.Attributes["IsDefault"].Value = true.ToString();
                }
                else
                {
                    if (Boolean.Parse(xnode.Attributes["IsDefault"].Value))
                        xnode.Attributes["IsDefault"].Value = false.ToString();
                }
                xnl1 = null;
            }
        }
        /// <summary>
        /// Settles the default flags in the Outdoor, Indoor and Abroad locations in turn; only the
        /// in-memory table changes.
        /// </summary>
        public void selectProfiles()
        {
            XmlDocument xdoc = getLocationProfilesDoc();

            selectLocProfiles(xdoc ,Locations.Outdoor);
            selectLocProfiles(xdoc ,Locations.Indoor);
            selectLocProfiles(xdoc ,Locations.Abroad);
        }
        /// <summary>
        /// Does nothing if the location table was never loaded. Otherwise it settles the default
        /// flags and then overwrites LocationProfiles.xml, so every save can change IsDefault
        /// values the caller did not touch.
        /// </summary>
        public void saveLocationProfiles()
        {
            if(m_xdocLocProfiles != null)
            {
                string strPath = Path.Combine(m_strPath,"LocationProfiles.xml");

                this.selectProfiles();
                
                m_xdocLocProfiles.Save(strPath);
            }
        }
        /// <summary>
        /// True when any location holds a Profile with this bearer, whether default or not.
        /// </summary>
        public bool IsProfileAvailable(string strBearer)
        {
            XmlDocument xDoc = getLocationProfilesDoc();
            bool blnAvailable = false;

            if (xDoc.SelectNodes("//Profile[@Bearer='" + strBearer + "']").Count >0)
                blnAvailable = true;

            return blnAvailable;
        }

        /// <summary>
        /// Reloads from disk, then takes every Profile in any location whose Path equals
        /// strOldPath. Edited points them at strNewPath; Deleted blanks Bearer and Path and sets
        /// IsDefault to False but keeps the element and its PId. Both save and return true whenever
        /// the node list is non-null, matches or not; any other action returns false without
        /// saving.
        /// </summary>
        public bool updateLocProfiles(string strOldPath, string strNewPath, ProfileAction enAction)
        {
            XmlNodeList xnlList;
            bool blnStatus = false;
            loadLocationProfiles();

            xnlList = m_xdocLocProfiles.SelectNodes("//Profile[@Path='" + strOldPath + "']");
            if(enAction == ProfileAction.Edited)
            {
                if (xnlList != null)
                {
                    foreach (XmlNode xNode in xnlList)
                    {
                        xNode.Attributes["Path"].Value = strNewPath;
                    }

                    saveLocationProfiles();
                    blnStatus = true;
                }
            }
            else if(enAction == ProfileAction.Deleted)
            {
                if (xnlList != null)
                {
                    foreach (XmlNode xNode in xnlList)
                    {
                        xNode.Attributes["Bearer"].Value = "";
                        xNode.Attributes["Path"].Value = "";
                        xNode.Attributes["IsDefault"].Value = "False";
                    }
                    // The save settles the default flags, so clearing a default here can promote
                    // the only remaining profile of that bearer in the same location.
                    saveLocationProfiles();
                    blnStatus = true;
                }
            }
            return blnStatus;
        }
        /// <summary>
        /// Searches every location for a default profile with this bearer.
        /// </summary>
        public bool IsProfileSelected(string strBearer)
        {
            
            XmlDocument xDoc = getLocationProfilesDoc();
            bool blnSelected = false;

            if(xDoc.SelectNodes("//Profile[@Bearer='" + strBearer + "' and @IsDefault='True']").Count >0)
                blnSelected = true;

            return blnSelected;
        }
        /// <summary>
        /// Same check limited to the location whose LocId equals strLocation as given, so the text
        /// must match the stored LocId exactly.
        /// </summary>
        public bool IsProfileSelected(string strBearer, string strLocation)
        {
            XmlDocument xDoc = getLocationProfilesDoc();
            
            bool blnSelected = false;

            if(xDoc.SelectNodes("//Location[@LocId='"+ strLocation +"']/Profile[@Bearer='" + strBearer + "' and @IsDefault='True']").Count >0)
                blnSelected = true;

            return blnSelected;
        }
        /// <summary>
        /// Unlike the Deleted action of updateLocProfiles, this reloads and clears only the first
        /// Profile in document order whose Path matches, then saves. Later entries with the same
        /// path keep it.
        /// </summary>
        public void deleteFromLocationProfiles(string strPath)
        {
            loadLocationProfiles();
            
            XmlNode root = m_xdocLocProfiles.DocumentElement;

            XmlNodeList xNodeList = root.SelectNodes("//Profile");

            foreach(XmlNode item in xNodeList)
            {
                if (item.Attributes["Path"].Value != null && item.Attributes["Path"].Value == strPath)
                {
                    item.Attributes["Path"].Value = "";
                    item.Attributes["Bearer"].Value = "";
                    item.Attributes["IsDefault"].Value = "False";
                    break;
                }
            }
            saveLocationProfiles();
        }
        /// <summary>
        /// Loads the location table on first use and returns the cached document after that.
        /// </summary>
        private XmlDocument getLocationProfilesDoc()
        {
            if (m_xdocLocProfiles == null)
                loadLocationProfiles();

            return m_xdocLocProfiles;
        }
        /// <summary>
        /// Has no exception handling, so an unknown location or PId throws instead of returning an
        /// empty string.
        /// </summary>
        public string getLocationProfile(Locations enLocation, string strId)
        {
            XmlDocument xDoc = getLocationProfilesDoc();
            
            return xDoc.SelectSingleNode("//Location[@LocId='"+ enLocation.ToString() + "']/Profile[@PId='" + strId + "']").Attributes.GetNamedItem("Path").Value.ToString();
        }
        /// <summary>
        /// Returns the Path of the first default profile in the location, whatever its bearer, or
        /// "" when there is none. Lookup errors are logged and yield "", but a failed load in
        /// getLocationProfilesDoc still reaches the caller, because it runs outside the try.
        /// </summary>
        public string getDefaultLocationProfilePath(Locations enLocation)
        {
            XmlDocument xDoc = getLocationProfilesDoc();
            XmlNode xnNode;
            string strPath = "";

            try
            {
                xnNode = xDoc.SelectSingleNode("//Location[@LocId='"+ enLocation.ToString() + "']/Profile[@IsDefault='True']");
                if (xnNode != null)
                    strPath = xnNode.Attributes.GetNamedItem("Path").Value;
            }
            catch (Exception ex)
            {
                bugHandler.Log(ex, "CyreZo.ProfilesManager");
            }

            return strPath;
        }
        /// <summary>
        /// Same as the overload above, restricted to profiles of the given bearer.
        /// </summary>
        public string getDefaultLocationProfilePath(Locations enLocation, string strBearer)
        {
            XmlDocument xDoc = getLocationProfilesDoc();
            XmlNode xnNode;
            string strPath = "";

            try
            {
                xnNode = xDoc.SelectSingleNode("//Location[@LocId='"+ enLocation.ToString() + "']/Profile[@Bearer='"+ strBearer +"' and @IsDefault='True']");

                if (xnNode != null)
                    strPath = xnNode.Attributes.GetNamedItem("Path").Value;
            }
            catch (Exception ex)
            {
                bugHandler.Log(ex, "CyreZo.ProfilesManager");
            }

            return strPath;
        }
        /// <summary>
        /// True only when the location holds a profile with exactly this Path that is marked
        /// default.
        /// </summary>
        public bool isDefaultLocationProfilePath(Locations enLocation, string strPath)
        {
            XmlDocument xDoc = getLocationProfilesDoc();
            XmlNode xnNode;
            bool blnDefault = false;

            try
            {
                xnNode = xDoc.SelectSingleNode("//Location[@LocId='"+ enLocation.ToString() + "']/Profile[@Path='"+ strPath +"' and @IsDefault='True']");

                if (xnNode != null)
                    blnDefault = true;
            }
            catch (Exception ex)
            {
                bugHandler.Log(ex, "CyreZo.ProfilesManager");
            }

            return blnDefault;
        }
        /// <summary>
        /// blnIsDefault is reset first, so an unknown PId (logged) gives "" and false. If Path is
        /// read but IsDefault fails to parse, the path is still returned, with false.
        /// </summary>
        public string getLocationProfilePath(Locations enLocation, string strId,ref bool blnIsDefault)
        {
            XmlDocument xDoc = getLocationProfilesDoc();
            XmlNode xnNode;
            string strPath = "";
            blnIsDefault = false;

            try
            {
                xnNode = xDoc.SelectSingleNode("//Location[@LocId='"+ enLocation.ToString() + "']/Profile[@PId='"+ strId +"']");
                strPath = xnNode.Attributes.GetNamedItem("Path").Value;
                blnIsDefault = Boolean.Parse(xnNode.Attributes.GetNamedItem("IsDefault").Value.ToString()); 
            }
            catch (Exception ex)
            {
                bugHandler.Log(ex, "CyreZo.ProfilesManager");
            }

            return strPath;
        }
        /// <summary>
        /// Returns "" and logs the error when the location or PId is not found.
        /// </summary>
        public string getLocationProfileBearer(Locations enLocation, string strId)
        {
            XmlDocument xDoc = getLocationProfilesDoc();
            XmlNode xnNode;
            string strBearer = "";

            try
            {
                xnNode = xDoc.SelectSingleNode("//Location[@LocId='"+ enLocation.ToString() + "']/Profile[@PId='"+ strId +"']");
                strBearer = xnNode.Attributes.GetNamedItem("Bearer").Value;
            }
            catch (Exception ex)
            {
                bugHandler.Log(ex, "CyreZo.ProfilesManager");
            }

            return strBearer;
        }
        /// <summary>
        /// Returns one entry per child of the Location, in document order. Cleared slots come back
        /// as "", or as just the separator when blnWithBearer is true. For example, Bearer WLAN,
        /// Path C:\p.xml and separator "|" give "WLAN|C:\p.xml". A missing Location throws.
        /// </summary>
        public string[] getLocationProfiles(Locations enLocation, bool blnWithBearer, string strSeperator)
        {
            string[] strProfilePaths = null;
            XmlDocument xDoc = getLocationProfilesDoc();
            XmlNode xNode;

            XmlNodeList xnlProfiles = xDoc.SelectSingleNode("//Location[@LocId='"+ enLocation.ToString() + "']").ChildNodes;

            if (xnlProfiles != null)
            {
                strProfilePaths = new string[xnlProfiles.Count];
                for (int iCtr = 0; iCtr < xnlProfiles.Count; iCtr++)
                {
                    xNode = xnlProfiles.Item(iCtr);
                    if (!blnWithBearer)
                        strProfilePaths[iCtr] = xNode.Attributes["Path"].Value;
                    else
                        strProfilePaths[iCtr] = xNode.Attributes["Bearer"].Value + strSeperator + xNode.Attributes["Path"].Value;
                }
            }

            return strProfilePaths;

        }
        /// <summary>
        /// Overwrites all three attributes of the slot with this PId in place and ignores an
        /// unknown PId. It neither saves nor clears other defaults; the flags are settled only when
        /// saveLocationProfiles runs.
        /// </summary>
        public void setLocationProfile(Locations enLocation, string strId, string strBearer, string strProfile, bool blnIsDefault)
        {
            XmlDocument xDoc = getLocationProfilesDoc();
            XmlNode xnNode;

            xnNode = xDoc.SelectSingleNode("//Location[@LocId='"+ enLocation.ToString() + "']/Profile[@PId='"+ strId +"']");
            if (xnNode != null)
            {
                xnNode.Attributes["Bearer"].Value = strBearer;
                xnNode.Attributes["Path"].Value = strProfile;
                xnNode.Attributes["IsDefault"].Value = blnIsDefault.ToString();
            }
        }
        /// <summary>
        /// When setting a default, this clears only the first other profile of the same bearer,
        /// then saves; the settling step inside the save handles any further duplicates. The save
        /// runs even when the PId is unknown.
        /// </summary>
        public void setDefaultLocationProfile(Locations enLocation, string strId, bool blnIsDefault)
        {
            XmlDocument xDoc = getLocationProfilesDoc();
            XmlNode xnNode;

            xnNode = xDoc.SelectSingleNode("//Location[@LocId='"+ enLocation.ToString() + "']/Profile[@PId='"+ strId +"']");
            if (xnNode != null)
            {
                xnNode.Attributes["IsDefault"].Value = blnIsDefault.ToString();
                if(blnIsDefault)
                {
                    xnNode = xDoc.SelectSingleNode("//Location[@LocId='"+ enLocation.ToString() + "']/Profile[@PId!='"+ strId +"' and @Bearer='"+ xnNode.Attributes["Bearer"].Value +"']");
                    if (xnNode != null)
                        xnNode.Attributes["IsDefault"].Value = false.ToString();
                }

            }
            this.saveLocationProfiles();
        }

        /// <summary>
        /// Reloads the chosen table from disk, opens each referenced WLAN profile file and compares
        /// its GeneralInformation/SSID text, upper-cased, with strSSID. strSSID itself is not
        /// upper-cased, so only an upper-case argument can match. A missing file or SSID node
        /// throws to the caller.
        /// </summary>
        public bool IsSSIDPreDefined(string strSSID, bool blnInLocProfiles, Type typWLANProfile)
        {
            XmlDocument xdocStp;
            XmlDocument xdoc = null;
            bool blnPreDefined = false;
            
            if (blnInLocProfiles)
            {
                this.loadLocationProfiles();
                xdoc = m_xdocLocProfiles;
                // In the location table only WLAN profiles marked default are checked.
                XmlNodeList xnlNodes = xdoc.SelectNodes("//Profile[@Bearer='WLAN' and @IsDefault='True']");
                for (int iCtr = 0; iCtr < xnlNodes.Count; iCtr++)
                {
                    string strFile = xnlNodes[iCtr].Attributes["Path"].Value;
                    xdocStp = new XmlDocument();
                    xdocStp.XmlResolver = null;
                    xdocStp.Load(strFile);
                    string strProfSSID = xdocStp.SelectSingleNode("//GeneralInformation/SSID").InnerText;
                    if (strProfSSID.ToUpper() == strSSID)
                    {
                        blnPreDefined = true;
                        break;
                    }
                }
            }
            else
            {
                this.loadStandardProfiles();
                xdoc = m_xdocStdProfiles;
                // In the standard table, entries blanked by unsetStdProfile have an empty Path and
                // are skipped.
                XmlNodeList xnlNodes = xdoc.SelectNodes("//Profile[@Bearer='WLAN' and @Path!='']");
                for (int iCtr = 0; iCtr < xnlNodes.Count; iCtr++)
                {
                    string strFile = xnlNodes[iCtr].Attributes["Path"].Value;
                    xdocStp = new XmlDocument();
                    xdocStp.XmlResolver = null;
                    xdocStp.Load(strFile);
                    string strProfSSID = xdocStp.SelectSingleNode("//GeneralInformation/SSID").InnerText;
                    if (strProfSSID.ToUpper() == strSSID)
                    {
                        blnPreDefined = true;
                        break;
                    }
                }
            }
            
            return blnPreDefined;
        }

        #region Standard profiles handling methods
        /// <summary>
        /// Replaces the cached standard table with a fresh read of StdProfiles.xml under the
        /// instance lock, and wraps any failure.
        /// </summary>
        public void loadStandardProfiles()
        {
            try
            {
                Monitor.Enter(this);
                string strPath = Path.Combine(m_strPath,"StdProfiles.xml");
                m_xdocStdProfiles = new XmlDocument();
                m_xdocStdProfiles.XmlResolver = null;
                m_xdocStdProfiles.Load(strPath);
            }
            catch(Exception e)
            {
                throw new ApplicationException("Unable to load standard profiles.", e);
            }
			finally
			{
				Monitor.Exit(this);
			}

        }
        /// <summary>
        /// Writes only if the table was loaded. Any exception during the write is discarded, so
        /// callers get no signal that the save failed.
        /// </summary>
        public void saveStandardProfiles()
        {
            try
            {
                Monitor.Enter(this);
                if (m_xdocStdProfiles!= null)
                    m_xdocStdProfiles.Save(Path.Combine(m_strPath, "StdProfiles.xml"));
            }
            catch{}
			finally
			{
				Monitor.Exit(this);
			}
        }
        /// <summary>
        /// Returns the live cached document, so changes a caller makes to it are seen by every
        /// other method here.
        /// </summary>
        public XmlDocument getStandardProfilesDoc()
        {
            if(m_xdocStdProfiles == null)
                this.loadStandardProfiles();
            return m_xdocStdProfiles;
        }

        /// <summary>
        /// Returns without change when the profile file is not on disk. Otherwise it updates the
        /// first Profile of this bearer, or appends a new one under the root element, then saves;
        /// this keeps one entry per bearer as long as entries are added only here.
        /// </summary>
        public void setStdProfile(string strBearer, string strProfile, string strType)
        {
            XmlDocument xdoc = getStandardProfilesDoc();
            if (!File.Exists(strProfile))
            {
                return;
            }
            try
            {
                XmlNode xn = xdoc.SelectSingleNode("//Profile[@Bearer='" + strBearer + "']");
                if (xn != null)
                {
                    xn.Attributes["Bearer"].Value = strBearer;
                    xn.Attributes["Path"].Value = strProfile;
                    xn.Attributes["ProfType"].Value = strType;
                    this.saveStandardProfiles();
                }
                else
                {
                    XmlElement objElement = xdoc.CreateElement("Profile");
                    objElement.SetAttribute("Bearer", strBearer);
                    objElement.SetAttribute("Path", strProfile);
                    objElement.SetAttribute("ProfType", strType);
                    xdoc.DocumentElement.AppendChild(objElement);
                    this.saveStandardProfiles();
                }
            }
            catch
            {
                throw;
            }
        }
        public void setStdProfile(string strBearer, string strProfile)
        {
            XmlDocument xdoc;
            XmlNode xn;
            XmlElement objElement;
            string strType = "";

            xdoc = getStandardProfilesDoc();
            {
                if (!File.Exists(strProfile))
                {
                    return;
                }
                try
                {
                    xn = xdoc.SelectSingleNode("//Profile[@Bearer='" + strBearer + "']");
                    // ProfType is taken from the folder just above the bearer folder:
                    // C:\R\UserDefined\WLAN\a.xml with bearer WLAN is cut to C:\R\UserDefined. If
                    // \WLAN\ does not occur in the path, LastIndexOf gives -1 and Substring throws
                    // to the caller.
                    strType = strProfile.Substring(0, strProfile.LastIndexOf(Path.DirectorySeparatorChar + strBearer + Path.DirectorySeparatorChar));
                    // Keeps the text after the last separator, giving UserDefined in the example
                    // above.
                    strType = strType.Substring(strType.LastIndexOf(Path.DirectorySeparatorChar) + 1, strType.Length - (strType.LastIndexOf(Path.DirectorySeparatorChar) + 1));
                    if (xn != null)
                    {
                        xn.Attributes["Bearer"].Value = strBearer;
                        xn.Attributes["Path"].Value = strProfile;
                        xn.Attributes["ProfType"].Value = strType;
                        this.saveStandardProfiles();
                    }
                    else
                    {
                        objElement = xdoc.CreateElement("Profile");
                        objElement.SetAttribute("Bearer", strBearer);
                        objElement.SetAttribute("Path", strProfile);
                        objElement.SetAttribute("ProfType", strType);
                        xdoc.DocumentElement.AppendChild(objElement);
                        this.saveStandardProfiles();
                    }
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Blanks Path and ProfType but keeps the element and its Bearer, so setStdProfile later
        /// reuses it. The file must still exist when this is called; otherwise nothing changes.
        /// </summary>
        public void unsetStdProfile(string strBearer, string strProfile)
        {
            XmlDocument xdoc = getStandardProfilesDoc();
            if (!File.Exists(strProfile))
            {
                return;
            }
            try
            {
                XmlNode xn = xdoc.SelectSingleNode("//Profile[@Bearer='" + strBearer + "' and @Path='" + strProfile + "']");
                if (xn != null)
                {
                    xn.Attributes["Path"].Value = "";
                    xn.Attributes["ProfType"].Value = "";
                    this.saveStandardProfiles();
                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Returns "" both when no entry exists for the bearer and when the entry has been unset.
        /// </summary>
        public string getStdProfile(string strBearer)
        {
            string strPath = "";
            XmlDocument xdoc = getStandardProfilesDoc();
            try
            {
                XmlNode xn = xdoc.SelectSingleNode("//Profile[@Bearer='" + strBearer + "']");
                if (xn != null)
                    strPath = xn.Attributes["Path"].Value;
            }
            catch
            {
                throw;
            }
            return strPath;
        }

        /// <summary>
        /// Like the overload above, also returning ProfType through strType; both outputs are ""
        /// when the bearer has no entry.
        /// </summary>
        public string getStdProfile(string strBearer, out string strType)
        {
            string strPath = "";
            strType = "";
            XmlDocument xdoc = getStandardProfilesDoc();
            try
            {
                XmlNode xn = xdoc.SelectSingleNode("//Profile[@Bearer='" + strBearer + "']");
                if (xn != null)
                {
                    strPath = xn.Attributes["Path"].Value;
                    strType = xn.Attributes["ProfType"].Value;
                }
            }
            catch
            {
                throw;
            }
            return strPath;
        }

        /// <summary>
        /// Removes the whole element, so a later setStdProfile appends a fresh one. RemoveChild
        /// expects the entry to be a direct child of the root, as setStdProfile creates it.
        /// </summary>
        public void deleteFromStdProfile(string strBearer)
        {
            XmlDocument xdoc = getStandardProfilesDoc();

            try
            {
                XmlNode xn = xdoc.SelectSingleNode("//Profile[@Bearer='" + strBearer + "']");
                if (xn != null)
                {
                    xdoc.DocumentElement.RemoveChild(xn);
                    this.saveStandardProfiles();
                }
            }
            catch
            {
                throw;
            }
        }		
        #endregion
    }

}
