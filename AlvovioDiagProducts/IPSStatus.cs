/*
 * Reads the EnableIds attribute of the security setting node in the client configuration and
 * records it as the EPClient.IPSStatus setting. "0" maps to Disabled and "1" to Enabled. An empty
 * or other value keeps Unknown and returns Error, and an exception keeps Unknown and returns
 * ItemMissing. The setting is written in every case.
 */
using System;
using System.Data.SqlTypes;
using System.Xml.XPath;
using static Alvovio.Diag.Framework.SdOs;
using Diag = Alvovio.Diag;
using Alvovio.Diag.Products;
using Status = Alvovio.Diag.Tables.SdCmdTbl.Status;
using Alvovio.Diag.Os;
using static Alvovio.Diag.Tables.FsFiles;
using Alvovio.Diag.Framework;
using static Alvovio.Diag.Tables.SdProdSettingTbl;
using Alvovio.Diag.Tables;
using System.Security.AccessControl;
using Alvovio.Diag;

namespace Alvovio.Diag.Products
{
	public class IPSStatus : DataFormatter
	{
		public override Status Run()
		{
			Status sts = Status.Success;
			string fName    = "EPClient.IPSStatus";
			State  fVal     = State.Unknown;
			try 
			{
				String Xpath = @"/TridentConfig/Profile/GlobalGroups/SecuritySettingZone/SecuritySetting";
				string attr  = "EnableIds";
				ClientConfigParser ccp = new ClientConfigParser(this, Xpath, attr);
				string value = ccp.Attribute;
				if(value != String.Empty)
				{
					if(value.Equals("0"))
					{
						fVal = State.Disabled;
					}
					else if(value.Equals("1"))
					{
						fVal = State.Enabled;
					}
					else
					{
						sts = Status.Error;
					}
				}
				else
				{
					sts = Status.Error;
				}
			}
			catch (Exception)
			{
				sts = Status.ItemMissing;
			}
			new SdProdSetting(fName, fVal, "EPClient").Write(Db);
			return sts; 
		}

	}
}
