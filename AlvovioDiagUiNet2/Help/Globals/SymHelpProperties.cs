using System;
using System.IO;
using Alvovio.Diag.Framework;

namespace Alvovio.Help.Globals
{
    /// <summary>
    /// The properties of the running app as this front end reads them. The app object itself is
    /// the framework's App (made as SymHelp); this layer names its command line as given to
    /// this instance and hands out its private temp directory as something to dispose of.
    /// </summary>
    public abstract class SymHelpProperties : App
    {
        protected SymHelpProperties()
        {
        }

        /// <summary>
        /// The app of this process, or null before it is made.
        /// </summary>
        public static new SymHelpProperties Current
        {
            get { return App.Current as SymHelpProperties; }
        }

        /// <summary>
        /// The command line this instance was started with.
        /// </summary>
        public CmdLine InstanceCmdLine
        {
            get { return CmdLine; }
        }

        /// <summary>
        /// The directory of this run in the temp directory; disposing of it deletes it with its
        /// files. Null until the app is initialized.
        /// </summary>
        public new TempDirectory PrivateTempDir
        {
            get
            {
                string path = base.PrivateTempDir;
                return string.IsNullOrEmpty(path) ? null : new TempDirectory(path);
            }
        }
    }

    /// <summary>
    /// A directory of temporary files; disposing of it deletes it and all it holds.
    /// </summary>
    public class TempDirectory : IDisposable
    {
        public TempDirectory(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }

        /// <summary>
        /// Files still open elsewhere keep the directory; that is not an error at shutdown.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (Directory.Exists(Path))
                {
                    Directory.Delete(Path, true);
                }
            }
            catch (Exception)
            {
            }
        }

        public override string ToString()
        {
            return Path;
        }
    }
}
