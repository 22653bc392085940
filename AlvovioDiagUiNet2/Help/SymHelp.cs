using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Text;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Win;
using Alvovio.Diag.Tables;
using Alvovio.Help.Globals;

namespace Alvovio.Help
{
    /// <summary>
    /// The app object of the Windows Forms front end (the framework's App, called BrileRo by the
    /// WPF front end). Touching SymHelp.Current makes it, and it then is App.Current. Besides
    /// the framework's app it runs the work of the start modes without a window: the silent
    /// data collection and the extraction of a saved report's files and event logs.
    /// </summary>
    public class SymHelp : SymHelpProperties
    {
        static readonly SymHelp _Instance = new SymHelp();

        /// <summary>
        /// Name of the archive of collected files that a saved report holds.
        /// </summary>
        const string FilesArchive = "Files.7z";

        bool? _IsBrokenDotNet;

        SymHelp()
        {
        }

        public static new SymHelp Current
        {
            get { return _Instance; }
        }

        /// <summary>
        /// True when a part of the .NET Framework the tool needs cannot be loaded: the tool then
        /// cannot run. Checked once.
        /// </summary>
        public bool IsBrokenDotNet
        {
            get
            {
                if (_IsBrokenDotNet == null)
                {
                    _IsBrokenDotNet = !CanLoadFramework();
                }
                return _IsBrokenDotNet.Value;
            }
        }

        /// <summary>
        /// The parts of the .NET Framework the tool needs besides the core library.
        /// </summary>
        static readonly string[] FrameworkAssemblies = new string[]
        {
            "System.Xml, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089",
            "System.Data, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089",
            "System.Xaml, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089",
            "System.Configuration, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a",
            "System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a",
            "System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089",
        };

