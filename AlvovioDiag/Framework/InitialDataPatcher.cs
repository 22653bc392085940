/*
 * Fetches a signed data update on a background thread at startup and later applies its commands to
 * a database. BeginUpdateCheck records the start time and starts ThreadProc, which tries the HTTP
 * download first and falls back to a file of the same name beside the executable. Either path
 * stores the text only if its signature verifies. ApplyUpdate waits for the thread within a time
 * budget counted from the start, parses the text as XML and runs the commands of the first
 * SdUpdate element whose version range covers the running version. The content and is_finished
 * fields are the handoff between the two threads.
 */
using System;
using System.Text;
using System.Net;
using System.Threading;
using System.Xml;
using System.IO;
using System.Windows.Forms;
using Alvovio.Diag.Framework.Win;
using Version = System.Version;

namespace Alvovio.Diag.Framework
{
    /// <summary>
    /// Downloads the latest data on application start
    /// </summary>
    public class InitialDataPatcher
    {
        /// <summary>
        /// Five seconds: this is the stream read timeout for the download, and twice this value is
        /// ApplyUpdate's total wait.
        /// </summary>
        const int TIMEOUT = 5 * 1000;

        Thread worker_thread = null;
        string url = null;
        DateTime check_started;
        bool is_finished = false;
        string content = null;
        bool skip_http_download = false;
        Db db;

        /// <summary>
        /// Checks for updates on the specified URL
        /// </summary>
        /// <param name="update_url">The URL where the update should be downloaded from</param>
        /// <param name="skip_http_update">If true, no HTTP update will be done, only a local zip file will be scanned for updates</param>
        public void BeginUpdateCheck(string update_url, bool skip_http_update)
        {
            check_started = DateTime.Now;
            url = update_url;
            skip_http_download = skip_http_update;
            worker_thread = new Thread(ThreadProc);
            worker_thread.Start();
        }

        /// <summary>
        /// Returns true if the data update queries on the internet are finished
        /// </summary>
        /// <returns></returns>
        public bool IsUpdateCheckFinished()
        {
            return is_finished;
        }

        /// <summary>
        /// Waits for the data update check to be completed.
        /// Block until the current update search is finished or the timeout elapses
        /// </summary>
        /// <param name="timeout_ms">Timeout value in milliseconds</param>
        /// <returns>True if update check has finished, false if the function timed out</returns>
        public bool WaitForUpdateCheckToFinish(int timeout_ms)
        {
            // The budget counts from BeginUpdateCheck, not from this call. With 10000 ms and 3000
            // ms already passed, the join waits at most 7000 ms; once the budget is used up, the
            // current flag is returned without waiting. BeginUpdateCheck must run first because it
            // sets worker_thread and check_started.
            int t = timeout_ms - (int)(DateTime.Now - check_started).TotalMilliseconds;
            if (!is_finished && t > 1)
            {
                is_finished = worker_thread.Join(t);
            }

            return  is_finished;
        }

        /// <summary>
        /// After the data has been downloaded, changes from it are applied for application updates.
        /// </summary>
        /// <returns>True if any updates have been applied.</returns>
        public bool ApplyUpdate(Db db)
        {

            this.db = db;
            if (!WaitForUpdateCheckToFinish(TIMEOUT * 2))
            {
                return false;
            }
            if (content == null)
            {
                return false;
            }
            try
            {
                // Everything from the last newline onward is dropped before parsing. Text with no
                // newline makes Substring throw, which is caught and leads to false.
                XmlDocument doc = XmlDoc.CreateXmlDocument(content.Substring(0, content.LastIndexOf('\n')));


                foreach (XmlNode sd_update_nodes in doc.GetElementsByTagName("SdUpdate"))
                {
                    foreach (XmlNode command in sd_update_nodes)
                    {
                        ExecuteCommand(command);
                    }

                    // Returns after the first SdUpdate element, even one with no commands, so
                    // later SdUpdate elements are not run.
                    return true;
                }
            }
            catch { }
            return false;
        }


