/*
 * Gathers installed Windows updates from WMI's Win32_QuickFixEngineering class into
 * MSIOsUpdatesTbl and reads them back. CollectOsUpdates first calls IsOSSupportSBS, which checks
 * the recorded OS type. On the listed older systems, each hotfix is filtered against its Uninstall
 * registry key. On all other systems, WMI's Description supplies the release type and a formatted
 * name. Each accepted hotfix fills a fresh object through the private setters and is written by
 * Store, with the install date kept as a DateTime and exchanged as a yyyyMMdd string.
 */
using System;
using System.Data;
using System.Globalization;
using System.Management;
using Microsoft.Win32;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Framework.Win;
using SdOs = Alvovio.Diag.Framework.SdOs;
using RegKey = Alvovio.Diag.Framework.Win.RegKey;

namespace Alvovio.Diag.Os
{
	public class OSUpdatesInfo
	{
        /// <summary>
        /// The order must match the DataRow constructor, which reads positions 0 to 3 as ID, name,
        /// release type and install date.
        /// </summary>
        private static Field[] columns = { MSIOsUpdatesTbl.PatchID_LTH,
			MSIOsUpdatesTbl.PatchName_LTH,
            MSIOsUpdatesTbl.ReleaseType_LTH,
            MSIOsUpdatesTbl.InstalledOn_LTH
		};
        /// <summary>
        /// Returns only the first stored row, or null when the table is empty.
        /// </summary>
        public static OSUpdatesInfo LookupUpdates(Db db)
        {
            var sql = new Sql<MSIOsUpdatesTbl>(db);
            sql.AddFields(columns);
            var dt = sql.ExecuteRows();

            if (dt.Rows.Count > 0)
            {
                var info = new OSUpdatesInfo(dt.Rows[0]);
                return info;
            }
            return null;
        }
        /// <summary>
        /// If the 64-bit local machine registry view cannot be opened, the method returns before
        /// storing anything, whichever branch would have been taken.
        /// </summary>
        public static void CollectOsUpdates(Db db)
        {
            bool sbs_supported = IsOSSupportSBS(db);

            ObjectQuery hotFixesQuery = new ObjectQuery("SELECT * FROM Win32_QuickFixEngineering");
            ManagementObjectSearcher hotFixes = new ManagementObjectSearcher(hotFixesQuery);
            ManagementObjectCollection hotFixesCollection = hotFixes.Get();
            OSUpdatesInfo info;
            RegKey localKey;
            if (!RegKey.TryOpen(RegHive.Local, SystemView.Key64, out localKey))
                return ;
            // An exception while handling one hotfix, including one from Store, drops only that
            // hotfix and the loop continues. Enumerating the collection itself happens outside the
            // try, so errors there reach the caller.
            foreach (ManagementObject hotFix in hotFixesCollection)
            {

                try
                {
                    info = new OSUpdatesInfo();
                    info.m_Patch_ID = (string)hotFix["HotFixID"];
                    if (!sbs_supported)
                    {
                        // On the older systems a hotfix is kept only if its Uninstall key names
                        // OperatingSystem as parent and has a ReleaseType that is neither empty
                        // nor HotFix.
                        var query = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\" + info.m_Patch_ID;
                        var key = localKey.OpenSubkey(query);

                        var parent_key = key.GetStringValue("ParentKeyName", "");
                        if (String.IsNullOrEmpty(parent_key) || parent_key.CompareTo("OperatingSystem") != 0)
                        {
                            continue;
                        }
                        info.m_release_type = key.GetStringValue("ReleaseType", "");
                        if (String.IsNullOrEmpty(info.m_release_type)
                            || info.m_release_type.CompareTo("HotFix") == 0)
                        {
                            continue;
                        }
                        info.m_display_name = (string)hotFix["Description"];
                        info.m_install_date_string = (string)hotFix["InstalledOn"];
                    }
                    else
                    {

                        info.m_release_type = (string)hotFix["Description"];
                        // With a Description of Update and an ID of KB123, the name becomes
                        // "Update for Microsoft Windows (KB123)".
                        info.m_display_name = String.Format("{0} for Microsoft Windows ({1})", info.m_release_type, info.m_Patch_ID);

                        info.m_install_date_string = (string)hotFix["InstalledOn"];
                    }
                    info.Store(db);
                }
                catch (Exception)
                {
                }
            }
        }
        /// <summary>
        /// Returns false only for the six XP and 2000 types listed; any other OS type value counts
        /// as supported.
        /// </summary>
        private static bool IsOSSupportSBS(Db db)
        {
            var sd_sys = DbVarClass<SdSystem>.Lookup(db, App.Current.ExecutionDir);
            if (sd_sys.OsType == (SdOs.OsType.WxpSp3)
                || sd_sys.OsType == (SdOs.OsType.XpSp2)
                || sd_sys.OsType == (SdOs.OsType.Wxp)
                || sd_sys.OsType == (SdOs.OsType.W2kSp4)
                || sd_sys.OsType == (SdOs.OsType.W2kSp1)
                || sd_sys.OsType == (SdOs.OsType.W2k))
            {
                return false;
            }
            return true;
        }

        private OSUpdatesInfo(DataRow row)
        {
            m_Patch_ID = row[0].ToString();
            m_display_name = row[1].ToString();
            m_release_type = row[2].ToString();
            m_install_date_string = row[3].ToString();
        }

        public OSUpdatesInfo()
        {
        }

		public string m_Patch_ID
        {
            get;
            private set;
        }
		public string m_display_name
        {
            get;
            private set;
        }
		public string m_release_type
        {
            get;
            private set;
        }

		public DateTime m_install_date
		{
			get;
			private set;
		}

		public string m_install_date_string
		{
            // Formats as year, month and day with no separators; DateTime.MinValue gives year 1,
            // month 1, day 1.
            get { return m_install_date.ToString("yyyyMMdd"); }
			// The date is reset to DateTime.MinValue before parsing, so a null or unparseable
			// string leaves MinValue. Parsing uses the invariant culture rather than the machine's
			// culture.
			private set 
			{
				m_install_date = DateTime.MinValue;

				try
				{
					m_install_date = DateTime.Parse (value, CultureInfo.InvariantCulture);
				}
				catch (Exception){}

			}
		}

        /// <summary>
        /// Always returns true. An error raised by Insert propagates to CollectOsUpdates, whose
        /// catch skips that hotfix.
        /// </summary>
        bool Store(Db db)
        {
            var sql = new Sql<MSIOsUpdatesTbl>(db);
            sql.AddField(MSIOsUpdatesTbl.PatchID_LTH, m_Patch_ID);
            sql.AddField(MSIOsUpdatesTbl.PatchName_LTH, m_display_name);
            sql.AddField(MSIOsUpdatesTbl.InstalledOn_LTH, m_install_date_string);
            sql.AddField(MSIOsUpdatesTbl.ReleaseType_LTH, m_release_type);
            sql.Insert(DbException.Throw.SuppressDuplicateKeyError);
            return true;
        }
	}
}
