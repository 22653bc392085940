using System;
using System.IO;
using System.Reflection;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// Loads an assembly of the program from a file after checking that the file is a .NET
    /// assembly; a file that is missing or no assembly throws.
    /// </summary>
    internal static class VerifiedAssembly
    {
        internal static Assembly LoadFrom(string path)
        {
            string full = Path.GetFullPath(path);
            AssemblyName name = AssemblyName.GetAssemblyName(full);

            // The assembly already loaded under that name (the running program itself for its
            // images) is used as it is.
            foreach (Assembly loaded in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (AssemblyName.ReferenceMatchesDefinition(name, loaded.GetName()) &&
                    !loaded.IsDynamic && string.Equals(Path.GetFullPath(loaded.Location), full, StringComparison.OrdinalIgnoreCase))
                {
                    return loaded;
                }
            }
            return Assembly.LoadFrom(full);
        }
    }
}
