/*
 * Reads the EnableAutoLocationSwitching value from the XML text file collected under the "serdef"
 * script item and stores it as a readable label in the EPClient.Policy.LocationAwareness database
 * variable. When there is no "serdef" item, nothing is stored and the run still returns Success.
 * Any exception while loading or parsing the file returns Error.
 */
using System;
using System.Data.SqlTypes;
using System.IO;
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
	public class GetPolicyLocationAwareness : DataFormatter
	{
		public override Status Run()
		{
			Status sts = Status.Failure;
			string policyLocAw = string.Empty;
			DbVar dbVar = new DbVar(Db);
			try
			{
				string serDef = String.Empty;
				ScriptItem item;
				if (ScriptItemList.TryGetValue("serdef", out item))
				{
					string xmlStr = TextFileCollector.GetFile(Db, ((ScTextFile)item).FileId, FormatType.Text);
					StringReader stringReader = new StringReader(xmlStr);
					XPathDocument doc = new XPathDocument(stringReader);
					XPathNavigator nav = doc.CreateNavigator();
					XPathNodeIterator sers;

					string Xpath = @"/TridentConfig/Profile/EnableAutoLocationSwitching";
					sers = nav.Select(Xpath);
					sers.MoveNext();
					// Only the first matching node is read. "1" becomes "Enabled(1)", "0" becomes
					// "Disabled(0)", and any other text, including an empty value, becomes
					// "Unknown".
					string Loc = sers.Current.Value;
					if (Loc.Equals("1")) {
						policyLocAw = "Enabled(1)";
					}
					else if (Loc.Equals("0")) {
						policyLocAw = "Disabled(0)";
					}
					else {
						policyLocAw = "Unknown";
					}
					
					dbVar.Set<string>("EPClient.Policy.LocationAwareness", policyLocAw, Source);
					
				}
				sts = Status.Success;
			}
			catch (Exception)
			{
				sts = Status.Error;
			}
			return sts; 
		}
	}

}
