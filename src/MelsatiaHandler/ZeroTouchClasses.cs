/*
 * Declares three enums with explicitly numbered members and a serializable struct grouping site,
 * mail server, address, message and login strings.
 */
using System;

namespace CyreZo
{
    /// <summary>
    /// Explicit values fix each member's integer, so reordering members leaves stored values
    /// unchanged.
    /// </summary>
    public enum PowerMgmtPrefs{ AllowHibernateStandby = 0, PreventHibernateStandby = 1 };
    public enum PrefFrequency { Daily = 0, Weekly =1, Monthly = 2 };
    public enum StdAppGroup { None = 0, Applications = 1, Messaging = 2 }
    /// <summary>
    /// Lets runtime serializers include every public field, Password included.
    /// </summary>
    [Serializable()]
    internal struct UserCredentials
    {
        public string SiteAddress;
        public string SMTPServer;
        public string EmailAddress;
        public string SupportLogsEmailAddress;
        public string EmailFrom;
        public string EmailSubject;
        public string EmailBody;
        public string UserName;
        public string Password;
    }
}
