using System;
using System.Reflection;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tools
{
	/// <summary>
	/// Makes the template of the session database that DbFile.Create copies from the execution directory:
	/// CreateSdb output.SdDb [plugin.dll ...]. The framework's tables come through CreateDb; the tables of
	/// each plugin assembly are added to the same file.
	/// </summary>
	static class Program
	{
		static int Main(string[] args)
		{
			string output = args[0];
			if (new CreateDb(typeof(Table).Assembly.Location, output).New() != CreateDb.Status.Ok)
			{
				return 1;
			}

			using (Db db = new Db(output, new ObjectName()))
			{
				CreateDb create = new CreateDb(db);
				for (int i = 1; i < args.Length; i++)
				{
					foreach (Type type in Assembly.LoadFrom(args[i]).GetTypes())
					{
						if (typeof(Table).IsAssignableFrom(type) && !type.IsAbstract)
						{
							create.TableCreate(Activator.CreateInstance(type) as Table);
						}
					}
				}
			}
			Console.WriteLine("Created " + output);
			return 0;
		}
	}
}
