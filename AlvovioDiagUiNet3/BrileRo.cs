using System;

using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Ui.Net3
{
    /// <summary>
    /// The application object of the WPF front end: the framework's App (App.Current is this
    /// object), built on first use, plus the folder the user last saved a report to.
    /// </summary>
    public class BrileRo : App
    {
        /// <summary>
        /// Built in the static constructor, so App.Current is set as soon as any member of
        /// BrileRo is first touched (AppWpf.AppStartup does it before InitApp).
        /// </summary>
        static readonly BrileRo _Instance;

        static string _DefaultSaveFolder;

        static BrileRo()
        {
            _Instance = new BrileRo();
        }

        BrileRo()
        {
        }

        public static new BrileRo Current
        {
            get { return _Instance; }
        }

        /// <summary>
        /// Folder a report is saved to: the -dest folder, else the desktop, until the user picks
        /// another one, which is then kept for the rest of the run.
        /// </summary>
        public static string DefaultSaveFolder
        {
            get
            {
                if (string.IsNullOrEmpty(_DefaultSaveFolder))
                {
                    string destDir = Current.CmdLine.GetCmdOption<string>(CmdLineOption.dest);
                    _DefaultSaveFolder = string.IsNullOrEmpty(destDir)
                        ? Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory)
                        : destDir;
                }
                return _DefaultSaveFolder;
            }
            set { _DefaultSaveFolder = value; }
        }
    }
}
