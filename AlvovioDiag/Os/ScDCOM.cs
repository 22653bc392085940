using System;
using System.Management;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.WinApi;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os {
	/// <summary>
	/// Class that collects DCOM configuration
	/// </summary>
	public class ScDCOM: Collector {
		/// <summary>
		/// Base class method. Used by the framework to execute this script
		/// </summary>
		/// <returns>The status that determines the result of script cmd</returns>
		public override SdCmdTbl.Status Run() {
            // All rows go into one transaction. Errors inside the collection are caught and logged
            // there, so Run reports Success even when no DCOM setting was read.
            Sql.TransactionBegin(Db);
            CollectnDCOMProperties();
			Sql.TransactionEnd(Db);
			return SdCmdTbl.Status.Success;
		}

		/// <summary>
		/// Method that collects the properties of every
		/// DCOM application setting
		/// </summary>
		private void CollectnDCOMProperties() {
            // Each WMI instance gets a row object of its own. Each field is assigned only when WMI
            // returns a value for it, so the null checks below must stay in front of every
            // ToString call.
			// Wrap managed code to catch possible excpetions
			try {
                ManagementObjectSearcher objSearcher = new ManagementObjectSearcher(@"root\CIMV2",
                                                                              "SELECT * FROM Win32_DCOMApplicationSetting");
                foreach (ManagementObject DcomInfoObj in objSearcher.Get()) {
                    DCOM DcomInfoTbl = new DCOM();
                    if (DcomInfoObj["AppID"] != null)
                    {
                        DcomInfoTbl.AppID = DcomInfoObj["AppID"].ToString();
                    }
                    if (DcomInfoObj["AuthenticationLevel"] != null)
                    {
                        // Convert.ToInt32 throws on a value that is not numeric. The catch below
                        // then ends the loop, and the remaining instances are not read.
                        DcomInfoTbl.AuthenticationLevel = Convert.ToInt32(DcomInfoObj["AuthenticationLevel"]);
                    }
                    if (DcomInfoObj["Caption"] != null)
                    {
                        DcomInfoTbl.Caption = DcomInfoObj["Caption"].ToString();
                    }
                    if (DcomInfoObj["CustomSurrogate"] != null)
                    {
                        DcomInfoTbl.CustomSurrogate = DcomInfoObj["CustomSurrogate"].ToString();
                    }
                    if (DcomInfoObj["Description"] != null)
                    {
                        DcomInfoTbl.Description = DcomInfoObj["Description"].ToString();
                    }

                    if (DcomInfoObj["EnableAtStorageActivation"] != null)
                    {
                        DcomInfoTbl.EnableAtStorageActivation = DcomInfoObj["EnableAtStorageActivation"].ToString();
                    }
                    if (DcomInfoObj["LocalService"] != null)
                    {
                        DcomInfoTbl.LocalService = DcomInfoObj["LocalService"].ToString();
                    }
                    if (DcomInfoObj["RemoteServerName"] != null)
                    {
                        DcomInfoTbl.RemoteServerName = DcomInfoObj["RemoteServerName"].ToString();
                    }
                    if (DcomInfoObj["RunAsUser"] != null)
                    {
                        DcomInfoTbl.RunAsUser = DcomInfoObj["RunAsUser"].ToString();
                    }
                    if (DcomInfoObj["ServiceParameters"] != null)
                    {
                        DcomInfoTbl.ServiceParameters = DcomInfoObj["ServiceParameters"].ToString();
                    }
                    if (DcomInfoObj["SettingID"] != null)
                    {
                        DcomInfoTbl.SettingID = DcomInfoObj["SettingID"].ToString();
                    }
                    if (DcomInfoObj["UseSurrogate"] != null)
                    {
                        DcomInfoTbl.UseSurrogate = DcomInfoObj["UseSurrogate"].ToString();
                    }
                    DcomInfoTbl.Write(Db);
                }
            } catch (Exception ex) {
                // Logged as an Info entry with the full exception text.
                Log(new CmdLogEntry(new ObjectName(this), SdCmdLogTbl.EntryType.Info, ex.ToString()), false);
            }
		}
	}
}
