/*
 * Works out whether the client runs in managed mode from the collected "Sylink" XML file, and the
 * result is fixed once the constructor finishes.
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
	public class ManagementMode
	{
		public Boolean IsManaged { get; private set; }

		public ManagementMode(ScriptCmd scBase)
		{
			string AlwaysConnect = String.Empty;
			IsManaged = false;
			try
			{
				ScriptItem scriptItem;
				Boolean isSyLinkXml = scBase.ScriptItemList.TryGetValue("Sylink", out scriptItem);
				if (isSyLinkXml == true)
				{
					string xmlStr = TextFileCollector.GetFile(scBase.Db, ((ScTextFile)scriptItem).FileId, FormatType.Text);
					// IsManaged becomes true only when the AlwaysConnect attribute of the agent
					// communication setting is exactly "1". A missing item or any exception leaves
					// it false.
					AlwaysConnect = XmlNodeLib.GetAttribute(xmlStr, @"/ServerSettings/CommConf/AgentCommunicationSetting", "AlwaysConnect");
					if (AlwaysConnect.Equals("1"))
					{
						IsManaged = true;
					}
				}
			}
			catch (Exception)
			{
			}
		}
	}
}
