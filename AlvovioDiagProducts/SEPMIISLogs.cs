/*
 * Finds the IIS site that hosts the web directories named in the query, builds a log file pattern
 * from that site's LogFileDirectory property and path, and runs a text-file collector over its
 * newest logs. The returned status tells whether the logs were queued, the IIS data was missing,
 * or no usable site was found.
 */
using System;
using System.Data;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Os;
namespace Alvovio.Diag.Products
{
    public class SEPMIISLogs : Collector
    {
        public override SdCmdTbl.Status Run()
        {
            try
            {
                // Rows are sorted in descending order and only the first row is used, so when
                // several parent paths match, the one that sorts last wins.
                string sql = @"select rtrim(Path, Name), ParentIdFk from IISDirTbl where Name in('content', 'ClientPackages', 'Reporting', 'secars', 'secreg') group by rtrim(Path, Name) order by rtrim(Path, Name) desc";
                DataTable dt = Sql.ExecuteRows((CommonDb)Db, sql, DbException.Throw.Yes);
                if (dt != null && dt.Rows.Count > 0)
                {
                    // ParentIdFk is read as text and parsed, so it must hold a plain integer.
                    int parentId = int.Parse(dt.Rows[0][1].ToString());
                    Tables.IISDir website = Tables.IISDir.LookupByRowId(Db, parentId);
                    IISProperty iisLogDir = website.LookupProperty(Db, @"LogFileDirectory", true);
                    string[] websitePathParts = website.Path.Split('/');

                    if (websitePathParts != null && websitePathParts.Length >= 2)
                    {
                        var sb = new System.Text.StringBuilder();
                        // Only the part before the first ';' is kept, and without a ';' the whole
                        // value is used.
                        int pos = iisLogDir.Value.IndexOf(';');
                        if (pos < 0) pos = iisLogDir.Value.Length;
                        // For a log directory of C:\Logs;D:\Old and a site path of W3SVC/1, the
                        // pattern becomes C:\Logs\W3SVC1\*x*.log.
                        sb.AppendFormat(@"{0}\{1}{2}\*x*.log", iisLogDir.Value.Substring(0, pos), websitePathParts[0], websitePathParts[1]);

                        ScTextFile log = new ScTextFile();
                        log.AutoError = ScriptItem.ErrorHandling.Ignore;
                        log.ExpandBy = Expand.By.Nothing;
                        string val = sb.ToString();
                        log.File = val;
                        // MostRecent and SizeLimit limit how much of the matching logs gets
                        // collected.
                        log.MostRecent = 14;
                        log.SizeLimit = 5000000;

                        ScTextFiles txt = new ScTextFiles();
                        txt.Files.Add(log);
                        txt.Name = @"SEPM_IIS_SiteLogs";
                        txt.Groups.Add(@"EPConsole.TextFiles");
                        txt.Groups.Add(@"EPConsole.IISSiteLogs");

                        var view = new ViewTextFileList();
                        view.Groups.Add(@"EPConsole.IISSiteLogs");
                        view.Path = @"Application_LT\Alvovio_LT\EpConsole_LT\IISLogs_LT";
                        txt.Views.Add(view);

                        // Collection runs at once against Source, and success is reported without
                        // checking whether any file matched.
                        txt.DirectCmd(Source, null);

                        return SdCmdTbl.Status.AddNewProperties;
                    }
                }
            }
            catch (NullReferenceException)
            {
                // A null site, property or property value from the lookups ends up here and is
                // reported as the product not being installed.
                return SdCmdTbl.Status.SAV_NotInstalled;
            }

            // Reached when the query returns no rows or the site path has fewer than two
            // '/'-separated parts.
            return SdCmdTbl.Status.CollectorError;
        }
    };
}
