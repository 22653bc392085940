using System;
using System.Collections.Generic;
using System.IO;
using Alvovio.Diag.Framework.NativeApi.Cmd.VSSCore;

namespace Alvovio.Diag.Framework.NativeApi.Cmd
{
	/// <summary>
	/// Lists the Volume Shadow Copy providers, as "vssadmin list providers" reports them. The
	/// output is a List&lt;VSSProviderDat&gt;.
	/// </summary>
	public class GetVSSProviders : NativeApiCmd
	{
		protected override object Execute(object input)
		{
			List<VSSProviderDat> providers = new List<VSSProviderDat>();
			VSSProviderDat provider = null;
			using (StringReader reader = new StringReader(CommandOutput.Run("vssadmin.exe", "list providers")))
			{
				for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
				{
					string text = line.Trim();
					// Each provider block starts with its name; the lines after it belong to it.
					if (text.StartsWith("Provider name:", StringComparison.OrdinalIgnoreCase))
					{
						provider = new VSSProviderDat();
						provider.ProviderName = CommandOutput.ValueOf(text);
						providers.Add(provider);
					}
					else if (provider == null)
						continue;
					else if (text.StartsWith("Provider type:", StringComparison.OrdinalIgnoreCase))
						provider.ProviderType = CommandOutput.ValueOf(text);
					else if (text.StartsWith("Provider Id:", StringComparison.OrdinalIgnoreCase))
						provider.ProviderID = CommandOutput.ValueOf(text);
					else if (text.StartsWith("Version:", StringComparison.OrdinalIgnoreCase))
						provider.ProviderVer = CommandOutput.ValueOf(text);
				}
			}
			return providers;
		}
	}
}
