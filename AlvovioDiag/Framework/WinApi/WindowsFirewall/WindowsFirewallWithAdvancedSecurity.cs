using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;


namespace Alvovio.Diag.Framework.WinApi.WindowsFirewall
{
	/// <summary>
	/// Creates the firewall COM objects by CLSID and repairs interface GUID arrays whose entries
	/// come back shifted by eight bytes.
	/// </summary>
	public class WindowsFirewallWithAdvancedSecurity
	{
		/// <summary>
		/// CLSID_NetFwRule
		/// </summary>
		private static Guid CLSID_NetFwRule = new Guid("2C5BC43E-3369-4C33-AB0C-BE9469677AF4");
		
		
		/// <summary>
		/// CLSID_NetFwOpenPort
		/// </summary>
		private static Guid CLSID_NetFwOpenPort	= new Guid("0CA545C6-37AD-4A6C-BF92-9F7610067EF5");
		
		
		/// <summary>
		/// CLSID_NetFwAuthorizedApplication
		/// </summary>
		private static Guid CLSID_NetFwAuthorizedApplication = new Guid("EC9846B3-2762-4A6B-A214-6ACB603462D2");
		
		
		/// <summary>
		/// CLSID_NetFwPolicy2
		/// </summary>
		private static Guid CLSID_NetFwPolicy2 = new Guid("E2B3C97F-6AE1-41AC-817A-F6F92166D7DD");
		
		
		/// <summary>
		/// CLSID_NetFwProduct
		/// </summary>
		private static Guid CLSID_NetFwProduct = new Guid("9D745ED8-C514-4D1D-BF42-751FED2D5AC7");
		
		
		/// <summary>
		/// CLSID_NetFwProducts
		/// </summary>
		private static Guid CLSID_NetFwProducts = new Guid("CC19079B-8272-4D73-BB70-CDB533527B61");
		
		
		/// <summary>
		/// CLSID_NetFwMgr
		/// </summary>
		private static Guid CLSID_NetFwMgr = new Guid("304CE942-6E39-40D8-943A-B913C40C9CD4");
		
	
		/// <summary>
		/// This object allows us to get the current settings of windows firewall
		/// </summary>
		/// <returns></returns>
		public static V2.INetFwPolicy2 GetInstance()
		{
			// Each call makes a new COM object. The cast throws InvalidCastException if the
			// created object does not expose V2.INetFwPolicy2.
			System.Type type = System.Type.GetTypeFromCLSID(CLSID_NetFwPolicy2);
			return (V2.INetFwPolicy2)Activator.CreateInstance(type);
		}


		/// <summary>
		/// A container object specifically for Firewall and NAT products.
		/// </summary>
		/// <returns></returns>
		public static V2.INetFwProducts GetProducts()
		{
			System.Type type = System.Type.GetTypeFromCLSID(CLSID_NetFwProducts);
			return (V2.INetFwProducts)Activator.CreateInstance(type);
		}

		#region Fix for GetAdapterAddressByDevice() bug in Vista and above

		//Bug override for Vista and Win7!
		//Prior to Vista the Win API call was used to obtain this stuff.
		//If the win api calls produces garbage do not call it, just use the .NET wrapper - avoid the pain.

		/// <summary>
		/// Gets a list of all the present network interface GUIDs
		/// </summary>
		/// <returns></returns>
		static List<string> GetInterfaceGuids()
		{
			// These Ids are later compared as exact, case-sensitive strings, so an entry counts as
			// present only if it has the same form as NetworkInterface.Id.
			List<string> valid_guids = new List<string>();
			foreach (NetworkInterface n in NetworkInterface.GetAllNetworkInterfaces())
			{
				//this is a list of all available guids
				valid_guids.Add(n.Id);
			}
			return valid_guids;
		}


		/// <summary>
		/// Checks the first interface within the array to determine if it is corrupted
		/// </summary>
		/// <param name="interface_guid"></param>
		/// <param name="valid_guids"></param>
		/// <returns></returns>
		static bool InterfaceGuidIsInvalid(string interface_guid, List<string> valid_guids)
		{
			// Throws on a null or malformed entry. Bytes 4 to 7 of ToByteArray are the second and
			// third groups, so this flags text like "{XXXXXXXX-0000-0000-...}" that no present
			// interface owns.
			Guid guid = new Guid(interface_guid);
			byte[] b = guid.ToByteArray();
			return b[4] == 0 && b[5] == 0 && b[6] == 0 && b[7] == 0 && !valid_guids.Contains(interface_guid);
		}


