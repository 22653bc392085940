/*
 * Describes the IIS virtual directories and script mappings a console install is expected to have,
 * as small record types plus static getters that return a new list on each read.
 */
using System.Collections.Generic;

namespace Alvovio.Diag.Products
{
    class EPConsoleVDir
    {
        // Virtual Dir Name
        internal string Name { set; get; }
        // Virtual Dir Path
        internal string Path { set; get; }
        // Execution Permissions
        internal AccessFlags ExecutionPerms { set; get; }       
        
        internal EPConsoleVDir(string name, string path, AccessFlags perms)
        {
            this.Name = name;
            this.Path = path;
            this.ExecutionPerms = perms;
        }
    }

    class EPConsoleVDirs
    {
        /// <summary>
        /// Flag masks combined with bitwise OR; ScriptExePerm adds execute to the read-and-script
        /// pair in ScriptPerm.
        /// </summary>
        internal const AccessFlags ScriptExePerm = AccessFlags.AccessRead | AccessFlags.AccessExecute | AccessFlags.AccessScript;
        internal const AccessFlags ScriptPerm = AccessFlags.AccessRead | AccessFlags.AccessScript;

        /// <summary>
        /// Six entries: the root with an empty path, the content and package directories with no
        /// access, and three script directories with read, execute and script access.
        /// </summary>
        internal static List<EPConsoleVDir> DefaultVDirs
        {
            get
            {
                List<EPConsoleVDir> vdirs = new List<EPConsoleVDir>();

                //Default virtual directories

                vdirs.Add(new EPConsoleVDir("root", "", AccessFlags.AccessNoAccess));
                vdirs.Add(new EPConsoleVDir("content", "content", AccessFlags.AccessNoAccess));
                vdirs.Add(new EPConsoleVDir("ClientPackages", "ClientPackages", AccessFlags.AccessNoAccess));
                vdirs.Add(new EPConsoleVDir("Reporting", "Reporting", ScriptExePerm));
                vdirs.Add(new EPConsoleVDir("secars", "secars", ScriptExePerm));
                vdirs.Add(new EPConsoleVDir("secreg", "secreg", ScriptExePerm));

                return vdirs;
            }
        }


        // Returns the List of Virtual directories to be scanned
        internal static string[] VDirNames
        {
            get
            {
                // The five non-root names from DefaultVDirs, in a different order; root is not in
                // this list.
                string[] arrayToScan = new string[5] { "ClientPackages", "Reporting", "content", "secars", "secreg" };
                return arrayToScan;
            }
        }
    }

    class EPConsoleVDirApp
    {
        // Virtual directory name
        internal string VDirName { set; get; }
        // Script Map 
        internal string ScriptMap { set; get; }              
        // Sfn name
        internal bool sfnName { set; get; }

        /// <summary>
        /// sfnName is stored as given; the default table below sets it false, and the 2008 table
        /// sets it true.
        /// </summary>
        internal EPConsoleVDirApp(string name, string map, bool sfnName)
        {
            this.VDirName = name;
            this.ScriptMap = map;
            this.sfnName = sfnName;
        }
    }
    class EPConsoleVDirApps
    {
        /// <summary>
        /// Each map has a {0} composite-format placeholder inside the quoted path, left for a
        /// caller to fill. The maps end in ",1", and the two DLL maps also list GET,POST.
        /// </summary>
        internal static List<EPConsoleVDirApp> VDirAppsDefault
        {
            get
            {
                List<EPConsoleVDirApp> vdirapps = new List<EPConsoleVDirApp>();

                vdirapps.Add(new EPConsoleVDirApp("Reporting", @".php,""{0}\Php\php-cgi.exe"",1", false));
                vdirapps.Add(new EPConsoleVDirApp("secars", @"*,""{0}\bin\secars.dll"",1,GET,POST", false));
                vdirapps.Add(new EPConsoleVDirApp("secreg", @"*,""{0}\bin\secreg.dll"",1,GET,POST", false));

                return vdirapps;
            }
        }

        /// <summary>
        /// Covers only secars and secreg, with maps ending in ",0" and no verb list; Reporting has
        /// no entry here.
        /// </summary>
        internal static List<EPConsoleVDirApp> VDirApps2008
        {
            get
            {
                List<EPConsoleVDirApp> vdirapps = new List<EPConsoleVDirApp>();

                vdirapps.Add(new EPConsoleVDirApp("secars", @"*,""{0}\bin\secars.dll"",0", true));
                vdirapps.Add(new EPConsoleVDirApp("secreg", @"*,""{0}\bin\secreg.dll"",0", true));

                return vdirapps;
            }
        }
    }
}
