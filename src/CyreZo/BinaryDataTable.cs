/*
 * Wraps a DataTable so it can be written to disk and read back with BinaryFormatter, optionally
 * through AES, and fills plain tables from SQL Server. initSecurity must run before any encrypted
 * Save or Load, because it sets the static key and IV that both use. The IV is the encoded
 * init-vector string itself, and the key is 16 bytes from PasswordDeriveBytes. Custom
 * serialization stores column names, type names and row item arrays, and the serialization
 * constructor replays them into a fresh table. The two database readers share the static
 * DBConString, and getDistinctValues counts its calls in shared static state.
 */
using System;
using System.Data;
using System.Collections;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace CyreZo
{
    [Serializable()]
    public class BinaryDataTable : DataTable, ISerializable
    {
        private const int INT_ITERATIONS = 2;
        private const string STR_DEFAULT_HASH_ALGORITHM = "SHA1"; //--PasswordDeriveBytes uses "SHA1" by default
        /// <summary>
        /// Key size in bits; generateKeyIV_SHA1 asks for INT_KEYSIZE / 8 = 16 bytes, which is an
        /// AES-128 key.
        /// </summary>
        private const int INT_KEYSIZE=128;
        /// <summary>
        /// The key and IV are shared by every caller and thread, and they stay null until
        /// initSecurity succeeds. Save and Load pass them to Aes unchanged.
        /// </summary>
        private static byte[] m_bytarrKey;
        private static byte[] m_bytarrIV;
        /// <summary>
        /// Compared by type name, not by instance, in strToByteArray and generateKeyIV_SHA1. Any
        /// type other than the ASCII, Unicode or UTF8 encoding types falls back to ASCII.
        /// </summary>
        private static Type m_objEncoding = Encoding.UTF8.GetType(); //--Type of encoding to use.

        /// <summary>
        /// m_intCallers counts getDistinctValues calls. m_intMaxCallers is read only by its
        /// property, and setting it to 0 also resets m_intCallers.
        /// </summary>
        private static int m_intCallers, m_intMaxCallers=0;
        private static string m_strDBConString = "";
        /// <summary>
        /// Name of the source that getLatestCloudDB selects from; it is concatenated into the SQL
        /// text, so it must match the name pattern checked there.
        /// </summary>
        private static string m_strCloudSP = "dbo.getAllCloudLocs()";
        private static byte[] strToByteArray(string strSource)
        {
            byte[] bytarrResult = new byte[] { };
            // Type names are compared as strings, so only the exact ASCIIEncoding, UnicodeEncoding
            // or UTF8Encoding types are matched. On the ASCII path, characters above 0x7F become
            // '?'.
            if (m_objEncoding.ToString() == Encoding.ASCII.GetType().ToString())
                bytarrResult = (new ASCIIEncoding()).GetBytes(strSource);
            else if (m_objEncoding.ToString() == Encoding.Unicode.GetType().ToString())
                bytarrResult = (new UnicodeEncoding()).GetBytes(strSource);
            else if (m_objEncoding.ToString() == Encoding.UTF8.GetType().ToString())
                bytarrResult = (new UTF8Encoding()).GetBytes(strSource);
            else
                bytarrResult = (new ASCIIEncoding()).GetBytes(strSource); //--DEFAULT_ENCODING = ASCII
            return bytarrResult;
        }
        /// <summary>
        /// The length checks count characters and set only a lower bound: 16 for ASCII, UTF8 and
        /// the default, and 8 for Unicode, where 8 chars at 2 bytes each give 16 bytes. Longer
        /// strings pass the check.
        /// </summary>
        private static byte[] generateKeyIV_SHA1(string strInitVector, string strSaltValue, string strSource, out byte[] bytarrIV)
        {
            if (m_objEncoding == null)
                throw new ApplicationException("Encoding not specified.");
            if (m_objEncoding.ToString() == Encoding.ASCII.GetType().ToString())
            {
                if (strInitVector.Length < 16)
                    throw new ApplicationException("Invalid key size. Must be = 16 bytes.");
            }
            else if (m_objEncoding.ToString() == Encoding.Unicode.GetType().ToString())
            {
                if (strInitVector.Length < 8)
                    throw new ApplicationException("Invalid key size. Must be = 8 bytes.");
            }
            else if (m_objEncoding.ToString() == Encoding.UTF8.GetType().ToString())
            {
                if (strInitVector.Length < 16)
                    throw new ApplicationException("Invalid key size. Must be = 16 bytes.");
            }
            else
            {
                if (strInitVector.Length < 16) //--Default must be ASCII
                    throw new ApplicationException("Invalid key size. Must be = 16 bytes.");
            }
            // The IV is the whole encoded string and is not derived. For example, a 16-char ASCII
            // string gives the 16-byte block size that AES needs, so in practice the string must
            // encode to exactly 16 bytes.
            bytarrIV = strToByteArray(strInitVector);
            byte[] bytarrSaltValue = strToByteArray(strSaltValue);
            byte[] bytarrKey;
            // Derives the key from strSource, the salt bytes, SHA1 and INT_ITERATIONS rounds. The
            // same three inputs always give the same key, which lets Load decrypt a file that Save
            // wrote in another run.
            PasswordDeriveBytes objKey = new PasswordDeriveBytes(strSource, bytarrSaltValue, STR_DEFAULT_HASH_ALGORITHM, INT_ITERATIONS);
            bytarrKey = objKey.GetBytes(INT_KEYSIZE / 8);
            return bytarrKey;
        }
        public static string CloudSP
        {
          get{ return m_strCloudSP; }
          set
          {
            m_strCloudSP = value;
          }
        }
        public static string DBConString
        {
            get { return m_strDBConString; }
            set
            {
                m_strDBConString = value;
            }
        }
        public static int MaxCallers
        {
            get { return m_intMaxCallers; }
            set
            {
                m_intMaxCallers = value;
                if (m_intMaxCallers == 0) //--Indicates fresh list
                    m_intCallers = 0;
            }
        }
        public static int CurrentCallers
        {
            get { return m_intCallers; }
        }
        /// <summary>
        /// Controls how both the init vector and the salt become bytes. Set it before initSecurity,
        /// and keep the value that was in use when a file was encrypted.
        /// </summary>
        public static Type SecurityEncoding
        {
            get { return m_objEncoding; }
            set
            {
                m_objEncoding = value;
            }
        }
        public BinaryDataTable() : base() { }
        public BinaryDataTable(string strName) : base(strName) { }
        /// <summary>
        /// Reads the three lists that GetObjectData writes and rebuilds the table in order: columns
        /// first, with types resolved from their full names, then rows. AcceptChanges then leaves
        /// every row Unchanged instead of Added.
        /// </summary>
        protected BinaryDataTable(SerializationInfo info, StreamingContext context) : base()
        {
            ArrayList columns = (ArrayList)info.GetValue("BDTCLMN", typeof(ArrayList));
            ArrayList types = (ArrayList)info.GetValue("BDTCLMT", typeof(ArrayList));
            ArrayList rows = (ArrayList)info.GetValue("BDTR", typeof(ArrayList)); //--To hold the rows.
            for (int i = 0; i < columns.Count; i++)
            {    //--Add columns to datatable.
                this.Columns.Add(columns[i].ToString(), Type.GetType(types[i].ToString()));
            }
            for (int i = 0; i < rows.Count; i++)
            {    //--Add each collection of values to datarow, and then add datarow into row collection of the datatable.
                // Each entry is an object[] matched to the columns by position, so its length and
                // order must agree with the column list.
                this.Rows.Add((object[])rows[i]);
            }
            this.AcceptChanges();
        }
        /// <summary>
        /// Writes only column names, type full names and row values. The table name, constraints,
        /// keys and row states are not kept.
        /// </summary>
        void System.Runtime.Serialization.ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            var columns = new ArrayList();
            var types = new ArrayList();
            var rows = new ArrayList(); //--To hold the rows.
            foreach (DataColumn objColumn in this.Columns)
            {
                columns.Add(objColumn.ColumnName);
                types.Add(objColumn.DataType.FullName);
            }
            foreach (DataRow objRow in this.Rows)
            {
                rows.Add(objRow.ItemArray);
            }
            info.AddValue("BDTCLMN", columns);
            info.AddValue("BDTCLMT", types);
            info.AddValue("BDTR", rows);
        }
        /// <summary>
        /// Replaces the shared key and IV for every caller. Any failure, such as a too-short init
        /// vector, is wrapped in ApplicationException.
        /// </summary>
        public static void initSecurity(string strInitVector, string strSaltValue, string strSource)
        {
            try
            {
                m_bytarrKey = generateKeyIV_SHA1(strInitVector, strSaltValue, strSource, out m_bytarrIV);
            }
            catch (Exception objException)
            {
                throw new ApplicationException("Unable to generate keys.", objException);
            }
        }
        public static void Save(BinaryDataTable objBDT, string strPath, bool blnEncrypt)
        {
            BinaryFormatter objBF;
            StreamWriter objSW = null;
            try
            {
                objBF = new BinaryFormatter();
                objSW = new StreamWriter(strPath);
                // With blnEncrypt, the formatter writes into a CryptoStream over the file's base
                // stream. The StreamWriter itself is never written to; it only opens the file and
                // later closes it.
                Stream objStream = blnEncrypt ? new CryptoStream(objSW.BaseStream, Aes.Create().CreateEncryptor(m_bytarrKey, m_bytarrIV), CryptoStreamMode.Write) : objSW.BaseStream;
                objBF.Serialize(objStream, objBDT);
                (objStream as CryptoStream)?.FlushFinalBlock(); //--Write the final block before the file is closed.
            }
            catch (Exception objException)
            {
                throw new ApplicationException("Unable to save datatable.", objException);
            }
            finally
            {
                // Closing the writer closes the base file stream. The CryptoStream is not disposed
                // on its own, so the FlushFinalBlock call above is what writes the padded last
                // block.
                objSW?.Close();
            }
        }
        public static BinaryDataTable Load(string strPath, bool blnDecrypt)
        {
            BinaryDataTable objBDT=null;
            BinaryFormatter objBF;
            StreamReader objSR = null;
            try
            {
                objBF = new BinaryFormatter();
                // During Deserialize, the formatter asks the binder to map each serialized type
                // name to a Type.
                objBF.Binder = new DataFileBinder();
                objSR = new StreamReader(strPath);
                // Decryption needs the key and IV that were current when the file was saved. A
                // mismatch shows up as a cryptographic or formatter exception, which is rethrown
                // as ApplicationException.
                Stream objStream = blnDecrypt ? new CryptoStream(objSR.BaseStream, Aes.Create().CreateDecryptor(m_bytarrKey, m_bytarrIV), CryptoStreamMode.Read) : objSR.BaseStream;
                // The cast throws if the file's root object is any other type.
                objBDT = (BinaryDataTable)objBF.Deserialize(objStream);
            }
            catch (Exception objException)
            {
                throw new ApplicationException("Unable to load datatable.", objException);
            }
            finally
            {
                objSR?.Close();
            }
            return objBDT;
        }
        /// <summary>
        /// Copies the schema and values but not the row states. Each copied row stays Added in the
        /// new table, and each column type is resolved again from its full name.
        /// </summary>
        public static BinaryDataTable getBinaryDataTable(DataTable objDT)
        {
            BinaryDataTable objBD = new BinaryDataTable();
            DataRow objRow2;
            foreach (DataColumn objColumn in objDT.Columns)
            {
                objBD.Columns.Add(new DataColumn(objColumn.ColumnName, Type.GetType(objColumn.DataType.FullName)));
            }
            foreach (DataRow objRow in objDT.Rows)
            {
                objRow2 = objBD.NewRow();
                objRow2.ItemArray = objRow.ItemArray;
                objBD.Rows.Add(objRow2); //--Add each datarow into datatable.
            }
            return objBD;
        }
        /// <summary>
        /// Opens a new connection per call and returns the first table of the result. The finally
        /// block closes and disposes the connection, adapter and command even when Open or Fill
        /// throws.
        /// </summary>
        public static DataTable getLatestWiFiDB()
        {
            SqlConnection objSCon=null;
            SqlCommand objSC;
            SqlDataAdapter objSDA = null;
            DataSet objDS;
            DataTable objTBL = null;
            objSDA = null;
            objSC = null;
            try
            {
                objSCon = new SqlConnection(m_strDBConString);
                objSCon.Open();
                objSC = new SqlCommand("select * from dbo.getAllWiFiLocs()", objSCon);
                objSDA = new SqlDataAdapter(objSC);
                objDS = new DataSet();
                objSDA.Fill(objDS);
                objTBL = objDS.Tables[0];
            }
            catch (Exception objException)
            {
                throw new ApplicationException("Unable to retrieve latest wifi database." , objException);
            }
            finally
            {
                if (objSCon != null)
                    objSCon.Close();
                if (objSDA != null)
                    objSDA.Dispose();
                if (objSC != null)
                    objSC.Dispose();
                if (objSCon != null)
                    objSCon.Dispose();
            }
            return objTBL;
        }
        /// <summary>
        /// Fetches all latest cloud streaming locations using
        /// the database wrapper named by CloudSP.
        /// </summary>        
        /// <returns>
        /// Returns a DataTable holding the fetched locations.
        /// </returns>
        /// <exception cref="System.ApplicationException">
        /// Throws an exception of type Application exception with
        /// a InnerException reference to original exception that
        /// was caused by an unexpected error during the process of
        /// fetching latest database.
        /// </exception>
        public static DataTable getLatestCloudDB()
        {
            SqlConnection objSCon = null;
            SqlCommand objSC;
            SqlDataAdapter objSDA;
            DataSet objDS;
            DataTable objTBL = null;
            objSDA = null;
            objSC = null;
            try
            {
                objSCon = new SqlConnection(m_strDBConString);
                objSCon.Open();
                // The check runs after the connection opens. It allows word characters, dots and
                // square brackets with an optional trailing "()", so the default
                // dbo.getAllCloudLocs() passes. A null or empty name, or one with spaces, quotes
                // or semicolons, is rejected before the SQL text is built.
                if (!Regex.IsMatch(m_strCloudSP ?? "", @"^[\w\.\[\]]+(\(\))?$"))
                    throw new ArgumentException("Invalid cloud source name.");
                objSC = new SqlCommand("select * from " + m_strCloudSP, objSCon);
                objSDA = new SqlDataAdapter(objSC);
                objDS = new DataSet();
                objSDA.Fill(objDS);
                objTBL = objDS.Tables[0];
            }
            catch (Exception objException)
            {
                throw new ApplicationException("Unable to retrieve latest cloud database.", objException);
            }
            finally
            {
                if (objSCon != null)
                    objSCon.Close();
                if (objSDA != null)
                    objSDA.Dispose();
                if (objSC != null)
                    objSC.Dispose();
                if (objSCon != null)
                    objSCon.Dispose();
            }
            return objTBL;
        }
        /// <summary>
        /// Returns entries keyed "key-value" whose value is the chosen value text. For example, key
        /// "NY" with an empty first value and "New York" in the second gives the entry "NY-New
        /// York" → "New York".
        /// </summary>
        public static Hashtable getDistinctValues(BinaryDataTable objBDT, string strKeyColName, string strValColName1, string strValColName2, out string strKeyCol, out string strValCol1, out string strValCol2)
        {
            Hashtable objValues = new Hashtable();
            strKeyCol = strKeyColName;
            strValCol1 = strValColName1;
            strValCol2 = strValColName2;
            try
            {
                for (int i = 0; i < objBDT.Rows.Count; i++)
                {
                    if (!objValues.ContainsKey(objBDT.Rows[i][strKeyCol].ToString()))
                    {
                        string strKey = objBDT.Rows[i][strKeyCol].ToString();
                        string strValue;
                        // When a second value column is named, an empty first value falls back to
                        // it. DBNull converts to an empty string, so null cells count as empty
                        // too.
                        if (strValColName2 != string.Empty)
                        {
                            if (objBDT.Rows[i][strValCol1].ToString() == string.Empty)
                            {
                                strValue = objBDT.Rows[i][strValCol2].ToString();
                            }
                            else
                            { 
                                strValue = objBDT.Rows[i][strValCol1].ToString();
                            }
                        }
                        else
                        {
                            strValue = objBDT.Rows[i][strValCol1].ToString();
                        }
                        // A row adds nothing when its key text or the chosen value is empty, and a
                        // repeated key-value pair is added only once.
                        if ((strKey != string.Empty) && (strValue != string.Empty))
                        {
                            if (!objValues.ContainsKey(strKey + "-" + strValue))
                            {
                                objValues.Add(strKey + "-" + strValue, strValue);
                            }
                        }
                    }
                }
            }
            catch (Exception objException)
            {
                // The key column name is saved for the message before the out parameters are
                // cleared, so callers see empty names after a failure.
                string strMsg = strKeyCol;
                strValCol1 = strValCol2 = strKeyCol = "";
                throw new ApplicationException("Unable to retrieve distinct values. " + strMsg, objException);
            }
            finally
            {
                // Because this runs in finally, the count goes up on success and on failure. The
                // lock object is the single shared Int32 Type, so every caller locks the same
                // object.
                Monitor.Enter(m_intCallers.GetType()); //--Since ints are weirdly marshalled, we need locking on the reference as well.
                try
                {
                    m_intCallers++;
                }
                finally
                {
                    Monitor.Exit(m_intCallers.GetType());
                }
            }
            return objValues;
        }
    }
    /// <summary>
    /// Holds six Hashtables, each created empty by the constructor, so none starts null. The fields
    /// are public and writable.
    /// </summary>
    public class WiFiUniqueValuesType
    {
        public Hashtable States;
        public Hashtable Locations;
        public Hashtable Cities;
        public Hashtable Countries;
        public Hashtable Providers;
        public Hashtable LocTypes;
        public WiFiUniqueValuesType():base()
        {
            States = new Hashtable();
            Locations = new Hashtable();
            Cities = new Hashtable();
            Countries = new Hashtable();
            Providers = new Hashtable();
            LocTypes = new Hashtable();
        }
    }
}
