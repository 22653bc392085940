/*
 * Runs an external program named by a script entry and stores the file it writes. The program
 * directory comes from expanding ExePath, from a registry value or another Expand kind, and is
 * joined with ExeName. The output file is OutputFilename in the application's private temp
 * directory. RunUnrestricted picks RunExternalCmd.ExecuteApp or the token-based ExecuteApp_S; both
 * get ExeOptions followed directly by the quoted output path. After a successful run the output is
 * collected through a new ScTextFiles or ScBinaryFiles command chosen by FileDestination.
 */
using System;
using System.Windows.Markup;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os
{
    /// <summary>
    /// <ScExternalCmd name="ExternalCommand" OutputFilename="ExternalCmdOut.txt" ExeName="testbintest.exe" ExePath="[ExePath_Key,HKLM]=\SOFTWARE\MICROSOFT\Windows\CurrentVersion,InstallDir" ExeOptions="-action=2 -file=" FileDestination="SDBZ" RunUnrestricted="true" />
    /// </summary>
    public class ScExternalCmd : ScriptItem
    {
        public enum CollectionDestType { SDB, SDBZ };

        /// <summary>
        /// Public status field, set to RanError on a registration, expansion or launch failure and
        /// to Ran once the program has run successfully; later collection does not change it.
        /// </summary>
        public SdCmdTbl.Status _CmdStatus = SdCmdTbl.Status.NotProcessed;
        public string OutputFilename { get; set; }
        public string ExeName { get; set; }
        public string ExePath { get; set; }
        public string ExeOptions { get; set; }
        public bool RunUnrestricted { get; set; }
        public Expand.By ExpandBy { get; set; }

        public CollectionDestType FileDestination { get; set; }

        /// <summary>
        /// Copied from the calling command's ShortName on each Collect.
        /// </summary>
        public string Product { get; private set; }
        public string ExePathExpanded { get; private set; }
        public string OutFilePath { get; private set; }

        public ScExternalCmd()
        {
            this.RunUnrestricted = false;
            // By default ExecuteApp_S is used and the output is collected as a text file.
            this.FileDestination = CollectionDestType.SDB;
        }

        public void Collect(Collector scriptCmd)
        {
            // A failed registration marks RanError and stops before anything is expanded or run.
            if (Register(scriptCmd, new ObjectName(this), _CmdStatus) == SdCmdTbl.Status.Error)
            {
                DebugLog.Current.Write(DebugLog.EntryType.Advisory, "this.Register(scriptCmd, new ObjectName(this), _CmdStatus) == SdCmdTbl.Status.Error)");
                _CmdStatus = SdCmdTbl.Status.RanError;
                return;
            }

            Product = scriptCmd.ShortName;
            DebugLog.Current.Write(DebugLog.EntryType.Advisory, "Product : " + Product);

            if (ExpandBy == Expand.By.PathFromNativeRegValue || ExpandBy == Expand.By.PathFromWow64RegValue)
            {
                DebugLog.Current.Write(DebugLog.EntryType.Advisory, "(ExpandBy == Expand.By.PathFromNativeRegValue || ExpandBy == Expand.By.PathFromWow64RegValue) - ExePath : " + ExePath);
                ExePathExpanded = ExpandFromReg.Value(scriptCmd.Db, ExpandBy, ExePath, scriptCmd.RowId, new ObjectName(this));

            }
            else
            {
                DebugLog.Current.Write(DebugLog.EntryType.Advisory, "ELSE - ExePath : " + ExePath);
                ExePathExpanded = Expand.Value(scriptCmd.Db, ExpandBy, ExePath, scriptCmd.RowId, new ObjectName(this));
            }

            // Built before the executable path is checked, so OutFilePath is set even when Collect
            // stops on an empty expansion.
            OutFilePath = SetFilePath(App.Current.PrivateTempDir, this.OutputFilename);
            DebugLog.Current.Write(DebugLog.EntryType.Advisory, "OutFilePath : " + OutFilePath);

            // A null or empty expansion is logged, marks RanError, and nothing is run.
            if (String.IsNullOrEmpty(ExePathExpanded))
            {
                DebugLog.Current.Write(DebugLog.EntryType.Advisory, "ExePathExpand failed." + ExePathExpanded);
                CmdLogEntry log = new CmdLogEntry(new ObjectName(this), SdCmdLogTbl.EntryType.Advisory, "ExePathExpand Failed: " + ExePathExpanded);
                scriptCmd.Log(log);
                _CmdStatus = SdCmdTbl.Status.RanError;
                return;
            }

            String tmp = ExePathExpanded;
            // For example C:\Tools and tool.exe become "C:\Tools\tool.exe" including the quotes;
            // ExecuteApp_S strips them again for the application name.
            ExePathExpanded = SetFilePath(tmp, ExeName);
            DebugLog.Current.Write(DebugLog.EntryType.Advisory, "ExePathExpanded with quotations & filename : " + ExePathExpanded);

            bool ExCmdRanOk = false;

            if (RunUnrestricted == true)
            {
                // The arguments become ExeOptions plus the quoted OutFilePath, so "-action=2
                // -file=" gives -action=2 -file="<temp dir>\ExternalCmdOut.txt".
                if (!RunExternalCmd.ExecuteApp(ExePathExpanded, OutFilePath, ExeOptions))
                {
                    DebugLog.Current.Write(DebugLog.EntryType.Advisory, "Error with RunExternalCmd.ExecuteApp()");
                    CmdLogEntry log = new CmdLogEntry(new ObjectName(this), SdCmdLogTbl.EntryType.Advisory, "Error with RunExternalCmd.ExecuteApp()");
                    scriptCmd.Log(log);
                    _CmdStatus = SdCmdTbl.Status.RanError;
                }
                else
                {
                    ExCmdRanOk = true;
                    DebugLog.Current.Write(DebugLog.EntryType.Advisory, "Success with RunExternalCmd.ExecuteApp()");
                    _CmdStatus = SdCmdTbl.Status.Ran;
                }
            }
            else
            {
                if (!RunExternalCmd.ExecuteApp_S(ExePathExpanded, OutFilePath, ExeOptions))
                {
                    CmdLogEntry log = new CmdLogEntry(new ObjectName(this), SdCmdLogTbl.EntryType.Advisory, "Error with RunExternalCmd.ExecuteApp_S()");
                    scriptCmd.Log(log);
                    DebugLog.Current.Write(DebugLog.EntryType.Advisory, "Error with RunExternalCmd.ExecuteApp_S()");
                    _CmdStatus = SdCmdTbl.Status.RanError;
                }
                else
                {
                    ExCmdRanOk = true;
                    DebugLog.Current.Write(DebugLog.EntryType.Advisory, "Success with RunExternalCmd.ExecuteApp_S()");
                    _CmdStatus = SdCmdTbl.Status.Ran;
                }
            }

            // Collection happens only after a successful run; a failed launch leaves RanError and
            // collects nothing.
            if (ExCmdRanOk == true)
            {
                DebugLog.Current.Write(DebugLog.EntryType.Advisory, "ExCmdRanOk==true");
                switch (FileDestination)
                {
                    case CollectionDestType.SDB:
                        {
                            DebugLog.Current.Write(DebugLog.EntryType.Advisory, "CollectionDestType.SDB");
                            ScTextFile textFile = new ScTextFile();
                            // The quotes added by SetFilePath are removed because here the path is
                            // used as a file name, not as part of a command line.
                            textFile.File = OutFilePath.Replace("\"", "");
                            textFile.ExpandBy = Expand.By.Value;
                            textFile.SystemView = SystemView.VirtualizedAndReal;

                            ScTextFiles textFiles = new ScTextFiles();
                            textFiles.Files.Add(textFile);
                            textFiles.Name = this.Name;
                            // The one-file command is built in code and run directly under this
                            // item's ObjectName and Name instead of coming from script markup.
                            textFiles.DirectCmd(new ObjectName(this), this.Name, null);
                        }
                        return;
                    case CollectionDestType.SDBZ:
                        {
                            DebugLog.Current.Write(DebugLog.EntryType.Advisory, "CollectionDestType.SDBZ");
                            ScBinaryFile binaryFile = new ScBinaryFile();
                            // Same as the text branch, but through ScBinaryFile; IfInitialHex is
                            // left unset, so no content bytes are passed for comparison.
                            binaryFile.File = OutFilePath.Replace("\"", "");
                            binaryFile.ExpandBy = Expand.By.Value;
                            binaryFile.SystemView = SystemView.VirtualizedAndReal;

                            ScBinaryFiles binaryFiles = new ScBinaryFiles();
                            binaryFiles.Files.Add(binaryFile);
                            binaryFiles.Name = this.Name;
                            binaryFiles.DirectCmd(new ObjectName(this), this.Name, null);
                        }
                        return;
                }
            }
            return;
        }

        /// <summary>
        /// Expands FilePath with this item's ExpandBy through the two-argument Expand.Value,
        /// without a row id or ObjectName.
        /// </summary>
        public string GetFilePath(Db db, string FilePath)
        {
            return Expand.Value(db, this.ExpandBy, FilePath);
        }

        /// <summary>
        /// Puts double quotes around InstPath and inFileName, adds a backslash between them only
        /// when InstPath lacks a trailing one, then collapses each double backslash to one. For
        /// example C:\Tools\ and tool.exe give "C:\Tools\tool.exe", and an empty or null InstPath
        /// gives "\tool.exe".
        /// </summary>
        public string SetFilePath(string InstPath, string inFileName)
        {
            String FilePath = "\"";
            FilePath += InstPath;
            // FilePath already holds the opening quote, so reading its last character is valid
            // even for an empty InstPath.
            if (FilePath[FilePath.Length - 1] == '\\')
                FilePath += inFileName;
            else
                FilePath += "\\" + inFileName;
            FilePath += "\"";
            FilePath = FilePath.Replace("\\\\", "\\");
            return FilePath;
        }
    }
}
