/*
 * Keeps one process-wide Contacts collection and moves it to and from a Contacts.zbn file in the
 * folder set through PathOfContacts. The single instance is created on first use of the class. Set
 * PathOfContacts before loading or saving, because an empty path resolves against the current
 * working directory. LoadContacts replaces the collection, so references taken earlier from
 * CyreZoContacts still point to the old one.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

/* 
 * Handles saving and loading of the contacts object.
 */

namespace CyreZo
{
    public class ZMContactsHandler
    {
        private static readonly ZMContactsHandler instance = new ZMContactsHandler();
        private Contacts colContacts;
        private string pathOfData;

        private ZMContactsHandler() 
        { 
            colContacts = new Contacts();
            pathOfData = "";
        }

        public static ZMContactsHandler Instance 
        { 
            get 
            { 
                return instance; 
            } 
        }
      
        public string PathOfContacts 
        {
            set 
            { 
                pathOfData = value; 
            }
            get 
            {
                return pathOfData; 
            }
        }

        public Contacts CyreZoContacts
        {
            get
            {
                return colContacts; 
            }
        }

        internal void LoadContacts()
        {
            IFormatter objBinFormatter;
            Stream objStream = null;
            try
            {
                // A missing file is not an error; the current collection, which is empty at start,
                // is kept.
                if (File.Exists(Path.Combine(pathOfData,"Contacts.zbn")))
                {
                    objBinFormatter = new BinaryFormatter();
                    objBinFormatter.Binder = new DataFileBinder();
                    // FileShare.None makes this open fail while another handle holds the file, and
                    // the failure is rethrown as ApplicationException.
                    objStream = new FileStream(Path.Combine(pathOfData,"Contacts.zbn"), FileMode.Open, FileAccess.Read, FileShare.None);
                    colContacts = (Contacts)objBinFormatter.Deserialize(objStream);
                }
            }
            catch (Exception objException)
            {
                // Resetting before rethrowing leaves callers with an empty collection instead of
                // the previous one.
                colContacts = new Contacts();
                throw new ApplicationException("Unable to retrieve contacts.",objException);
            }
            finally
            {
                if (objStream != null)
                    objStream.Close();
            }
        }

        internal void SaveContacts()
        {
            IFormatter objBinFormatter;
            Stream objStream = null;
            try
            {
                objBinFormatter = new BinaryFormatter();
                // FileMode.Create truncates an existing file before writing.
                objStream = new FileStream(Path.Combine(pathOfData,"Contacts.zbn"), FileMode.Create, FileAccess.Write, FileShare.None);
                objBinFormatter.Serialize(objStream, colContacts); 
            }
            catch (Exception objException)
            {
                throw new ApplicationException("Unable to save contacts.", objException);
            }
            finally
            {
                if (objStream != null)
                    objStream.Close();
            }
        }

        /// <summary>
        /// Calls Clear on the current collection when there is one; the path setting stays as it
        /// was.
        /// </summary>
        internal void Cleanup()
        {
            try
            {
                if (colContacts != null)
                    colContacts.Clear();
            }
            catch (Exception objException) 
            {
                throw new ApplicationException("Unable to cleanup contacts.", objException);
            }               
        }
    }
}
