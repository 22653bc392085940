using System;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Net;

namespace Alvovio.Diag.Ui.Net3
{
    /// <summary>
    /// Uploads a saved report to the support FTP server, reporting progress through the worker
    /// it runs on (a status string, then the fraction sent as a double). The server is the
    /// SupportFtpServer application setting, else the support host.
    /// </summary>
    public class SupportFtpUploader
    {
        /// <summary>
        /// The support host, also named in the password request of a failed login.
        /// </summary>
        public const string DefaultServer = "ftp.upload.example";

        const string ServerSetting = "SupportFtpServer";

        const int BufferSize = 64 * 1024;

        readonly BackgroundWorker _Worker;

        public SupportFtpUploader(BackgroundWorker worker)
        {
            _Worker = worker;
        }

        /// <summary>
        /// Where the file was put on the server; null until an upload succeeded.
        /// </summary>
        public string Location { get; private set; }

        /// <summary>
        /// A message for the user about the last upload (an error); the caller clears it once
        /// shown.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// The server refused the credentials; the caller asks for others and uploads again.
        /// </summary>
        public bool IsLoginFailed { get; set; }

        public static string Server
        {
            get
            {
                string server = ConfigurationManager.AppSettings[ServerSetting];
                return string.IsNullOrEmpty(server) ? DefaultServer : server;
            }
        }

        /// <summary>
        /// Uploads the file, anonymously when credential is null. Returns false only when the
        /// worker was cancelled; a failure sets Message (or IsLoginFailed) and returns true.
        /// </summary>
        public bool UploadFileToSupport(string file, NetworkCredential credential)
        {
            Location = null;
            Message = null;
            IsLoginFailed = false;

            string uri = string.Format("ftp://{0}/{1}", Server, Path.GetFileName(file));
            _Worker.ReportProgress(0, uri);

            try
            {
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(uri);
                request.Method = WebRequestMethods.Ftp.UploadFile;
                request.UseBinary = true;
                request.Credentials = credential ?? new NetworkCredential("anonymous", string.Empty);

                using (FileStream source = File.OpenRead(file))
                {
                    long length = source.Length;
                    long sent = 0;
                    byte[] buffer = new byte[BufferSize];

                    using (Stream target = request.GetRequestStream())
                    {
                        int read;
                        while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            if (_Worker.CancellationPending)
                            {
                                request.Abort();
                                return false;
                            }

                            target.Write(buffer, 0, read);
                            sent += read;
                            _Worker.ReportProgress(0, length == 0 ? 1.0 : (double)sent / length);
                        }
                    }
                }

                using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                {
                    if (response.StatusCode == FtpStatusCode.ClosingData || response.StatusCode == FtpStatusCode.FileActionOK)
                    {
                        Location = uri;
                    }
                    else
                    {
                        Message = "Upload failed: " + response.StatusDescription;
                    }
                }
            }
            catch (WebException ex)
            {
                FtpWebResponse response = ex.Response as FtpWebResponse;
                if (response != null && response.StatusCode == FtpStatusCode.NotLoggedIn)
                {
                    IsLoginFailed = true;
                }
                else
                {
                    Message = "Upload failed: " + ex.Message;
                }
            }

            return true;
        }
    }
}
