/*
 * Describes the Windows services that console checks expect, in two forms. EPConsoleService
 * records a name plus acceptable start modes, exit codes and flags, and EPConsoleServices groups
 * those records into standard, IIS, web-server and database sets, which AllConsole joins.
 * ForThisSystem and SybaseForThisSystem instead return ScService checks chosen by switching on
 * EPConsole.Local.MajorVersion. Each getter builds a new list on every read, so results are not
 * shared between reads.
 */
using System.Collections.Generic;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;

namespace Alvovio.Diag.Products
{
    /// <summary>
    /// Plain record of one service and the conditions a check should accept for it.
    /// </summary>
    internal class EPConsoleService
    {
        // Service name
        internal string ServiceName{set;get;}
        // Acceptable Start mode
        internal ScService.StartMode AcceptableStartModes{set;get;}
        // Acceptable exit codes
        internal int[] AcceptableExitCodes{set;get;}
        // To check for running state
        internal bool CheckForRunningState{set;get;}
        // Error if not installed
        internal bool ErrorIfNotInstalled{set;get;}

        /// <summary>
        /// Sets only the name, so the other properties keep their C# defaults: AcceptableExitCodes
        /// is null and both flags are false, ErrorIfNotInstalled included, though the longer
        /// constructor defaults it to true. Every EPConsoleService built in this file uses this
        /// form.
        /// </summary>
        internal EPConsoleService(string serviceName)
        {
            this.ServiceName = serviceName;
        }

        /// <summary>
        /// Full form; by default the running state is not checked and an absent service counts as
        /// an error.
        /// </summary>
        internal EPConsoleService(string serviceName, ScService.StartMode acceptableStartModes, int[] acceptableExitCodes, bool checkForRunningState= false, bool errorIfNotInstalled = true)
        {
            this.ServiceName = serviceName;
            this.AcceptableStartModes = acceptableStartModes;
            this.AcceptableExitCodes = acceptableExitCodes;
            this.CheckForRunningState = checkForRunningState;
            this.ErrorIfNotInstalled = errorIfNotInstalled;
        }
    }

    /// <summary>
    /// List of services that are tested as part of SEPM.
    /// </summary>
    internal class EPConsoleServices
    {
        /// <summary>
        /// Joins the four sets in the order standard, IIS, web server, database. HTTP, HTTPFilter,
        /// W3SVC and SamSs are in both the IIS and database sets, so each appears twice in the
        /// result, and a caller needing unique names has to remove the duplicates.
        /// </summary>
        internal static List<EPConsoleService> AllConsole
        {
            get
            {
                // Generate complete service list
                List<EPConsoleService> lService = new List<EPConsoleService>();
                lService.AddRange(ConsoleStandard);
                lService.AddRange(ConsoleIIS);
                lService.AddRange(ConsoleApache);
                lService.AddRange(ConsoleSybase);
                return lService;
            }
        }

        /// <summary>
        /// Seven names shared by every console layout.
        /// </summary>
        internal static List<EPConsoleService> ConsoleStandard
        {
            get
            {
                // SEPM standard services list
                List<EPConsoleService> serviceList = new List<EPConsoleService>();
                serviceList.Add(new EPConsoleService("semsrv"));
                serviceList.Add(new EPConsoleService("RpcSs"));
                serviceList.Add(new EPConsoleService("NAVENG"));
                serviceList.Add(new EPConsoleService("NAVEX15"));
                serviceList.Add(new EPConsoleService("SPBBCDrv"));
                serviceList.Add(new EPConsoleService("SRTSP"));
                serviceList.Add(new EPConsoleService("SRTSPL"));                
                return serviceList;
            }
        }

        internal static List<EPConsoleService> ConsoleIIS
        {
            get
            {
                // IIS services list
                List<EPConsoleService> serviceList = new List<EPConsoleService>();
                serviceList.Add(new EPConsoleService("IISADMIN"));
                serviceList.Add(new EPConsoleService("HTTP"));
                serviceList.Add(new EPConsoleService("HTTPFilter"));
                serviceList.Add(new EPConsoleService("W3SVC"));
                serviceList.Add(new EPConsoleService("SamSs"));                
                return serviceList;
            }
        }

        internal static List<EPConsoleService> ConsoleApache
        {
            get
            {
                // 12.-SEPM-Apache services list
                List<EPConsoleService> serviceList = new List<EPConsoleService>();
                serviceList.Add(new EPConsoleService("semwebsrv"));
                return serviceList;
            }
        }

        /// <summary>
        /// Database service ASANYs_sem5 followed by the same four names that ConsoleIIS lists.
        /// </summary>
        internal static List<EPConsoleService> ConsoleSybase
        {
            get
            {
                // 12.-SEPM-Sybase services list
                List<EPConsoleService> serviceList = new List<EPConsoleService>();
                serviceList.Add(new EPConsoleService("ASANYs_sem5"));
                serviceList.Add(new EPConsoleService("HTTP"));
                serviceList.Add(new EPConsoleService("HTTPFilter"));
                serviceList.Add(new EPConsoleService("W3SVC"));
                serviceList.Add(new EPConsoleService("SamSs"));
                return serviceList;
            }
        }

