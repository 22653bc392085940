/*
 * Copies the profile SerialNumber from the XML text file collected under the "serdef" script item
 * into the EPClient.Policy.SN database variable. A missing "serdef" item leaves the variable unset
 * but still returns Success, while any exception while loading or parsing the file returns Error.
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
	public class GetPolicySN : DataFormatter
	{
		public override Status Run()
		{
			Status sts = Status.Failure;
			string sn = String.Empty;
			DbVar dbVar = new DbVar(Db);
			try
			{
				ScriptItem item;
				string sns = string.Empty;
				if (ScriptItemList.TryGetValue("serdef", out item))
				{
					string xmlStr = TextFileCollector.GetFile(Db, ((ScTextFile)item).FileId, FormatType.Text);
					StringReader stringReader = new StringReader(xmlStr);
					XPathDocument doc = new XPathDocument(stringReader);
					XPathNavigator nav = doc.CreateNavigator();
					XPathNodeIterator sers;

					string Xpath = @"/TridentConfig/Profile/SerialNumber";
					sers = nav.Select(Xpath);
					sers.MoveNext();
					// The text of the first matching node is stored exactly as found, with no
					// check or conversion, so an empty element stores an empty string.
					sns = sers.Current.Value;
					dbVar.Set<string>("EPClient.Policy.SN", sns, Source);
					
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