        void ThreadProc()
        {
            // The disk file is used when HTTP is skipped or yields no verified content.
            if (skip_http_download || !DownloadUpdate())
            {
                LoadUpdateFromDisk();
            }
            is_finished = true;
        }

        /// <summary>
        /// Downloads the latest data, if available.
        /// </summary>
        /// <returns></returns>
        bool DownloadUpdate()
        {
            try
            {

                content = DownloadFromURL(url);
                if (content == null)
                {
                    return false;
                }

                // Content is kept only if its signature verifies; every other outcome, including
                // exceptions, leaves content null.
                if (SdSigCheck.VerifySignature(content, System.Text.Encoding.UTF8))
                {
                    return true;
                }
            }
            catch
            {
                content = null;
            }
            content = null;
            return false;
        }

        string DownloadFromURL(string url)
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);

            req.KeepAlive = false;
            // With KeepAlive off, the connection closes after this one request. The timeout
            // applies to reading the response stream.
            req.ReadWriteTimeout = TIMEOUT;

            using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
            {
                // An unknown length arrives as -1 and makes ReadContent return null; the
                // int.MaxValue check keeps the cast below in range.
                if (resp.StatusCode == HttpStatusCode.OK && resp.ContentLength < int.MaxValue)
                {
                    Stream stream = resp.GetResponseStream();
                    return ReadContent(stream, (int)resp.ContentLength);
                }
            }
            return null;
        }

        string ReadContent(Stream stream, int n_bytes)
        {
            if (n_bytes <= 0)
            {
                return null;
            }

            int n_bytes_read = 0;
            // Reads in chunks of at most 81920 bytes. For 200000 bytes that is 81920, 81920, then
            // 36160, or fewer if the stream ends early.
            byte[] buffer = new byte[Math.Min(n_bytes, 81920)];
            string file_path = Path.Combine(App.Current.PrivateTempDir, "sdupdate.dat");
            FileStream fs = null;

            try
            {
                while (n_bytes > 0)
                {
                    int w = stream.Read(buffer, 0, Math.Min(n_bytes, buffer.Length));
                    if (w <= 0)
                    {
                        break;
                    }
                    // The file is created only once data arrives, so an empty response leaves any
                    // earlier sdupdate.dat untouched and returns null.
                    if (fs == null)
                    {
                        fs = new FileStream(file_path, FileMode.Create);
                    }
                    fs.Write(buffer, 0, w);
                    n_bytes -= w;
                    n_bytes_read += w;
                }
            }
            finally
            {
                if (fs != null)
                {
                    fs.Dispose();
                }
            }

            if (n_bytes_read <= 0)
            {
                return null;
            }

            // The downloaded body is treated as a 7z archive, and the update text comes from an
            // entry inside it.
            return LoadFromFile(file_path);
        }

        bool LoadUpdateFromDisk()
        {
            try
            {
                string executable_dir = Path.GetDirectoryName(Application.ExecutablePath);
                // Uses the URL's last path segment as a file name beside the executable; a URL
                // ending in /data/update.7z gives update.7z.
                string file_name = url.Substring(url.LastIndexOf('/') + 1);
                content = LoadFromFile(executable_dir + "\\" + file_name);
                if (SdSigCheck.VerifySignature(content, System.Text.Encoding.UTF8))
                {
                    return true;
                }
            }
            catch
            {
            }
            content = null;
            return false;
        }

        string LoadFromFile(string file_path)
        {
            St7z zip = new St7z(file_path);
            string temp_file_path = Path.Combine(App.Current.PrivateTempDir, "sdupdate.signed");

            // Extracts the sdupdate.signed entry into the private temp directory and returns its
            // UTF-8 text, or returns null when extraction fails.
            if (zip.ExtractFile("sdupdate.signed", temp_file_path, null))
            {
                using (System.IO.StreamReader file = new System.IO.StreamReader(temp_file_path, System.Text.Encoding.UTF8))
                {
                    return file.ReadToEnd();
                }
            }
            return null;
        }

        void ExecuteCommand(XmlNode command)
        {
            // GetVersion turns empty bound strings into these same defaults of 0 and 99999999, and
            // the range check includes both ends.
            SdVersion min_version = GetVersion(command.GetAttributeValue("MinVer", "0"), "0");
            SdVersion max_version = GetVersion(command.GetAttributeValue("MaxVer", "99999999"), "99999999");

            if (WithinVersionRange(min_version, max_version))
            {
                try
                {
                    // Unknown element names are ignored. An exception in one command is swallowed
                    // so the remaining commands still run.
                    switch (command.Name)
                    {
                        case "Insert": ExecuteInsertCommand(command); break;
                        case "DeleteFrom": ExecuteDeleteCommand(command); break;
                        case "Update": ExecuteUpdateCommand(command); break;
                        case "Sql": ExecuteSQLCommand(command); break;

                    }
                }
                catch { }
            }
        }

        void ExecuteInsertCommand(XmlNode command)
        {
            string table_name = command.GetAttributeValue("Table", null);
            if (string.IsNullOrEmpty(table_name))
            {
                return;
            }
            // Each Row child becomes one insert: every child element's name is a column and its
            // inner text is the value. Rows with no fields are skipped.
            foreach (XmlNode row in command.ChildNodes)
            {
                if (row.Name == "Row")
                {
                    Sql sql = new Sql(db, table_name);
                    foreach (XmlNode field in row.ChildNodes)
                    {
                        sql.AddField(field.Name, field.InnerText);
                    }
                    if (sql.FieldList.Count > 0)
                    {
                        sql.Insert();
                    }
                }
            }
        }

        void ExecuteUpdateCommand(XmlNode command)
        {
            string table_name = command.GetAttributeValue("Table", null);
            if (string.IsNullOrEmpty(table_name))
            {
                return;
            }

            foreach (XmlNode row in command.ChildNodes)
            {
                if (row.Name == "Row")
                {
                    string where_clause = row.GetAttributeValue("Where", null);
                    // Rows without a Where attribute are skipped, and the attribute text is used
                    // as the where clause exactly as written.
                    if (!string.IsNullOrEmpty(where_clause))
                    {
                        Sql sql = new Sql(db, table_name);
                        sql.Where.Clause = where_clause;
                        foreach (XmlNode field in row.ChildNodes)
                        {
                            sql.AddField(field.Name, field.InnerText);
                        }
                        if (sql.FieldList.Count > 0)
                        {
                            sql.Update();
                        }
                    }
                }
            }
        }

        void ExecuteDeleteCommand(XmlNode command)
        {
            string table_name = command.GetAttributeValue("Table", null);
            if (string.IsNullOrEmpty(table_name))
            {
                return;
            }

            Sql sql = new Sql(db, table_name);
            string where_clause = command.GetAttributeValue("Where", null);
            // The Where attribute is optional here; without it, no clause is set before Delete is
            // called.
            if (!string.IsNullOrEmpty(where_clause))
            {
                sql.Where.Clause = where_clause;
            }
            sql.Delete();
        }

        void ExecuteSQLCommand(XmlNode command)
        {
            // The element's full inner text is run as one non-query statement.
            string sql = command.InnerText;

            if (!string.IsNullOrEmpty(sql))
            {
                Sql.ExecuteNonScalar(db, sql);
            }
        }



        SdVersion GetVersion(string s, string default_value)
        {
            if (string.IsNullOrEmpty(s))
            {
                return new SdVersion(SdVersion.Type.Major, default_value);
            }
            else
            {
                return new SdVersion(SdVersion.Type.Major, s);
            }
        }

        string GetMyVersion()
        {
            return App.Current.Version;

        }

        /// <summary>
        /// Both bounds are inclusive, and an empty application version compares as 0.
        /// </summary>
        bool WithinVersionRange(SdVersion min, SdVersion max)
        {
            SdVersion our_version = GetVersion(GetMyVersion(), "0");
            return (min <= our_version && max >= our_version);
        }
    }
}
