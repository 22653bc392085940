using System;
using System.Collections.Generic;
using System.IO;
using Alvovio.Diag.Framework.NativeApi.Cmd.VSSCore;

namespace Alvovio.Diag.Framework.NativeApi.Cmd
{
	/// <summary>
	/// Lists the Volume Shadow Copy writers with their state and last error, as
	/// "vssadmin list writers" reports them. The output is a List&lt;VSSWriterDat&gt;.
	/// </summary>
	public class GetVSSWriters : NativeApiCmd
	{
		protected override object Execute(object input)
		{
			List<VSSWriterDat> writers = new List<VSSWriterDat>();
			VSSWriterDat writer = null;
			using (StringReader reader = new StringReader(CommandOutput.Run("vssadmin.exe", "list writers")))
			{
				for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
				{
					string text = line.Trim();
					// Each writer block starts with its name; the lines after it belong to it.
					if (text.StartsWith("Writer name:", StringComparison.OrdinalIgnoreCase))
					{
						writer = new VSSWriterDat();
						writer.WriterName = CommandOutput.ValueOf(text);
						writers.Add(writer);
					}
					else if (writer == null)
						continue;
					else if (text.StartsWith("Writer Id:", StringComparison.OrdinalIgnoreCase))
						writer.WriterId = CommandOutput.ValueOf(text);
					else if (text.StartsWith("Writer Instance Id:", StringComparison.OrdinalIgnoreCase))
						writer.InstanceId = CommandOutput.ValueOf(text);
					else if (text.StartsWith("State:", StringComparison.OrdinalIgnoreCase))
						writer.State = ParseState(CommandOutput.ValueOf(text));
					else if (text.StartsWith("Last error:", StringComparison.OrdinalIgnoreCase))
						writer.Error = ParseError(CommandOutput.ValueOf(text));
				}
			}
			return writers;
		}

		/// <summary>
		/// "[1] Stable" gives Stable: the number in brackets is the VSS_WRITER_STATE value.
		/// </summary>
		private static VssWriterState ParseState(string text)
		{
			int open = text.IndexOf('[');
			int close = text.IndexOf(']');
			int state;
			if (open >= 0 && close > open && int.TryParse(text.Substring(open + 1, close - open - 1), out state))
				return (VssWriterState)state;
			return VssWriterState.Unknown;
		}

		private static VssWriterError ParseError(string text)
		{
			switch (text.ToLowerInvariant())
			{
				case "no error": return VssWriterError.NoError;
				case "inconsistent shadow copy": return VssWriterError.InconsistentSnapshot;
				case "out of resources": return VssWriterError.OutOfResources;
				case "timed out": return VssWriterError.Timeout;
				case "retryable error": return VssWriterError.Retryable;
				case "non-retryable error": return VssWriterError.NonRetryable;
				case "recovery failed": return VssWriterError.RecoveryFailed;
			}
			return VssWriterError.Unexpected;
		}
	}
}
