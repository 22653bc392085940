/*
 * Builds the tables of default network ports that a management console is expected to use, chosen
 * by console version. The SEPM getter creates a fresh list of four entries tagged "All", and each
 * versioned getter reads it and appends the entries for its release, such as the embedded database
 * on 2638 or the shutdown port at 8005 or 8765. GetDefaultConfigPorts turns a version string into
 * an SdVersion and tests thresholds from newest to oldest to pick one getter. Every read yields a
 * new list, so callers may change the result without affecting later reads.
 */
using System;
using System.Collections.Generic;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Products
{
    /// <summary>
    /// Holds only static getters and caches nothing, so each read rebuilds its list from the
    /// literal entries.
    /// </summary>
    class EPConsoleConfigPorts
    {
        /// <summary>
        /// Base entries shared by every version: IIS secured on 443 (optional), SQL Server on 1433,
        /// the remote console on 8443 and its login on 9090.
        /// </summary>
        internal static List<EPConsoleConfigPort> SEPM
        {
            get
            {
                // A new list per call is what lets the versioned getters append to SEPM's result
                // without those additions reaching other versions' lists.
                List<EPConsoleConfigPort> _defConfigPorts = new List<EPConsoleConfigPort>();
                _defConfigPorts.Add(new EPConsoleConfigPort("scm.iis.https.port", "All", "IIS Secured", "TCP", "LocalPort_LT", "Listen_LT", "System", 443,    "Optional "));
                // This is the only entry in the file that passes "RemotePort_LT" and
                // "Established_LT" rather than the local-port and listen pair.
                _defConfigPorts.Add(new EPConsoleConfigPort("SqlServer", "All", "SQL Database Server", "TCP", "RemotePort_LT", "Established_LT", "sqlserver.exe",1433, "Required "));
                _defConfigPorts.Add(new EPConsoleConfigPort("scm.server.port", "All", "Remote Management Console", "TCP", "LocalPort_LT", "Listen_LT", "SemSvc.exe", 8443, "Required "));
                _defConfigPorts.Add(new EPConsoleConfigPort("scm.http.port", "All", "Remote Management Console Login", "TCP", "LocalPort_LT", "Listen_LT", "SemSvc.exe", 9090, "Required "));            
                return _defConfigPorts;
            }
        }

        /// <summary>
        /// Version 11.0 table: the base four plus IIS on port 80, the embedded database on 2638,
        /// the shutdown port on 8005 and optional RADIUS over UDP on 1812, eight entries in all.
        /// </summary>
        internal static List<EPConsoleConfigPort> SEPM11
        {
            get
            {
                List<EPConsoleConfigPort> _defConfigPorts = SEPM;                
                _defConfigPorts.Add(new EPConsoleConfigPort("scm.iis.http.port", "11.0", "IIS", "TCP", "LocalPort_LT", "Listen_LT", "System", 80, "Required "));                          
                // Like every other entry, this one passes "LocalPort_LT" and "Listen_LT" in the two
                // state arguments.
                _defConfigPorts.Add(new EPConsoleConfigPort("Sybase", "11.0", "Alvovio Embedded Database", "TCP", "LocalPort_LT", "Listen_LT", "dbsrv9.exe", 2638, "Required "));
                _defConfigPorts.Add(new EPConsoleConfigPort("scm.shutdown.port", "11.0", "Tomcat Shutdown", "TCP", "LocalPort_LT", "Listen_LT", "SemSvc.exe", 8005, "Required "));
                _defConfigPorts.Add(new EPConsoleConfigPort("scm.RADIUS.port", "11.0", "RADIUS Communication", "UDP", "LocalPort_LT", "Listen_LT", "w3wp.exe", 1812, "Optional "));                
                return _defConfigPorts;
            }
        }

        /// <summary>
        /// Holds the same entries as SEPM11 except that the IIS port is 8014; only the order of the
        /// added entries differs.
        /// </summary>
        internal static List<EPConsoleConfigPort> SEPM11MR3
        {
            get
            {
                List<EPConsoleConfigPort> _defConfigPorts = SEPM;                
                _defConfigPorts.Add(new EPConsoleConfigPort("Sybase", "11.0", "Alvovio Embedded Database", "TCP", "LocalPort_LT", "Listen_LT", "dbsrv9.exe", 2638, "Required "));
                _defConfigPorts.Add(new EPConsoleConfigPort("scm.shutdown.port", "11.0", "Tomcat Shutdown", "TCP", "LocalPort_LT", "Listen_LT", "SemSvc.exe", 8005, "Required "));
                _defConfigPorts.Add(new EPConsoleConfigPort("scm.RADIUS.port", "11.0", "RADIUS Communication", "UDP", "LocalPort_LT", "Listen_LT", "w3wp.exe", 1812, "Optional "));
                _defConfigPorts.Add(new EPConsoleConfigPort("scm.iis.http.port", "11.0", "IIS", "TCP", "LocalPort_LT", "Listen_LT", "System", 8014, "Required "));                
                return _defConfigPorts;
            }
        }

        /// <summary>
        /// Matches SEPM11MR3 except that the shutdown port is 8765 instead of 8005.
        /// </summary>
        internal static List<EPConsoleConfigPort> SEPM11RU7
        {
            get
            {
                List<EPConsoleConfigPort> _defConfigPorts = SEPM;                
                _defConfigPorts.Add(new EPConsoleConfigPort("scm.RADIUS.port", "11.0", "RADIUS Communication", "UDP", "LocalPort_LT", "Listen_LT", "w3wp.exe", 1812, "Optional "));
                _defConfigPorts.Add(new EPConsoleConfigPort("Sybase", "11.0", "Alvovio Embedded Database", "TCP", "LocalPort_LT", "Listen_LT", "dbsrv9.exe", 2638, "Required "));
                _defConfigPorts.Add(new EPConsoleConfigPort("scm.iis.http.port", "11.0", "IIS", "TCP", "LocalPort_LT", "Listen_LT", "System", 8014, "Required "));                
                _defConfigPorts.Add(new EPConsoleConfigPort("scm.shutdown.port", "11.0", "Tomcat Shutdown", "TCP", "LocalPort_LT", "Listen_LT", "SemSvc.exe", 8765, "Required "));     
                return _defConfigPorts;                
            }
        }        

        /// <summary>
        /// 12.0 table: the IIS entry gives way to "scm.webserver.port" on 8014 owned by httpd.exe,
        /// RADIUS also moves to httpd.exe, the database process is dbsrv11.exe, and the added
        /// entries are tagged "12.0".
        /// </summary>
        internal static List<EPConsoleConfigPort> SEPM12
        {
            get
            {
                List<EPConsoleConfigPort> _defConfigPorts = SEPM;
                _defConfigPorts.Add(new EPConsoleConfigPort("scm.RADIUS.port", "12.0", "RADIUS Communication", "UDP", "LocalPort_LT", "Listen_LT", "httpd.exe", 1812, "Optional "));                
                _defConfigPorts.Add(new EPConsoleConfigPort("Sybase", "12.0", "Alvovio Embedded Database", "TCP", "LocalPort_LT", "Listen_LT", "dbsrv11.exe", 2638, "Required "));
                _defConfigPorts.Add(new EPConsoleConfigPort("scm.webserver.port", "12.0", "Client Communication", "TCP", "LocalPort_LT", "Listen_LT", "httpd.exe", 8014, "Required "));
                _defConfigPorts.Add(new EPConsoleConfigPort("scm.shutdown.port", "12.0", "Tomcat Shutdown", "TCP", "LocalPort_LT", "Listen_LT", "SemSvc.exe", 8765, "Required "));
                return _defConfigPorts;
            }
        }

        /// <summary>
        /// 12.1 table: the 12.0 set retagged "12.1" plus an optional AjaxSwing port 8045 and a
        /// required reporting console port 8445, ten entries in all.
        /// </summary>
        internal static List<EPConsoleConfigPort> SEPM121
        {
            get
            {
                List<EPConsoleConfigPort> _defConfigPorts = SEPM;
                _defConfigPorts.Add(new EPConsoleConfigPort("scm.RADIUS.port", "12.1", "RADIUS Communication", "UDP", "LocalPort_LT", "Listen_LT", "httpd.exe", 1812, "Optional "));                
                _defConfigPorts.Add(new EPConsoleConfigPort("Sybase", "12.1", "Alvovio Embedded Database", "TCP", "LocalPort_LT", "Listen_LT", "dbsrv11.exe", 2638, "Required "));
                _defConfigPorts.Add(new EPConsoleConfigPort("scm.webserver.port", "12.1", "Client Communication", "TCP", "LocalPort_LT", "Listen_LT", "httpd.exe", 8014, "Required "));
                _defConfigPorts.Add(new EPConsoleConfigPort("scm.ajaxswing.port", "12.1", "AjaxSwing", "TCP", "LocalPort_LT", "Listen_LT", "SemSvc.exe", 8045, "Optional "));
                _defConfigPorts.Add(new EPConsoleConfigPort("scm.reportingconsole.port", "12.1", "Reporting Console", "TCP", "LocalPort_LT", "Listen_LT", "httpd.exe", 8445, "Required "));
                _defConfigPorts.Add(new EPConsoleConfigPort("scm.shutdown.port", "12.1", "Tomcat Shutdown", "TCP", "LocalPort_LT", "Listen_LT", "SemSvc.exe", 8765, "Required "));
                return _defConfigPorts;
            }
        }

        /// <summary>
        /// Tests the thresholds from highest to lowest, and the first one met wins, so a version at
        /// or above 12.1 never reaches the 12.0 branch. A version at or above 11.0.3001.2224 but
        /// below 11.0.6300.803 gets SEPM11MR3, and anything below 11.0 falls through to the
        /// four-entry SEPM list.
        /// </summary>
        public static List<EPConsoleConfigPort> GetDefaultConfigPorts(string version)
        {           
            List<EPConsoleConfigPort> defConfigPorts = null;
            // Every threshold literal is also built with SdVersion.Type.DotWeb, so both sides of
            // each comparison use the same version type.
            SdVersion consoleVersion = new SdVersion(SdVersion.Type.DotWeb, version);
                                
            // 12.1 or greater
            if( consoleVersion >= new SdVersion(SdVersion.Type.DotWeb, "12.1") )
            {
                defConfigPorts = SEPM121;
            }
            //  12.0 or greater
            else if( consoleVersion >= new SdVersion(SdVersion.Type.DotWeb, "12.0") )
            {
                defConfigPorts = SEPM12;
            }
            //  11.0.6300.803 to 12.0
            else if( consoleVersion >= new SdVersion(SdVersion.Type.DotWeb, "11.0.6300.803") )
            {
                defConfigPorts = SEPM11RU7;
            }
            else if( consoleVersion >= new SdVersion(SdVersion.Type.DotWeb, "11.0.3001.2224") )
            {
                defConfigPorts = SEPM11MR3;
            }
            else if( consoleVersion >= new SdVersion(SdVersion.Type.DotWeb, "11.0") )
            {
                defConfigPorts = SEPM11;
            }
            else
            {
                defConfigPorts = SEPM;
            }
            
            // Every branch assigns a list, so the null start value never reaches the caller.
            return defConfigPorts;
        }
    }
}
