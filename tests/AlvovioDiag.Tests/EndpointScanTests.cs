using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Win;
using Alvovio.Diag.Tables;
using Xunit;

namespace Alvovio.Diag.Tests
{
	/// <summary>The scans of the endpoint client, its console and the shared definitions, run by the script engine on the stand-in machine.</summary>
	public class EndpointScanTests
	{
		const string EpData = @"C:\ProgramData\Alvovio\Alvovio Endpoint Protection\14.3.558.0000.105\Data\";
		const string ConsoleDir = @"C:\Program Files (x86)\Alvovio\Alvovio Endpoint Protection Manager\";
		const string SyLinkKey = @"HKLM\SOFTWARE\Alvovio\Alvovio Endpoint Protection\SMC\SYLINK\SyLink";

		/// <summary>Loads the plugins as the program does (system data, then the products, which record their scans from their
		/// product XML), enables the product's scans of the categories and runs the script engine; returns the reports by source.</summary>
		static Dictionary<string, SdRpt> RunScan(TestApp app, string product, params SdProdScanTbl.CategoryType[] categories)
		{
			TestScript.LoadPlugins(app);
			using (Db db = app.Sdb.OpenDb())
			{
				foreach (SdProdScanTbl.CategoryType category in categories)
				{
					SdProdScan.EnableProductScans(db, product, category);
				}
			}
			ScriptEngine.Current.Start(false);
			using (Db db = app.Sdb.OpenDb())
			{
				return SdRpt.LookupList(db).ToDictionary(r => r.Source.ToString().Replace("Alvovio.Diag.Products.", ""));
			}
		}

		/// <summary>The rows of one multi-column test of a report, each as its status and values.</summary>
		static List<string> TestRows(TestApp app, SdRpt rpt, string title)
		{
			using (Db db = app.Sdb.OpenDb())
			{
				return SdRow.LookupList(db, rpt.Source).Select(row => SdVarClass.Lookup<RptTest>(db, row.VarClassRowId, app.ExecutionDir)).OfType<RptTestMultipleCol>()
					.Where(t => t.Title.Id == title).SelectMany(t => t.Rows).Select(r => r.Status + ":" + string.Join(",", r.Values.Select(v => v.Id))).ToList();
			}
		}

		[Fact]
		public void ClientHealthCheckFormatsThePolicyAndTestsTheManagerAtTheAddressOfTheClientsConfiguration()
		{
			TestApp app = TestApp.New();
			TcpListener manager = new TcpListener(IPAddress.Loopback, 0);
			manager.Start();
			int port = ((IPEndPoint)manager.LocalEndpoint).Port;
			string request = null;
			Task answer = Task.Run(() =>
			{
				using (TcpClient client = manager.AcceptTcpClient())
				using (NetworkStream stream = client.GetStream())
				{
					request = new StreamReader(stream, Encoding.ASCII).ReadLine();
					byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.0 200 OK\r\nContent-Type: text/html\r\nContent-Length: 18\r\n\r\n<body><h1>OK.</h1>");
					stream.Write(reply, 0, reply.Length);
				}
			});
			try
			{
				string root = TestScript.StandInDriveC(EpData + @"Config\SyLink.xml", "<ServerSettings><CommConf><AgentCommunicationSetting AlwaysConnect='1' />" +
					"<ServerList Name='Default Management Server List'><ServerPriorityBlock Name='Priority1'>" +
					"<Server Address='127.0.0.1' HttpPort='" + port + "' HttpsVerifyCA='0' VerifySignatures='1' /></ServerPriorityBlock></ServerList></CommConf></ServerSettings>");
				// The policy gets a location and a security setting of another name before the current location's (Default).
				string serdef = Path.Combine(root, (EpData + @"Config\serdef.dat").Substring(3).Replace('\\', '/'));
				File.WriteAllText(serdef, File.ReadAllText(serdef)
					.Replace("<Location Name=\"Default\">", "<Location Name=\"Office\"><ControlMode Mode=\"2\"/><OSProtectionSettingGroupLink>ADC Office</OSProtectionSettingGroupLink></Location><Location Name=\"Default\">")
					.Replace("<SecuritySetting Name=\"Default\"", "<SecuritySetting Name=\"Office\" EnableIds=\"0\"/><SecuritySetting Name=\"Default\""));
				// Without CurrentGroup (the client has not joined its group yet) the group is the PreferredGroup.
				using (WritableRegKey key = WritableRegKey.Open(SyLinkKey, SystemView.Native, WritableRegKey.DesiredAccess.Full, true))
				{
					key.DeleteValue("CurrentGroup");
				}

				Dictionary<string, SdRpt> reports = RunScan(app, "EPClient", SdProdScanTbl.CategoryType.ProductHealth);

				answer.Wait(5000);
				Assert.Equal("GET /secars/secars.dll?hello,secars HTTP/1.1", request);
				Assert.Equal(new[] { SdRptTbl.StatusType.Ok + ":127.0.0.1,127.0.0.1," + port + ",<body><h1>OK.</h1>" },
					TestRows(app, reports["RHC_ClientManagerComm"], "Client to Manager Communications"));
				// Managed, with a manager list and an answering manager: nothing worse than information is left.
				Assert.Equal(SdRptTbl.StatusType.Info, reports["RHC_ClientManagerComm"].Status);
				// The exceptions of serdef.dat (the client's policy) cover the SQL Server data folder, not the client's own folder.
				Assert.Equal(SdRptTbl.StatusType.Advisory, reports["RHC_TestExceptions.RHC_TestExceptions"].Status);
				Assert.Contains(reports.Keys, k => k.StartsWith("RptExceptions.RptSqlExceptions"));
				using (Db db = app.Sdb.OpenDb())
				{
					// The control mode, IPS setting and links are those of the current location, not of the first in the policy.
					Assert.Equal(new[] { "Default", "Server(0)", "B205-12/12/2026 16:20:00 120", @"My Company\Default Group", "1", "ADC Default" },
						new[] { "Location", "ClientControlMode", "SN", "ClientGroup", "EnableIds", "OSProtectionSettingGroupLink" }.Select(n => DbVar.Get<string>(db, "EPClient.Policy." + n)));
					Assert.Equal(SdProdSettingTbl.State.Enabled, SdProdSetting.Get<SdProdSettingTbl.State>(db, "EPClient.IPSStatus"));
				}
			}
			finally
			{
				manager.Stop();
				using (WritableRegKey key = WritableRegKey.Open(SyLinkKey, SystemView.Native, WritableRegKey.DesiredAccess.Full, true))
				{
					key.SetValue("CurrentGroup", @"My Company\Default Group");
				}
			}
		}

