/*
 * Wraps one product script file row: it either builds the row from a product's XML entry and
 * writes it, or, during a scan, loads the script it names and runs it. Run loads the script as
 * XAML from a manifest resource of the named assembly, merges in the collectors and reporters of
 * any added reports, runs it, and marks the row Success; a cancellation is rethrown before that
 * step and leaves the row unmarked. Each step is logged to the command log under the row's id.
 */
namespace Alvovio.Diag.Framework {
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Reflection;
    using System.Xaml;
    using Alvovio.Diag.Tables;

    public class ScriptFile {

        private SdProdScriptFile _SdProdScriptFile;
        private string _ProductShortName;

        internal ScriptFile(SdProdScriptFile sdProdScriptFile, string productShortName) {
            _SdProdScriptFile = sdProdScriptFile;
            _ProductShortName = productShortName;
        }

        /// <summary>
        /// A script file element of a product's XML (ProductFromXml). Write stores it as an
        /// SdProdScriptFile row, ReadyToRun like its scan, so ScriptEngine runs it once the scan
        /// is enabled.
        /// </summary>
        public ScriptFile(string resourceFile, string resourceName, int level, string description, double progressWeight) {
            _SdProdScriptFile = new SdProdScriptFile();
            _SdProdScriptFile.ResourceFile = resourceFile;
            _SdProdScriptFile.ResourceName = resourceName;
            _SdProdScriptFile.Level = level;
            _SdProdScriptFile.Description = description;
            _SdProdScriptFile.ProgressWeight = progressWeight;
            _SdProdScriptFile.Status = SdProdScanTbl.StatusType.ReadyToRun;
        }

        /// <summary>
        /// An optional script file the user ticks or not: a ticked one is written WaitingToStart
        /// (enabled), an unticked one stays ReadyToRun like a scan that was not chosen.
        /// </summary>
        public ScriptFile(string resourceFile, string resourceName, int level, string description, double progressWeight, bool isChecked)
            : this(resourceFile, resourceName, level, description, progressWeight) {
            if (isChecked) _SdProdScriptFile.Status = SdProdScanTbl.StatusType.WaitingToStart;
        }

        /// <summary>
        /// Writes the file row for the scan scanRowIdFK of product prodRowIdFK.
        /// </summary>
        public void Write(Db db, long prodRowIdFK, long scanRowIdFK, string forProduct) {
            _SdProdScriptFile.ProdRowIdFK = prodRowIdFK;
            _SdProdScriptFile.ProdScanRowId = scanRowIdFK;
            _SdProdScriptFile.ForProduct = forProduct;
            Write(db);
        }

        public void Write(Db db) {
            _SdProdScriptFile.Write(db);
        }

        /// <summary>
        /// The script runs only if it loaded and its CanRun is true; a failure to set the root's
        /// ScanGuid is ignored so the script still runs.
        /// </summary>
        internal void Run(BackgroundWorker worker, string scanGuid) {
            Script script = null;
            WriteLogEntry(SdCmdLogTbl.EntryType.Debug2, "Resource Name: " + GetResourceName() + Environment.NewLine + "Resource: " + _SdProdScriptFile.ResourceName + Environment.NewLine + "File: " + Path.GetFileName(_SdProdScriptFile.ResourceFile));

            try {
                script = LoadScript(_SdProdScriptFile.ResourceFile, _SdProdScriptFile.ResourceName, scanGuid, _SdProdScriptFile.ResourceName);
                if ((script != null) && (script.CanRun)) {
                    try { script.GetScriptRoot().ScanGuid = scanGuid; } catch (Exception) { }
                    if(script.AddReports.Count > 0) AddReports(script, scanGuid, Path.GetFileName(_SdProdScriptFile.ResourceFile));
                    script.Run(worker, _SdProdScriptFile.ResourceName, _ProductShortName, _SdProdScriptFile.ForProduct, scanGuid);
                }
                else if (script != null) {
                    WriteLogEntry(SdCmdLogTbl.EntryType.Minor, "CanRun=false");
                }
            }
            catch (OperationCanceledException) {
                // Cancellation passes up to ScriptEngine, which stops the file loop; any other
                // load or run error is logged and pinged as Load_Xaml_Exception and the method
                // carries on.
                throw;
            }
            catch (Exception e) {
                WriteLogEntry(SdCmdLogTbl.EntryType.Debug1, e.ToString());
                ScanCmdError.SendPing(SdCmdTbl.Status.Exception, scanGuid, "Load_Xaml_Exception", Path.GetFileName(_SdProdScriptFile.ResourceName), e.ToString(), "");
            }
            WriteLogEntry(SdCmdLogTbl.EntryType.Debug3, GetLoggingName());
            
            // Reached after success, CanRun false, a missing resource or a logged exception alike,
            // so each of them ends with the row marked Success.
            Db db = App.Current.Sdb.OpenDb(new ObjectName(this));
            try {
                _SdProdScriptFile.UpdateStatus(db, SdProdScanTbl.StatusType.Success);
            } finally {
                if(db != null) db.Dispose();
            }
        }

