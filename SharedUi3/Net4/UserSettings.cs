/*
 * Keeps the per-user list of report plugins and runs them. LoadSettings either reloads the saved
 * list or, when no user config file exists, copies the Reports and ReportsCustom folders next to
 * that config and lists every .rpt file in Reports as enabled. RunPlugins then walks the list and
 * evaluates each enabled plugin's condition script. When that script returns true, it writes the
 * plugin's views into a database opened through the app. HasChanged records property sets since
 * the last load or save.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.ComponentModel;
using System.Linq;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Ui.Net3.Report;
using System.Windows;

namespace Alvovio.Diag.Ui.Net4
{
    public class UserSettings : ApplicationSettingsBase
    {
        private const string FolderReport = "Reports";
        private const string FolderCustom = "ReportsCustom";

        [UserScopedSettingAttribute()]
        public List<ReportPlugin> ReportPlugins
        {
            // Editing the returned list in place does not pass through the setter, so it neither
            // raises PropertyChanged nor sets HasChanged.
            get { return ((List<ReportPlugin>)(this["ReportPlugins"] )); }
            set { this["ReportPlugins"] = value; }
        }

        public string UserDataFolder
        {
            // This is the folder holding the per-user config file, and each read opens the
            // configuration again.
            get { return Path.GetDirectoryName(ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal).FilePath); }
        }

        public string UserDataReportsFolder 
        { 
            get { return Path.Combine(UserDataFolder, FolderReport); } 
        }

        public string UserDataReportsCustomFolder 
        { 
            get { return Path.Combine(UserDataFolder, FolderCustom); } 
        }

        public bool HasChanged { get; private set; }

        public UserSettings() 
        {
            HasChanged = false;
            PropertyChanged += new PropertyChangedEventHandler(UserSettings_PropertyChanged);
        }

        /// <summary>
        /// Setting a property through the indexer raises this, including the set in CreateSettings,
        /// so callers clear the flag afterwards.
        /// </summary>
        void UserSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            HasChanged = true;
        }

        public void LoadSettings()
        {
            var exeConfig = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
            if (exeConfig.HasFile)
            {
                Reload();
                // Cleared after Reload so a freshly loaded state does not count as a change.
                HasChanged = false;
            }
            else
            {
                // Config file missing, likely because this is the first time running 
                // this version of the program.
                CreateSettings();
            }
        } 
        
        private void CreateSettings()
        {
            // Copy plugins to appdata
            SdFile.CopyFolderAll(Path.Combine(App.Current.ExecutionDir, FolderReport), Path.Combine(UserDataFolder, FolderReport));
            SdFile.CopyFolderAll(Path.Combine(App.Current.ExecutionDir, FolderCustom), Path.Combine(UserDataFolder, FolderCustom));
            ReportPlugins = new List<ReportPlugin>();
            // Only the Reports folder is scanned, so files copied into ReportsCustom get no
            // entries here.
            CreatePlugins(Path.Combine(UserDataFolder, FolderReport), ReportPlugin.LocationType.Report);

            Save();
            // Save runs first so the new entries persist, then the flag raised by setting
            // ReportPlugins is cleared.
            HasChanged = false;
        }

        private void CreatePlugins(string pluginFolder, ReportPlugin.LocationType reportType)
        {
            string[] cachedPlugins = Directory.GetFiles(pluginFolder, "*.rpt");
            foreach (string rpt in cachedPlugins)
            {
                ReportPlugins.Add(new ReportPlugin(Path.GetFileName(rpt), reportType, true));
            }
        }

        public void RunPlugins()
        {
            string dir = Path.Combine(UserDataFolder, FolderReport);
            string dirCustom = Path.Combine(UserDataFolder, FolderCustom);
            foreach (ReportPlugin rp in ReportPlugins)
            {
                if (rp.IsEnabled) {
                    // For example, File "a.rpt" with Location Custom resolves to
                    // UserDataFolder\ReportsCustom\a.rpt; any Location other than Report takes the
                    // custom folder.
                    string file = (rp.Location == ReportPlugin.LocationType.Report)
                        ? Path.Combine(dir, rp.File)
                        : Path.Combine(dirCustom, rp.File);
                    RunPlugin(file);
                }
            }
        }
        
        private void RunPlugin(string file)
        {
            // Reading happens before the try, so a failure here leaves RunPlugin and ends the
            // RunPlugins loop.
            Plugin plugin = Plugin.Read(file);
            ScriptSharp engine = new ScriptSharp();
             
            // Run condition await desired result: 
            engine.Code = plugin.Condition.Code;
            try
            {
                // A result that is not a bool, or is false, skips the views; a null result throws
                // and is reported by the catch below.
                object result = engine.Run(new object[0]);
                // We need a bool
                if ((typeof(bool).Equals(result.GetType())) && ((bool)result))
                {
                    // Run code
                    ObjectName sdbName = new ObjectName();
                    
                    // The using block disposes the database once every view has been written.
                    using (Db db = App.Current.Sdb.OpenDb(sdbName))
                    {
                        // Add views from plugin
                        foreach (SdvView view in plugin.Views)
                        {
                            view.Write(db);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Each failing condition or view write shows its own message, and the loop
                // continues with the next plugin.
                MessageBox.Show(string.Format("Exception running plugin {0} script: {1}", Path.GetFileName(file), e.ToString()));
            }
        }
    }
}
