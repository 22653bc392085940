/*
 * Decides whether the intrusion prevention part of the endpoint client is installed by finding the
 * client's MSI product and then one of its features. The answer is stored as the
 * EPClient.IPSInstalled setting, which is written on every path: Yes or No with Success, or
 * Unknown when an exception gives Error.
 */
using System;
using System.Data.SqlTypes;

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
	public class IPSFeature : DataFormatter
	{
		public override Status Run()
		{
			Status sts = Status.Failure;
			string name = "EPClient.IPSInstalled";
			State state = State.Unknown;
			try
			{
				string epVer = SdProd.GetVersion(Db, SdProd.ProductShortName.ep.ToString());
				MsiProductInfo mii;
				// Version 12.0 is looked up under the product name with the "Client" suffix, and
				// every other version under the shorter name.
				if (epVer.StartsWith("12.0"))
				{
					mii = MsiProductInfo.LookupProduct(Db, "Alvovio Endpoint Protection Client", false, true);
				}
				else
				{
					mii = MsiProductInfo.LookupProduct(Db, "Alvovio Endpoint Protection", false, true);
				}

				if (mii != null)
				{
					MsiProductFeature mif;
					// Versions 11.0 and 12.0 are checked for the "Firewall" feature and all others
					// for "itpmain", so a version "14.2" checks "itpmain".
					if (epVer.StartsWith("11.0") || epVer.StartsWith("12.0"))
					{
						mif = MsiProductFeature.LookupFeature(Db, mii.m_guid, "Firewall");
					}
					else
					{
						mif = MsiProductFeature.LookupFeature(Db, mii.m_guid, "itpmain");
					}
					if (mif != null)
					{
						state = State.Yes;
					}
					else
					{
						state = State.No;
					}
				}
				else
				{
					state = State.No;
				}
				sts = Status.Success;
			}
			catch (Exception)
			{
				sts = Status.Error;
			}
			new SdProdSetting(name, state, "EPClient").Write(Db);
			return sts;
		}

	}
}