		/// <summary>
		/// Fixes the corrupted (last part scrambled) interface guid caused by this Win32.GetAdapterAddressesByDevice Win7x64 bug!
		/// </summary>
		/// <param name="first_part"></param>
		/// <param name="last_part"></param>
		/// <returns></returns>
		static string FixInterfaceGuid(string first_part, string last_part)
		{
			//http://support.microsoft.com/kb/2662261
			
			//result
			//{798A875D-B419-49E5-0000-000000000003}
			//{652DF51C-9D48-4FE3-0000-000000000000}	

			Guid first_guid = new Guid(first_part);
			// Each real GUID straddles two entries: its 16 raw bytes are bytes 8..15 of this entry
			// followed by bytes 0..7 of the next. For example, bytes 11 22 33 44 55 66 77 88 give
			// the leading text "{44332211-6655-8877-", because ToByteArray stores the first three
			// groups little-endian.
			byte[] first_array = first_guid.ToByteArray();
			
			Guid last_guid = new Guid(last_part);
			byte[] last_array = last_guid.ToByteArray();

			byte[] result = new byte[]
				{
					first_array[8], first_array[9], first_array[10], first_array[11], first_array[12], first_array[13], first_array[14], first_array[15],
					last_array[0], last_array[1], last_array[2], last_array[3], last_array[4], last_array[5], last_array[6], last_array[7]
				};
			// Guid.ToString() gives lowercase hex without braces, so both are added here.
			return "{" + (new Guid(result)).ToString().ToUpperInvariant() + "}";
		}		
		
		
		/// <summary>
		/// Fixes the corrupted (last part scrambled) interface guid caused by this Win32.GetAdapterAddressesByDevice Win7x64 bug!
		/// This overload will match the prefix with the interfaces retreived from .NET and replace the suffix with the correct
		/// guid suffix.
		/// </summary>
		/// <param name="first_part"></param>
		/// <param name="valid_guids"></param>
		/// <returns></returns>
		static string FixInterfaceGuid(string first_part, List<string> valid_guids)
		{
			//http://support.microsoft.com/kb/2662261
			Guid first_guid = new Guid(first_part);
			byte[] first_array = first_guid.ToByteArray();
			
			//only the first part can be used to identify it, so we take that much and compare
			byte[] o = new byte[]
			{
				first_array[8], first_array[9], first_array[10], first_array[11],
				first_array[12], first_array[13], first_array[14], first_array[15],
				0, 0, 0, 0, 0, 0, 0, 0
			};
			// The zero-filled second half is unknown, so only the first three groups are kept. "{"
			// plus 8+1+4+1+4+1 characters is 20, e.g. "{44332211-6655-8877-".
			string interface_part = "{" + (new Guid(o)).ToString();
			interface_part = interface_part.Substring(0, 20).ToUpperInvariant();
			// The first interface whose Id starts with the prefix wins, and StartsWith is
			// case-sensitive.
			foreach (string guid in valid_guids)
			{
				if (guid.StartsWith(interface_part))
				{
					return guid;
				}
			}

			return interface_part; //if we can't find anything much we can do, just return so we can do a firewall call and not bottom out
		}



		/// <summary>
		/// Checks a array of interfaces to see if they are not null and if they are valid (guid)
		/// and if they have 00000000 in the suffix (to indicate fix (valid) is required
		/// If these conditions are met it will join the arrays like so:
		/// [00][01][02][00][00][00][00][00]
		/// [10][11][12][13][14][15][16][17]
		/// will become
		/// [10][11][12][13][14][15][16][17]
		/// 
		/// Also, only the first node need be checked, since if the guid is corrupt the second
		/// will be too, always.
		/// </summary>
		/// <param name="interfaces"></param>
		public static void FixInterfaceArrayBugWin7x64(string[] interfaces)
		{
			// A null or empty array is left alone. Otherwise the array is repaired in place.
			if (interfaces != null && interfaces.Length > 0)
			{
				//to compare
				List<string> valid_guids = GetInterfaceGuids();

				// Only the first entry is tested. If it looks intact, no entry is changed.
				if (InterfaceGuidIsInvalid(interfaces[0], valid_guids))
				{	//we determined that the first guid is corrupted so we fix it

					// The loop runs forward so each step reads interfaces[i + 1] before that slot
					// is overwritten. A backward loop would pair halves of already-fixed GUIDs.
					for (int i = 0; i < interfaces.Length - 1; i++)
					{
						interfaces[i] = FixInterfaceGuid(interfaces[i], interfaces[i + 1]);
					}
					// The last entry has no successor, so its second half comes from the live
					// interface list. With a single entry, only this line runs.
					interfaces[interfaces.Length - 1] = FixInterfaceGuid(interfaces[interfaces.Length - 1], valid_guids);
				}
			}
		}

		#endregion



	}





}
