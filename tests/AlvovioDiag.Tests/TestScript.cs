using System;
using System.IO;
using System.Xaml;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Tests
{
	/// <summary>Runs script XAML the way ScriptFile runs an embedded script: collectors, then formatters, then reporters.</summary>
	static class TestScript
	{
		const string Namespaces = "xmlns='clr-namespace:Alvovio.Diag.Framework;assembly=AlvovioDiag' " +
			"xmlns:os='clr-namespace:Alvovio.Diag.Os;assembly=AlvovioDiag' xmlns:p='clr-namespace:Alvovio.Diag.Products;assembly=AlvovioDiag' " +
			"xmlns:pp='clr-namespace:Alvovio.Diag.Products;assembly=AlvovioDiagProducts'";

		public static Script Run(string body, string product = "MsftOs")
		{
			Script script = (Script)XamlServices.Parse("<Script " + Namespaces + ">" + body + "</Script>");
			script.Run(null, "Tests.Scripts.Test.xaml", product, product, SdGuid.Guid());
			return script;
		}

		/// <summary>
		/// Loads the program's plugins into the app as the program does (system data, then the products, which detect themselves
		/// and record their scans from their product XML); the script files name their DLLs in the program folder, so both are there.
		/// </summary>
		public static void LoadPlugins(TestApp app)
		{
			new TestAppUi();
			string bin = Path.GetDirectoryName(typeof(App).Assembly.Location);
			File.WriteAllText(Path.Combine(app.ExecutionDir, "plugins.xml"), "<AlvovioDiag>" +
				"<Plugins><Plugin>" + Path.Combine(bin, "AlvovioDiag.dll") + "</Plugin></Plugins>" +
				"<Plugins><Plugin>" + Path.Combine(bin, "AlvovioDiagProducts.dll") + "</Plugin></Plugins></AlvovioDiag>");
			foreach (string dll in new[] { "AlvovioDiag.dll", "AlvovioDiagProducts.dll" })
			{
				File.Copy(Path.Combine(bin, dll), Path.Combine(app.ExecutionDir, dll));
			}
			new AppPlugins(app).Load(false);
		}

		/// <summary>Final status of the command whose source name starts with source.</summary>
		public static SdCmdTbl.Status CmdStatus(Db db, string source)
		{
			Sql<SdCmdTbl> sql = new Sql<SdCmdTbl>(db);
			sql.AddField(SdCmdTbl.RunStatusI);
			sql.Where.And(SdCmdTbl.Source_LTH, SqlWhere.Operator.Like, source + "%");
			return (SdCmdTbl.Status)sql.ExecuteScalar<int>();
		}

		/// <summary>Points the stand-in's drive C: at a fresh folder and writes the files (Windows paths) into it.</summary>
		public static string DriveC(params string[] pathsAndContents)
		{
			string root = Path.Combine(Path.GetTempPath(), "alvdiag-c-" + Guid.NewGuid().ToString("N"));
			Environment.SetEnvironmentVariable("STUBS_DRIVE_C", root);
			for (int i = 0; i < pathsAndContents.Length; i += 2)
			{
				string file = Path.Combine(root, pathsAndContents[i].Substring(3).Replace('\\', '/'));
				Directory.CreateDirectory(Path.GetDirectoryName(file));
				File.WriteAllText(file, pathsAndContents[i + 1]);
			}
			return root;
		}

		/// <summary>Points the stand-in's drive C: at a fresh copy of the test machine's drive (stubs/drive-c), then writes the files as DriveC does.</summary>
		public static string StandInDriveC(params string[] pathsAndContents)
		{
			string root = DriveC(pathsAndContents);
			string seed = Path.Combine(Path.GetDirectoryName(typeof(TestScript).Assembly.Location), "drive-c");
			foreach (string file in Directory.Exists(seed) ? Directory.GetFiles(seed, "*", SearchOption.AllDirectories) : new string[0])
			{
				string target = Path.Combine(root, file.Substring(seed.Length + 1));
				Directory.CreateDirectory(Path.GetDirectoryName(target));
				if (!File.Exists(target))
				{
					File.Copy(file, target);
				}
			}
			return root;
		}
	}
}
