using System;
using System.Collections.Generic;
using System.IO;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// Files a support engineer asks to have collected besides the product scans: the list
    /// CustomFiles.txt beside the program names them, one path a line (environment variables
    /// are expanded, lines starting with # are comments).
    /// </summary>
    internal static class CustomFileItem
    {
        const string CustomFileScript = "CustomFiles.txt";

        static List<string> _Files = new List<string>();

        /// <summary>
        /// Reads the list; true when it names at least one file.
        /// </summary>
        internal static bool LoadCustomFileScript()
        {
            _Files = new List<string>();
            string script = Path.Combine(App.Current.ExecutionDir, CustomFileScript);
            if (!File.Exists(script))
            {
                return false;
            }

            foreach (string line in File.ReadAllLines(script))
            {
                string path = line.Trim();
                if (path.Length == 0 || path.StartsWith("#"))
                {
                    continue;
                }
                _Files.Add(Environment.ExpandEnvironmentVariables(path));
            }
            return _Files.Count > 0;
        }

        /// <summary>
        /// Collects the listed files that exist into the session: their details and a copy.
        /// </summary>
        internal static void EnableCollector()
        {
            using (Db db = App.Current.Sdb.OpenDb(new ObjectName()))
            {
                FileInfoCollector collector = new FileInfoCollector(db);
                foreach (string file in _Files)
                {
                    if (!File.Exists(file))
                    {
                        continue;
                    }
                    long uid;
                    collector.CollectWholeFile(out uid, file, SystemView.Native);
                }
            }
        }
    }
}
