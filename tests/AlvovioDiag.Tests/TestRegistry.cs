using System;
using System.IO;

namespace System.Runtime.CompilerServices
{
	[AttributeUsage(AttributeTargets.Method)]
	sealed class ModuleInitializerAttribute : Attribute
	{
	}
}

namespace Alvovio.Diag.Tests
{
	/// <summary>
	/// Before any test reads the registry, Mono's registry is pointed at a fresh copy of the test machine
	/// of stubs/registry (copied beside the tests as "registry"), so tests read and write no real registry.
	/// </summary>
	static class TestRegistry
	{
		public static string Dir { get; private set; }

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void Use()
		{
			Dir = Path.Combine(Path.GetTempPath(), "alvdiag-reg-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Dir);
			string seed = Path.Combine(Path.GetDirectoryName(typeof(TestRegistry).Assembly.Location), "registry");
			if (Directory.Exists(seed))
			{
				foreach (string file in Directory.GetFiles(seed, "*", SearchOption.AllDirectories))
				{
					string target = Path.Combine(Dir, file.Substring(seed.Length + 1));
					Directory.CreateDirectory(Path.GetDirectoryName(target));
					File.Copy(file, target);
				}
			}
			Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Dir);
		}
	}
}
