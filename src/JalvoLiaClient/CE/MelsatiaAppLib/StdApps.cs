/*
 * Defines a serializable application entry holding a key, a name, a location and a group, and a
 * collection of these entries that is saved to and loaded from StdApps.xml in a given folder with
 * XmlSerializer. Add keeps keys unique by checking GetItem first. The indexer setter and Remove
 * work by position and do not check keys. SaveData and LoadData wrap any failure in an
 * ApplicationException.
 */
namespace  CyreZo
{
    using System;
    using System.Collections;
    using System.Xml.Serialization;
    using System.Xml;
    using System.IO;

    /// <summary>
    /// The public fields are the members XmlSerializer writes; the root element is named
    /// StdAppConfig.
    /// </summary>
    [Serializable,XmlRootAttribute(ElementName="StdAppConfig")]
    public class StdAppConfig
    {
        /// <summary>
        /// XmlSerializer needs this parameterless constructor; it fills empty strings and the
        /// Applications group.
        /// </summary>
        public StdAppConfig()
        {
            this.strAppKey="";
            this.strAppName="";
            this.strLocation="";
            this.enAppGroup=StdAppGroup.Applications;
        }
        public StdAppConfig(string strAppKeyArg,string strAppNameArg,string strLocationArg, StdAppGroup enAppGroupArg)
        {
            this.strAppKey=strAppKeyArg;
            this.strAppName=strAppNameArg;
            this.strLocation=strLocationArg;
            this.enAppGroup = enAppGroupArg;
        }

        public String strAppKey;
        public String strAppName;
        public String strLocation;
        public StdAppGroup enAppGroup;
    }
	/// <summary>
	/// Summary description for StdApps.
	/// </summary>
    [Serializable]
    public class StdApps:CollectionBase
    {
        /// <summary>
        /// Linear scan that returns the first entry whose key matches exactly (case-sensitive), or
        /// null when there is none.
        /// </summary>
        public StdAppConfig GetItem(string strKey)
        {
            StdAppConfig objApp = null;
            if (this.List.Count > 0)
            {
                for (int iCtr = 0; iCtr < this.List.Count; iCtr++)
                {
                    if (((StdAppConfig)this.List[iCtr]).strAppKey == strKey)
                    {
                        objApp = (StdAppConfig)this.List[iCtr];
                        break;
                    }
                }
            }
            return objApp;
        }
        
        /// <summary>
        /// The setter replaces by position and can introduce a duplicate key, which Add would have
        /// refused.
        /// </summary>
        public StdAppConfig this[int intIndex]
        {
            get
            {
                return (StdAppConfig)this.List[intIndex];
            }
            set
            {
                this.List[intIndex] = value;
            }
        }

        /// <summary>
        /// Returns the new index, or -1 when the key already exists: adding key "Mail" twice leaves
        /// one entry and returns -1 the second time.
        /// </summary>
        public int Add(StdAppConfig objApp)
        {
            StdAppConfig objAppArg = this.GetItem(objApp.strAppKey);
            if (objAppArg == null)
                return this.List.Add(objApp);
            else
                return -1;
        }

        public void Remove(int index)
        {
            this.List.RemoveAt(index);
        }

        internal static void SaveData(string strPath, StdApps objApps)
        {
            try
            {
                // Creates or overwrites StdApps.xml in the folder, encoded as UTF-8.
                XmlTextWriter textWriter = new XmlTextWriter(Path.Combine(strPath,"StdApps.xml"), System.Text.Encoding.UTF8);
                XmlSerializer xSerialize = new XmlSerializer(objApps.GetType());

                xSerialize.Serialize(textWriter, objApps);
                textWriter.Close();
            }
            catch(Exception e)
            {
                throw new ApplicationException("Unable to save standard applications data.", e);
            }
        }

        internal static StdApps LoadData(string strPath)
        {
            XmlTextReader objXmlTextReader;
            XmlSerializer objXmlSerializer;
            StdApps objXApps = null;
            try
            {
            // The resolver is cleared before the deserializer reads the file, so external
            // resources are not fetched.
            objXmlTextReader = new XmlTextReader(Path.Combine(strPath, "StdApps.xml"));
            objXmlTextReader.XmlResolver = null;
            objXmlSerializer = new XmlSerializer(typeof(StdApps));
            
            objXApps = (StdApps)objXmlSerializer.Deserialize(objXmlTextReader);
            objXmlTextReader.Close();
            }
            catch(Exception e)
            {
                throw new ApplicationException("Unable to load standard applications data.", e);
            }
            return objXApps;
        }
    }
}
