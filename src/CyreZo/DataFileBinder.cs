using System;
using System.Collections;
using System.Globalization;
using System.Runtime.Serialization;

namespace CyreZo
{
    /// <summary>
    /// Lets the binary formatter build only the types that the .zbn files and
    /// BinaryDataTable files hold; any other type in a file is refused.
    /// </summary>
    internal sealed class DataFileBinder : SerializationBinder
    {
        /// <summary>
        /// Nested SortedList types and UnitySerializationHolder are not public, so they are looked
        /// up by name.
        /// </summary>
        private static readonly Type[] allowedTypes = new Type[] {
            typeof(Preferences), typeof(MelsatiaPrefs), typeof(HibernatePrefs), typeof(PowerMgmtPrefs), typeof(UserCredentials),
            typeof(ToolkitPreferences), typeof(AutoUpdateInfo), typeof(PrefFrequency),
            typeof(ProfPriorities), typeof(ProfPriority), typeof(Comparer), typeof(CompareInfo),
            typeof(Contacts), typeof(Contact),
            typeof(BinaryDataTable), typeof(ArrayList), typeof(Guid), typeof(DateTimeOffset),
            typeof(SortedList).Assembly.GetType("System.Collections.SortedList+KeyList"), //--Kept by a list whose Keys were read.
            typeof(SortedList).Assembly.GetType("System.Collections.SortedList+ValueList"), //--Kept by a list whose Values were read.
            typeof(object).Assembly.GetType("System.UnitySerializationHolder") //--Holds DBNull.
        };

        public override Type BindToType(string assemblyName, string typeName)
        {
            // Only the full type name is compared; the assembly name in the file is ignored.
            foreach (Type objType in allowedTypes)
            {
                if (objType.FullName == typeName)
                    return objType;
            }
            // Throwing stops the whole read; Preferences.LoadData wraps this in
            // ApplicationException.
            throw new SerializationException("Type not allowed in a data file: " + typeName);
        }
    }
}
