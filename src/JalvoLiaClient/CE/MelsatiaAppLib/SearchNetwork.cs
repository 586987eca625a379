namespace  CyreZo
{
    using System;
    using System.IO;
    using System.Xml;
    using System.Text.RegularExpressions;

    /// <summary>
	/// This class is used to search the network for the operator name.
	/// </summary>
	public class SearchNetwork
	{
        private XmlDocument xmlDocNetwork;
        internal SearchNetwork()
        {

        }

        internal void LoadData(string pathOfData)
        {
            try
            {
                if (xmlDocNetwork == null)
                {
                    xmlDocNetwork = new XmlDocument();
                    xmlDocNetwork.XmlResolver = null;
                    xmlDocNetwork.Load(Path.Combine(pathOfData, "MNCMCC.xml"));
                }
            }
            catch (Exception e)
            {
                throw new ApplicationException("Unable to retrieve searchnetwork data.", e);
            }
        }


        internal void UnloadData()
        {
            xmlDocNetwork = null;
        }

        /// <summary>
        /// Return the name of the network for the MNC and MCC passed as arguments.
        /// If no name is found, then the Passed MNCMCC is returned.
        /// </summary>
        /// <param name="strMNCMCC">MNC and MCC as one number, the first three digits being the MNC, es. 01012</param>
        /// <param name="bIncludeSpaces">If true then spaces are included in the name.</param>
        /// <returns></returns>
        public String GetNetworkName(String strMNCMCC, Boolean bIncludeSpaces)
        {
            XmlNode xn;
            string strXPath = "";
            string strMNC = "";
            string strMCC = "";
            String strNetworkName = "";

            strMNCMCC = strMNCMCC.Replace("\"","").Trim();
            if (strMNCMCC != string.Empty)
            {
                if ( IsNumaric(strMNCMCC))
                {
                    try
                    {
                        //check if the document object is not null
                        if (xmlDocNetwork == null)
                            throw new ApplicationException("Search network file not loaded.");
                        if (strMNCMCC.Length > 0 && strMNCMCC.Length <= 3)
                        {
                            strMNC = strMNCMCC.Substring(0, strMNCMCC.Length);
                            strMCC = "";
                        }
                        else if (strMNCMCC.Length >= 3 && strMNCMCC.Length <= 5)
                        {
                            strMNC = strMNCMCC.Substring(0, 3);
                            strMCC = strMNCMCC.Substring(3, strMNCMCC.Length - 3);
                        }
                        else
                            strMNC = strMNCMCC;
						
                        strXPath = @"//MNCMCC//Network[@MNC='"+ strMNC +"' and @MCC='"+ strMCC +"']";
                        xn = xmlDocNetwork.SelectSingleNode(strXPath);
                        if (xn != null)
                            strNetworkName = xn.Attributes[0].Value.ToString();
                        else
                            strNetworkName = strMNCMCC;

                    }
                    catch
                    {
                        return strMNCMCC;
                    }
                }
                else
                    strNetworkName = strMNCMCC;
            }

            //separate all the characters with space.
            if (bIncludeSpaces)
                strNetworkName = Regex.Replace(strNetworkName, @"(\w|\W)", @"$1 ") + "    ";

            return strNetworkName;
        }

        private bool IsNumaric(string strValue)
        {
            bool blnIsNumaric = false;

            try
            {
                Convert.ToDouble(strValue);
                blnIsNumaric = true;
            }
            catch{}

            return  blnIsNumaric;
        }
	}
}