		[Fact]
		public void ConsoleHealthCheckChecksThePortsOfTheConsolesConfiguration()
		{
			TestApp app = TestApp.New();
			// A repeated key keeps its last value and does not stop the reading of the keys after it.
			TestScript.StandInDriveC(ConsoleDir + @"tomcat\etc\conf.properties", "#ENDPOINT\r\nscm.server.port=8440\r\nscm.server.port=8443\r\nscm.webserver.port=8099\r\n");

			Dictionary<string, SdRpt> reports = RunScan(app, "EPConsole", SdProdScanTbl.CategoryType.ProductHealth);

			using (Db db = app.Sdb.OpenDb())
			{
				SdProd console = SdProd.Lookup(db, "EPConsole");
				Assert.Equal(new object[] { SdProdTbl.ProductStatus.Installed, "14.3.558.0000" }, new object[] { console.Status, console.Version });
				Assert.Equal(8099L, Sql.ExecuteScalar<long>(db, "SELECT Port_LTH FROM SEPMConfigPortsTbl WHERE PortName_LTH = 'Client Communication'"));
				Assert.Equal(8443L, Sql.ExecuteScalar<long>(db, "SELECT Port_LTH FROM SEPMConfigPortsTbl WHERE PortName_LTH = 'Remote Management Console'"));
				// Version 10.50.1600 is the R2 release.
				Assert.Contains(SdRow.LookupList(db, reports["RPI_SQLServerStatus"].Source).Select(row => SdVarClass.Lookup<RptTest>(db, row.VarClassRowId, app.ExecutionDir)).OfType<RptTestSingleCol>(),
					t => t.Col1.Id.Contains("|Microsoft SQL Server 2008 R2|"));
			}
			Assert.Equal(new[] { "RHC_ConfigPorts", "RHC_ConsoleSecurityAdvisories.EPConsole_SecurityAdvisories", "RHC_ConsoleServices.RHC_ConsoleServices",
				"RHC_IISStatus", "RHC_ManagerSelfCommunications", "RHC_SybaseService.Sybase", "RPI_SQLServerStatus" }, reports.Keys.OrderBy(k => k, StringComparer.Ordinal));
			Assert.Equal(SdRptTbl.StatusType.Normal, reports["RPI_SQLServerStatus"].Status);
		}

		/// <summary>The definitions scan checks the current set of the client's virus definitions against its catalogs: a file
		/// whose content no longer has the hash that v.grd lists is corrupt.</summary>
		[Theory]
		[InlineData(false, SdRptTbl.StatusType.Ok, "RptDefs_NoCorruptedFiles_LT")]
		[InlineData(true, SdRptTbl.StatusType.Critical, "virscan2.dat")]
		public void DefinitionsScanChecksTheCurrentDefinitionsOfTheClient(bool corrupt, SdRptTbl.StatusType status, string corruptTest)
		{
			TestApp app = TestApp.New();
			TestScript.StandInDriveC(corrupt ? new[] { EpData + @"Definitions\VirusDefs\20261212.003\virscan2.dat", "changed content\n" } : new string[0]);

			Dictionary<string, SdRpt> reports = RunScan(app, "SYVENOR", SdProdScanTbl.CategoryType.DefinitionsMalware);

			SdRpt defs = reports["RptDefs.RptVirusDefs"];
			Assert.Equal(new object[] { "EPClient", status }, new object[] { defs.ShortName, defs.Status });
			using (Db db = app.Sdb.OpenDb())
			{
				List<RptTest> tests = SdRow.LookupList(db, defs.Source).Select(row => SdVarClass.Lookup<RptTest>(db, row.VarClassRowId, app.ExecutionDir)).ToList();
				Assert.Contains(tests.OfType<RptTestMultipleCol>(), t => t.Title.Id.Contains("RptDefs_AllUsingLatest_LT|20261212.003"));
				Assert.Contains(tests, t => (t is RptTestSingleCol ? ((RptTestSingleCol)t).Col1.Id : string.Join(",", ((RptTestMultipleCol)t).Rows.SelectMany(r => r.Values).Select(v => v.Id))).Contains(corruptTest));
			}
		}
	}
}
