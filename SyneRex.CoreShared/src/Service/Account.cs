/*
 * Username with a dictionary of named string values, serialized to JSON by the account store;
 * Cookies is never assigned.
 */
using System.Collections.Generic;
using System.Net;

namespace SyneRex.CoreShared.Service
{
	public class Account
	{
		public Account(string username, Dictionary<string, string> properties)
		{
			Username = username;
			Properties = properties;
		}

		public virtual string Username { get; set; }

		public virtual Dictionary<string, string> Properties { get; }

		public virtual CookieContainer Cookies { get; }
	}
}