        static bool CanLoadFramework()
        {
            foreach (string name in FrameworkAssemblies)
            {
                try
                {
                    Assembly.Load(name);
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return true;
        }

        #region Silent

        /// <summary>
        /// The data collection of a silent run (-s): the scans of the categories the command line
        /// names (-forsupport, -healthchk, -bestchk, -prechk; full data collection for support
        /// when it names none) run for every installed product, on this thread.
        /// </summary>
        public void CollectDataSilent()
        {
            List<SdProdScanTbl.CategoryType> categories = new List<SdProdScanTbl.CategoryType>();
            if (CmdLine.IsCmdLineOption(CmdLineOption.healthchk))
            {
                categories.Add(SdProdScanTbl.CategoryType.HealthCheck);
            }
            if (CmdLine.IsCmdLineOption(CmdLineOption.bestchk))
            {
                categories.Add(SdProdScanTbl.CategoryType.PreProductBestPractice);
            }
            if (CmdLine.IsCmdLineOption(CmdLineOption.prechk))
            {
                categories.Add(SdProdScanTbl.CategoryType.PreProductInstall);
            }
            if (CmdLine.IsCmdLineOption(CmdLineOption.forsupport) || categories.Count == 0)
            {
                // Full data collection also takes the device and safety net scans, as in the UI.
                categories.Add(SdProdScanTbl.CategoryType.DeviceAndSafetyNet);
                categories.Add(SdProdScanTbl.CategoryType.ForSupport);
            }

            using (Db db = Sdb.OpenDb(new ObjectName(this)))
            {
                List<string> installed = new List<string>();
                SqlWhere where = new SqlWhere();
                where.And<int>(SdProdTbl.StatusI, SqlWhere.Operator.Equal, (int)SdProdTbl.ProductStatus.Installed);
                foreach (Alvovio.Diag.Ui.Product product in TableRow<Alvovio.Diag.Ui.Product, SdProdTbl>.LookupList(db, where))
                {
                    installed.Add(product.ShortName);
                }

                foreach (SdProdScanTbl.CategoryType category in categories)
                {
                    SdProdScan.EnableProductScans(db, category, installed, null);
                }
            }

            ScriptEngine.Current.Start(false);
            Sdb.IsDirty = true;
        }

        #endregion

        #region Extract

        /// <summary>
        /// Puts the files collected into a saved report (-extractfiles report) into the -dest
        /// directory (the report's directory when not given), with their paths.
        /// </summary>
        public void ExtractFiles()
        {
            string report = CmdLine.GetCmdOption<string>(CmdLineOption.extractfiles);
            OpenReport(report);
            string dest = Destination(report);

            St7z archive = new St7z(Path.Combine(((App)this).PrivateTempDir, FilesArchive));
            List<St7zFileInfo> entries;
            if (!archive.ListPackedFiles(out entries))
            {
                throw new IOException("The report holds no collected files: " + report);
            }

            foreach (St7zFileInfo entry in entries)
            {
                if ((entry.attrib & FileAttributes.Directory) == FileAttributes.Directory)
                {
                    continue;
                }

                string target = Path.Combine(dest, RelativePath(entry.filename));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                if (!archive.ExtractFile(entry.filename, target))
                {
                    throw new IOException(archive.ExceptionMessage);
                }
            }
        }

        /// <summary>
        /// Writes the event log entries of a saved report (-extractevtlogs report) into the -dest
        /// directory (the report's directory when not given): one tab-separated text file per
        /// log, oldest entry first.
        /// </summary>
        public void ExtractEvtLogs()
        {
            string report = CmdLine.GetCmdOption<string>(CmdLineOption.extractevtlogs);
            OpenReport(report);
            string dest = Destination(report);

            Dictionary<string, StreamWriter> writers = new Dictionary<string, StreamWriter>();
            try
            {
                using (Db db = Sdb.OpenDb(new ObjectName(this)))
                {
                    DataTable rows = Sql.ExecuteRows(db, "select LogName_LTH, Date_LTH, EventType_LTHD, Source_LTH, EventID_LTH, Computer_LTH, User_LTH, Message_LTH from EventLogTbl order by LogName_LTH, Date_LTH");
                    foreach (DataRow row in rows.Rows)
                    {
                        string logName = row.ItemArray[0].ToString();
                        StreamWriter writer;
                        if (!writers.TryGetValue(logName, out writer))
                        {
                            writer = new StreamWriter(Path.Combine(dest, SafeName(logName) + ".txt"), false, Encoding.UTF8);
                            writer.WriteLine("Date\tType\tSource\tEventID\tComputer\tUser\tMessage");
                            writers.Add(logName, writer);
                        }

                        StringBuilder line = new StringBuilder();
                        for (int i = 1; i < row.ItemArray.Length; i++)
                        {
                            if (i > 1)
                            {
                                line.Append('\t');
                            }
                            // Tabs and line breaks inside a message would break the columns.
                            line.Append(row.ItemArray[i].ToString().Replace('\t', ' ').Replace("\r", " ").Replace("\n", " "));
                        }
                        writer.WriteLine(line.ToString());
                    }
                }
            }
            finally
            {
                foreach (StreamWriter writer in writers.Values)
                {
                    writer.Dispose();
                }
            }
        }

        /// <summary>
        /// Makes the saved report the session database, its collected files in the private temp
        /// directory.
        /// </summary>
        void OpenReport(string report)
        {
            if (string.IsNullOrEmpty(report) || !File.Exists(report))
            {
                throw new FileNotFoundException("No saved report to extract from.", report);
            }
            // The report takes the place of the session database this start made: the connections
            // the product plugins keep on that one are closed now, not left to the finalizer, and
            // the file goes.
            string session = Sdb.FileNameInTemp;
            Sdb.ForceClose(session, false);
            File.Delete(session);
            new Alvovio.Diag.Ui.Net2.OpenReportFile(report).Open(true);
        }

        string Destination(string report)
        {
            string dest = CmdLine.GetCmdOption<string>(CmdLineOption.dest);
            if (string.IsNullOrEmpty(dest))
            {
                dest = Path.GetDirectoryName(Path.GetFullPath(report));
            }
            Directory.CreateDirectory(dest);
            return dest;
        }

        /// <summary>
        /// An archive path such as "C:\Program Files\x.log" as a relative path on this system:
        /// "C_/Program Files/x.log".
        /// </summary>
        static string RelativePath(string archivePath)
        {
            string[] parts = archivePath.Split(new char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < parts.Length; i++)
            {
                parts[i] = SafeName(parts[i]);
            }
            return string.Join(Path.DirectorySeparatorChar.ToString(), parts);
        }

        static string SafeName(string name)
        {
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                name = name.Replace(c, '_');
            }
            return name.Replace(':', '_');
        }

        #endregion
    }
}
