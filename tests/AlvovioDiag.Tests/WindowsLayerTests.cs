using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Win;
using Xunit;
using RegKey = Alvovio.Diag.Framework.Win.RegKey;
using RegValue = Alvovio.Diag.Framework.Win.RegValue;

namespace Alvovio.Diag.Tests
{
	public class WindowsLayerTests
	{
		[Fact]
		public void RegistryKeyIsWrittenReadAndDeleted()
		{
			const string path = @"HKLM\SOFTWARE\AlvovioTest\Settings";
			using (WritableRegKey key = WritableRegKey.Open(path, SystemView.Native, WritableRegKey.DesiredAccess.Full, true))
			{
				key.SetValue("Name", "scan");
				key.SetValue("Count", 7u);
				key.SetValue("Size", 1UL << 40);
			}

			RegValue count;
			Assert.True(RegKey.TryGetValue(path, "Count", SystemView.Native, out count));
			Assert.Equal(7, count.GetValue());
			using (RegKey key = RegKey.Open(path, SystemView.Native))
			{
				Assert.Equal("scan", key.GetStringValue("Name", null));
				Assert.Equal("none", key.GetStringValue("Missing", "none"));
				Assert.Equal(1L << 40, RegKey.TryGetValue(path, "Size", SystemView.Native, out count) ? count.GetValue() : null);
			}
			using (RegKey parent = RegKey.Open(@"HKLM\SOFTWARE\AlvovioTest", SystemView.Native))
			{
				Assert.Contains("settings", parent.SubkeyNames, StringComparer.OrdinalIgnoreCase);
			}

			Assert.True(WritableRegKey.TryDeleteValue(path, "Name", SystemView.Native));
			Assert.False(RegKey.TryGetValue(path, "Name", SystemView.Native, out count));
			Assert.True(WritableRegKey.DeleteKey(path, SystemView.Native));
			Assert.Null(RegKey.Open(path, SystemView.Native));
			Assert.Throws<System.ComponentModel.Win32Exception>(() => WritableRegKey.DeleteValue(path, "Count", SystemView.Native));
		}

		[Fact]
		public void RebootSchedulesTheRelaunchThatTheSessionReopensFrom()
		{
			TestApp app = TestApp.New();
			string sdb = App.Current.Sdb.FileNameInTemp;

			Assert.True(SdRebooter.DoReboot("/opt/alvovio/AlvovioDiagUiNet2.exe", sdb));
			RegValue entry;
			Assert.True(RegKey.TryGetValue(@"HKCU\Software\Microsoft\Windows\CurrentVersion\RunOnce", "Alvovio Help (relaunch)", SystemView.Native, out entry));

			List<string> args = new List<string>();
			foreach (Match m in Regex.Matches((string)entry.GetValue(), "\"([^\"]*)\"|(\\S+)"))
			{
				args.Add(m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value);
			}
			App relaunched = new TestApp();
			relaunched.InitApp(null, null, args.ToArray());

			Assert.Equal(sdb, relaunched.Sdb.FileNameInTemp);
			Assert.False(relaunched.Sdb.IsReadOnly);
			// The first app's finalizer would delete the session file the relaunch reopens.
			GC.KeepAlive(app);
		}
	}
}
