using System;
using System.Collections;

namespace CyreZo
{
	/// <summary>
	/// The user's contacts, kept by ZMContactsHandler in Contacts.zbn.
	/// </summary>
	[Serializable]
	public class Contacts : ArrayList { }

	[Serializable]
	public class Contact
	{
		public string Name;
		public string Number;
	}
}
