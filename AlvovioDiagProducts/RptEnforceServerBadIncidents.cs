/*
 * Reports whether a mapped incidents folder contains any file with the extension ".bad". Run
 * appends "\Protect\Incidents" to the install path mapped under "Enforce.InstallPath" and lists
 * that folder's files through the Db-backed directory view. It adds at most one single-column
 * test: NoData for an empty folder, or Pass when a ".bad" file exists. Run also rewrites _Title,
 * and Title returns _Title, so Title read before Run gives the initial label. Any exception is
 * written to the command log and turns the result into ExecutionFailure.
 */
using System;
using System.Collections.Generic;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;

namespace Alvovio.Diag.Products
{
    public class RptEnforceServerBadIncidents : Reporter
    {
        /// <summary>
        /// Label key returned by Title. Run switches it to the no-bad-incidents key on both paths
        /// that find no ".bad" file.
        /// </summary>
        string _Title = "EnforceSvrBadIncidents_LT";
        public override SdProdScanTbl.CategoryType Category
        {
            get { return SdProdScanTbl.CategoryType.Product; }
        }
        public override string ShortName
        {
            get { return "Enforce"; }
        }

        public override string Overview
        {
            get { return String.Empty; }
        }

        public override string Problem
        {
            get { return String.Empty; }
        }

        public override string Title
        {
            get { return _Title; }
        }

        public override List<RptKb> RptKbList
        {
            get
            {
                // A new list is built on every read and holds one knowledge-base entry under the
                // "DLP" object name.
                List<RptKb> RptKbList = new List<RptKb>();
                ObjectName ObjectName = new ObjectName(this, "DLP");
                RptKbList.Add(new RptKb("EnforceKBBadIncidents_LT", ObjectName, 0, "Corrupted incidents found", "http://www.alvovio.com/business/support/index?page=content&id=TECH186327"));
                return RptKbList;
            }
        }

        public override SdCmdTbl.Status Run()
        {
            SdCmdTbl.Status Status = SdCmdTbl.Status.Unknown;
            string IncidentsFolder = "";
            try
            {
                // Example: if the mapped install path is C:\App, the folder searched is
                // C:\App\Protect\Incidents.
                IncidentsFolder = FsRegMap.GetPath(Db, "Enforce.InstallPath") + "\\Protect\\Incidents";
                // Get the Incidents dir contents
                DirectoryInfo InstallDirInfo = DirectoryInfo.LookupByPath(Db, IncidentsFolder, SystemView.Current);
                ICollection<FileInfo> Files = InstallDirInfo.GetFiles(SystemView.Current);
                // A null or empty listing ends the run with Success and a NoData test, so an empty
                // folder is not treated as a command failure.
                if (Files == null || Files.Count <= 0)
                {
                    Status = SdCmdTbl.Status.Success;
                    _Title = "EnforceSvrNoBadIncidents_LT";
                    AddTest(new RptTestSingleCol("BadIncidents", SdRptTbl.StatusType.NoData, "No incidents found on Enforce Server"));
                    return Status;
                }
                foreach (Alvovio.Diag.Os.FileInfo f in Files)
                {
                    // CompareTo is case-sensitive, so ".BAD" does not match. The first match stops
                    // the scan, so several bad files still produce a single test.
                    if (f.Extension.CompareTo(".bad") == 0 )
                    {
                        // found a corrupted/bad incident
                        Status = SdCmdTbl.Status.Success;
                        _Title = "EnforceSvrBadIncidents_LT";
                        AddTest(new RptTestSingleCol("BadIncidents", SdRptTbl.StatusType.Pass, "Corrupted incidents found on Enforce Server"));
                        return Status;
                    }
                }
                // A non-empty folder with no ".bad" file also returns Success and the no-bad
                // label, but no test is added on this path.
                Status = SdCmdTbl.Status.Success;
                _Title = "EnforceSvrNoBadIncidents_LT";
                return Status;

            }
            catch (Exception e)
            {
                // Reached from a failed path mapping, directory lookup or listing. The message is
                // logged through Db, and _Title keeps whatever value it had last.
                Status = SdCmdTbl.Status.ExecutionFailure;
                new SdCmdLog(this.Source, SdCmdLogTbl.EntryType.Error, e.Message).Write(Db);
            }
            return Status;
        }
    }
}
