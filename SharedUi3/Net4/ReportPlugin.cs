/*
 * Holds one report plugin entry: its file name, which folder it lives in, and whether it runs. The
 * parameterless constructor lets settings deserialization create instances.
 */
using System.IO;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Ui.Net3.Report;
using System.Windows;

namespace Alvovio.Diag.Ui.Net4
{
    public class ReportPlugin
    {
        public enum LocationType
        {
            Report,
            Custom,
        }

        /// <summary>
        /// A bare file name that UserSettings joins to the Reports or ReportsCustom folder chosen
        /// by Location.
        /// </summary>
        public string File { get; set; }
        public LocationType Location { get; set; }
        public bool IsEnabled { get; set; }

        public ReportPlugin()
        {
        }

        public ReportPlugin(string file, LocationType location, bool isEnabled)
        {
            this.File = file;
            this.Location = location;
            this.IsEnabled = isEnabled;
        }
    }
}
