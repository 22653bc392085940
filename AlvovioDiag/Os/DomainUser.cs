using System;
using System.Security.Principal;

namespace Alvovio.Diag.Os
{
	/// <summary>
	/// Helpers for domain account names.
	/// </summary>
	public static class DomainUser
	{
		/// <summary>
		/// The domain of a user principal name such as "jane@corp.example.com". The account is
		/// looked up so that its NetBIOS domain ("CORP") is returned; when the lookup fails the
		/// part after the '@' ("corp.example.com") is returned instead.
		/// </summary>
		public static string ResolveDomainFromUPN(string userPrincipalName)
		{
			try
			{
				SecurityIdentifier sid = (SecurityIdentifier)new NTAccount(userPrincipalName).Translate(typeof(SecurityIdentifier));
				string account = ((NTAccount)sid.Translate(typeof(NTAccount))).Value;
				int slash = account.IndexOf('\\');
				if (slash > 0)
					return account.Substring(0, slash);
			}
			catch (Exception) { }
			int at = userPrincipalName.IndexOf('@');
			return at >= 0 ? userPrincipalName.Substring(at + 1) : string.Empty;
		}
	}
}
