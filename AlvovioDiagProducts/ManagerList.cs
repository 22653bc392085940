/*
 * Sets IsManagerList when the "Sylink" XML file names a server list, that is, when the Name
 * attribute of the ServerList node is not empty.
 */
using System;
using System.Xml.XPath;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Products;
using Alvovio.Diag.Os;
using static Alvovio.Diag.Tables.SdProdSettingTbl;
using Alvovio.Diag.Tables;
using System.Security.AccessControl;
using Alvovio.Diag;
using static Alvovio.Diag.Framework.SdOs;
using static Alvovio.Diag.Tables.FsFiles;

namespace Alvovio.Diag.Products
{
	public class ManagerList
	{
		public Boolean IsManagerList { get; private set; }

		public ManagerList(ScriptCmd scBase)
		{
			IsManagerList = false;
			try
			{
				ScriptItem scriptItem;
				bool isSyLinkXml = scBase.ScriptItemList.TryGetValue("Sylink", out scriptItem);
				// The lookup result is not tested here. When no "Sylink" item exists, the access
				// to FileId throws and the empty catch leaves the flag false.
				string xmlStr = TextFileCollector.GetFile(scBase.Db, ((ScTextFile)scriptItem).FileId, FormatType.Text);
				string ServerListName = XmlNodeLib.GetAttribute(xmlStr, @"/ServerSettings/CommConf/ServerList", "Name");
				if (!ServerListName.Equals(String.Empty))
				{
					IsManagerList = true;
				}
			}
			catch (Exception)
			{
			}
		}
	}
}