        /// <summary>
        /// Last two dot-separated parts of the resource name, or the whole name if it has no dot.
        /// </summary>
        string GetResourceName() {
            string[] str = _SdProdScriptFile.ResourceName.Split('.');
            if(str.Length >= 2) return str[str.Length-2] + "." + str[str.Length-1];
            return _SdProdScriptFile.ResourceName;
        }

        /// <summary>
        /// Opens a fresh database connection per entry; a DbException on write is dropped so the
        /// run continues.
        /// </summary>
        void WriteLogEntry(SdCmdLogTbl.EntryType logCmd, string logEntry) {
            using (Db db = App.Current.Sdb.OpenDb(new ObjectName(this))) {
                try { new SdCmdLog(_SdProdScriptFile.RowId, new ObjectName(this), logCmd, logEntry).Write(db); } catch (DbException) { }
            }
        }

        string GetLoggingName() {
            // If the file-and-directory form throws, the file name alone is tried, and if that
            // throws too the error text is returned in its place.
            try { return "File: " + Path.GetFileName(_SdProdScriptFile.ResourceFile) + Environment.NewLine + "Path: " + Path.GetDirectoryName(_SdProdScriptFile.ResourceFile); } catch (Exception) { }
            try { return "File: " + Path.GetFileName(_SdProdScriptFile.ResourceFile); } catch (Exception e) { return "File name error: " + e.ToString(); }
        }

        /// <summary>
        /// Each added report is loaded from its own assembly under the execution directory; its
        /// collectors join the host script's collectors and its reporters join
        /// RptTestSectionReporters, and a report that fails to load is skipped.
        /// </summary>
        void AddReports(Script script, string scanGuid, string sourceFile) {
            foreach (AddReport addrpt in script.AddReports) {
                try {
                    // sourceFile is the host file name, so a missing resource is logged and pinged
                    // against the file that asked for it.
                    Script addScript = LoadScript(Path.Combine(App.Current.ExecutionDir, addrpt.ResourceFile), addrpt.ResourceName, scanGuid, sourceFile);
                    if (addScript != null) {
                        foreach (Collector col in addScript.Collectors) script.Collectors.Add(col);
                        foreach (Reporter rep in addScript.Reporters) script.RptTestSectionReporters.Add(rep);
                    }
                } catch (Exception) { }
            }
        }

        /// <summary>
        /// Returns null after logging a Major entry and sending a Cant_Load_Xaml ping when the
        /// assembly lacks the resource; a file that cannot be loaded throws to the caller instead.
        /// </summary>
        Script LoadScript(string file, string resourceName, string scanGuid, string source) {
            Assembly resourceAssembly = Assembly.LoadFrom(file);
            System.IO.Stream stream = resourceAssembly.GetManifestResourceStream(resourceName);
            if (stream == null) {
                string logEntry =
                    "GetManifestResourceStream = NULL" + Environment.NewLine +
                    "Resource: " + resourceName + Environment.NewLine +
                    "File: " + Path.GetFileName(file) + Environment.NewLine +
                    "Source: " + source;
                WriteLogEntry(SdCmdLogTbl.EntryType.Major, logEntry);
                ScanCmdError.SendPing(SdCmdTbl.Status.Failed, scanGuid, "Cant_Load_Xaml", source, logEntry, "");
            }
            else {
                return (Script)XamlServices.Load(stream);
            }
            return null;
        }

    }
}
