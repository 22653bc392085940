using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;

namespace Alvovio.Help
{
    /// <summary>
    /// Checks the program's own assemblies before anything else starts: every assembly the
    /// program references must load as the version it was built with (from the program's
    /// directory when it ships there), and every plugin listed in plugins.xml must be a .NET
    /// assembly in that directory. VerifyAll throws a DllVerifyException naming what failed.
    /// </summary>
    public static class DllVerify
    {
        const string PluginsFile = "plugins.xml";

        public static void VerifyAll()
        {
            Assembly program = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            string dir = Path.GetDirectoryName(program.Location);

            List<string> failures = new List<string>();

            foreach (AssemblyName reference in program.GetReferencedAssemblies())
            {
                string failure = VerifyReference(dir, reference);
                if (failure != null)
                {
                    failures.Add(failure);
                }
            }

            foreach (string plugin in ReadPlugins(dir))
            {
                string failure = VerifyFile(Path.Combine(dir, plugin));
                if (failure != null)
                {
                    failures.Add(failure);
                }
            }

            if (failures.Count > 0)
            {
                throw new DllVerifyException(failures);
            }
        }

        /// <summary>
        /// A reference shipped beside the program must be that file with the referenced name,
        /// version and key; any other reference must load (from the framework).
        /// </summary>
        static string VerifyReference(string dir, AssemblyName reference)
        {
            string local = Path.Combine(dir, reference.Name + ".dll");
            if (File.Exists(local))
            {
                string failure = VerifyFile(local);
                if (failure != null)
                {
                    return failure;
                }

                AssemblyName found = AssemblyName.GetAssemblyName(local);
                if (reference.Version != null && !reference.Version.Equals(found.Version))
                {
                    return local + ": version " + found.Version + ", expected " + reference.Version;
                }
                if (!SameKey(reference.GetPublicKeyToken(), found.GetPublicKeyToken()))
                {
                    return local + ": not signed with the expected key";
                }
                return null;
            }

            try
            {
                Assembly.Load(reference);
                return null;
            }
            catch (Exception ex)
            {
                return reference.FullName + ": " + ex.Message;
            }
        }

        static string VerifyFile(string path)
        {
            if (!File.Exists(path))
            {
                return path + ": missing";
            }
            try
            {
                AssemblyName.GetAssemblyName(path);
                return null;
            }
            catch (Exception ex)
            {
                return path + ": " + ex.Message;
            }
        }

        static bool SameKey(byte[] expected, byte[] found)
        {
            if (expected == null || expected.Length == 0)
            {
                return true;
            }
            if (found == null || found.Length != expected.Length)
            {
                return false;
            }
            for (int i = 0; i < expected.Length; i++)
            {
                if (expected[i] != found[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The relative paths of the Plugin elements of plugins.xml. Without a readable
        /// plugins.xml there are no plugins to check; the plugin loader reports that itself.
        /// </summary>
        static List<string> ReadPlugins(string dir)
        {
            List<string> plugins = new List<string>();
            string file = Path.Combine(dir, PluginsFile);
            if (!File.Exists(file))
            {
                return plugins;
            }
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(file);
                foreach (XmlNode node in doc.SelectNodes("/*/Plugins/Plugin"))
                {
                    string plugin = node.InnerText.Trim();
                    if (plugin.Length > 0)
                    {
                        plugins.Add(plugin);
                    }
                }
            }
            catch (XmlException)
            {
            }
            return plugins;
        }
    }

    /// <summary>
    /// One or more of the program's assemblies failed the check.
    /// </summary>
    public class DllVerifyException : Exception
    {
        public DllVerifyException(List<string> failures)
            : base("Assembly check failed: " + string.Join("; ", failures.ToArray()))
        {
            Failures = failures;
        }

        public List<string> Failures { get; private set; }

        /// <summary>
        /// The text of the alert shown before the program ends.
        /// </summary>
        public string GetAlertString()
        {
            StringBuilder text = new StringBuilder();
            text.AppendLine("Alvovio Diagnostic Tool cannot start because some of its files are missing or damaged:");
            text.AppendLine();
            foreach (string failure in Failures)
            {
                text.AppendLine(failure);
            }
            text.AppendLine();
            text.Append("Please download and install the tool again.");
            return text.ToString();
        }
    }
}