        /// <summary>
        /// A null EPConsole.Local, or a major version with no case, yields an empty list rather
        /// than an exception, so callers can iterate the result directly. The 11.0 case gets the
        /// IIS-based set, while 12.0, 12.1 and all three JAG values get the 12.x set.
        /// </summary>
        internal static List<ScService> ForThisSystem
        {
            get
            {
                if (EPConsole.Local == null)
                {
                    return new List<ScService>();
                }

                switch (EPConsole.Local.MajorVersion)
                {
                    case EPConsole.MajorVersion.SEP_EE_11_0:
                        return SepM11ForThisSystem;

                    case EPConsole.MajorVersion.SEP_SB_12_0:
                        return SepM12ForThisSystem;

                    case EPConsole.MajorVersion.SEP_EE_12_1:
                    case EPConsole.MajorVersion.SEP_SB_12_1:
                    case EPConsole.MajorVersion.SEP_UNK_12_1:
                    case EPConsole.MajorVersion.SEP_EE_JAG:
                    case EPConsole.MajorVersion.SEP_SB_JAG:
                    case EPConsole.MajorVersion.SEP_UNK_JAG:
                        return SepM12_1ForThisSystem;

                    default:
                        return new List<ScService>();
                }
            }
        }

        /// <summary>
        /// Returns one database check whose name depends on the version: the 12.1 values and the SB
        /// and UNK JAG values get SQLANYs_sem5, while SEP_EE_JAG and every other value get
        /// ASANYs_sem5, both accepting exit codes 0 and 1077. It reads EPConsole.Local without a
        /// null test, so it expects Local to be set.
        /// </summary>
        internal static List<ScService> SybaseForThisSystem
        {
            get
            {
                //check the console installed version
                switch (EPConsole.Local.MajorVersion)
                {
                    case EPConsole.MajorVersion.SEP_EE_12_1:
                    case EPConsole.MajorVersion.SEP_SB_12_1:
                    case EPConsole.MajorVersion.SEP_UNK_12_1:
                    case EPConsole.MajorVersion.SEP_SB_JAG:
                    case EPConsole.MajorVersion.SEP_UNK_JAG:
                        return new List<ScService>()
                        {
                            new ScService("SQLANYs_sem5", ScService.StartMode.Auto,
                                new int[] {0, 1077}, true, true, true)
                        };

                    case EPConsole.MajorVersion.SEP_EE_JAG:
                    default:
                        return new List<ScService>()
                        {
                            new ScService("ASANYs_sem5", ScService.StartMode.Auto,
                                new int[] {0, 1077}, true, true, true)
                        };
                }
            }
        }

        /// <summary>
        /// HTTP and HTTPFilter are the only entries with Manual start, ExitCodes.OkOrNeverRun and a
        /// false first flag; the other five are Auto with ExitCodes.Ok.
        /// </summary>
        private static List<ScService> SepM11ForThisSystem
        {
            get
            {
                List<ScService> checks = new List<ScService>();

                checks.Add(new ScService("semsrv", ScService.StartMode.Auto, ScService.ExitCodes.Ok, true, true, true));
                checks.Add(new ScService("IISADMIN", ScService.StartMode.Auto, ScService.ExitCodes.Ok, true, true, true));
                checks.Add(new ScService("HTTP", ScService.StartMode.Manual, ScService.ExitCodes.OkOrNeverRun, false, true, true));
                checks.Add(new ScService("HTTPFilter", ScService.StartMode.Manual, ScService.ExitCodes.OkOrNeverRun, false, true, true));
                checks.Add(new ScService("W3SVC", ScService.StartMode.Auto, ScService.ExitCodes.Ok, true, true, true));
                checks.Add(new ScService("RpcSs", ScService.StartMode.Auto, ScService.ExitCodes.Ok, true, true, true));
                checks.Add(new ScService("SamSs", ScService.StartMode.Auto, ScService.ExitCodes.Ok, true, true, true));

                return checks;
            }
        }

        /// <summary>
        /// Five checks mixing Auto, Boot and System start modes; IPSec is the only one passing
        /// false as its second flag.
        /// </summary>
        private static List<ScService> SepM12ForThisSystem
        {
            get
            {
                List<ScService> checks = new List<ScService>();

                checks.Add(new ScService("semsrv", ScService.StartMode.Auto, ScService.ExitCodes.Ok, true, true, true));
                checks.Add(new ScService("semwebsrv", ScService.StartMode.Auto, ScService.ExitCodes.Ok, true, true, true));
                checks.Add(new ScService("AFD", ScService.StartMode.Boot, ScService.ExitCodes.Ok, true, true, true));
                checks.Add(new ScService("IPSec", ScService.StartMode.System, ScService.ExitCodes.Ok, true, false, true));
                checks.Add(new ScService("Tcpip", ScService.StartMode.Boot, ScService.ExitCodes.Ok, true, true, true));

                return checks;
            }
        }

        /// <summary>
        /// Returns the 12.0 set unchanged, so 12.1 and JAG consoles are checked against the same
        /// five services.
        /// </summary>
        private static List<ScService> SepM12_1ForThisSystem
        {
            get
            {
                return SepM12ForThisSystem;
            }
        }
    }
}
