/*
 * Records the process's current culture and the system's environment variables in the database.
 * ScCurrentCulture stores the culture's English name and two-letter language code, both as a
 * CurrentCulture record and in OsInfo.Current, plus a string showing how bytes 128 to 255 decode
 * under the default encoding. OsDosEnvironment runs the GetDosVariables command and writes each
 * variable as an OsVar row tagged Machine, Process or User. It then writes a grid view of those
 * rows, all inside one transaction. The private Write method reads variables through Environment
 * instead and adds a combined "User.LoggedOn" entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Management;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.NativeApi;
using Alvovio.Diag.Framework.NativeApi.Cmd;
using Alvovio.Diag.Tables;

using Microsoft.Win32;

namespace Alvovio.Diag.Os
{
    /// <summary>
    /// Class to collect current culture stuff
    /// </summary>
    public class CurrentCulture : DbVarClass<CurrentCulture>
    {
        /// <summary>
        /// Get dll
        /// </summary>
        protected override string Dll
        {
            get { return "Os.dll"; }
        }

        /// <summary>
        /// English name of the current culture
        /// </summary>
        public string EnglishCulture { get; set; }

        /// <summary>
        /// ISO Lang of the current culture
        /// </summary>
        public string IsoLang { get; set; }
    }

    /// <summary>
    /// CollectorClass to collect current culture stuff
    /// </summary>
    public class ScCurrentCulture : Collector
    {
        /// <summary>
        /// Runs the collecter and returns success or fail
        /// </summary>
        /// <returns>Status</returns>
        public override SdCmdTbl.Status Run()
        {
            CurrentCulture current_culture = new CurrentCulture();
            CultureInfo cInfo = CultureInfo.CurrentCulture;

            Sql.TransactionBegin(Db);
            current_culture.EnglishCulture = cInfo.EnglishName;
            // Each value goes both into the stored record and into OsInfo.Current, so other code
            // can read it without querying the database.
            OsInfo.Current.OsEnglishName = cInfo.EnglishName;
            current_culture.IsoLang = cInfo.TwoLetterISOLanguageName;
            OsInfo.Current.OsIsoLang = cInfo.TwoLetterISOLanguageName;
            current_culture.Write(Db);

            // Get AnsiCodePage mapping
            DbVar.Set<string>(Db, "AnsiCodePageMap", GetAnsiMapString(), new ObjectName(this));
            
            Sql.TransactionEnd(Db);

            return SdCmdTbl.Status.Success;
        }

        /// <summary>
        /// Constructs a string for AnsiCodePage mapping
        /// </summary>
        /// <returns>A mapping string</returns>
        private string GetAnsiMapString()
        {
            // Index i of the decoded string holds the character for byte i + 128. Bytes 0 to 127
            // are left out.
            Byte[] aByte = new Byte[128];
            // A Byte counter is enough because the loop stops at 128, which a byte can hold.
            for (Byte value = 0; value < 128; ++value)
            {   
                aByte[value] = (Byte)(value + 128);
            }

            // The result depends on the process's default encoding, so it records how the high
            // byte range maps on this machine.
            return Encoding.Default.GetString(aByte);
        }
    }

    /// <summary>
    /// CollectorClass to collect OsDos Environment stuff
    /// </summary>
    public class OsDosEnvironment : Collector
    {
        /// <summary>
        /// Runs the collecter and returns success or fail
        /// </summary>
        /// <returns>Status</returns>
        public override SdCmdTbl.Status Run()
        {

            // One OsVar is reused for every variable, so Name, Value and VarType are overwritten
            // before each Write.
            OsVar osVar = new OsVar();
            osVar.SystemView = SystemView.Wow64;

            Sql.TransactionBegin(Db);

            try
            {
                GetDosVariables command = new GetDosVariables();
                List<GetDosVariables.DosVarInfo> result;

                command.Run(out result);

                foreach (GetDosVariables.DosVarInfo var in result)
                {
                    osVar.Name = var.Name;
                    osVar.Value = var.Value;

                    // A target outside these three cases leaves VarType as it was set for the
                    // previous variable.
                    switch (var.Type)
                    {
                        case EnvironmentVariableTarget.Machine:
                            osVar.VarType = OsVarTbl.VarType.Machine;
                            break;
                        case EnvironmentVariableTarget.Process:
                            osVar.VarType = OsVarTbl.VarType.Process;
                            break;
                        case EnvironmentVariableTarget.User:
                            osVar.VarType = OsVarTbl.VarType.User;
                            break;
                    }
                    osVar.Write(Db);
                }
            }
            catch (Exception)
            {
            }

            // Runs even when the variable read fails, so the view is written and the transaction
            // closed whatever happens.
            WriteView(Db, new ObjectName(this));

            Sql.TransactionEnd(Db);

            return SdCmdTbl.Status.Success;
        }
        
        /// <summary>
        /// Stores environment variable for the target in database
        /// </summary>
        /// <param name="target">Environment variable target</param>
        /// <param name="varType">Variable type</param>
        private void Write(EnvironmentVariableTarget target, OsVarTbl.VarType varType)
        {
            string strUsername = "";
            string strLogonServer = "";

            OsVar osVar = new OsVar();
            osVar.VarType = varType;
            osVar.SystemView = SystemView.Wow64;

            try
            {
                // A failure while reading or writing stops the loop, but rows already written are
                // kept.
                foreach (DictionaryEntry entry in Environment.GetEnvironmentVariables(target))
                {
                    // if it's process variable, check for User.LoggedOn
                    if (target == EnvironmentVariableTarget.Process)
                    {
                        // Keys are compared case-sensitively, so only "USERNAME" and "LOGONSERVER"
                        // in exactly these forms are paired.
                        if (entry.Key.ToString().Equals("USERNAME"))
                        {
                            strUsername = entry.Value.ToString();
                        }
                        else if (entry.Key.ToString().Equals("LOGONSERVER"))
                        {
                            strLogonServer = entry.Value.ToString();
                        }
                        // Username and logon server is already read
                        if (!string.IsNullOrEmpty(strUsername) &&
                             !string.IsNullOrEmpty(strLogonServer))
                        {
                            osVar.Name = "User.LoggedOn";
                            osVar.Value = strLogonServer + "\\" + strUsername;
                            osVar.Write(Db);

                            // Clearing both values means a second pair would be needed to write
                            // another User.LoggedOn row.
                            strUsername = string.Empty;
                            strLogonServer = string.Empty;
                        }
                    }

                    // Every entry, including USERNAME and LOGONSERVER, is also written under its
                    // own name.
                    osVar.Name = entry.Key.ToString();
                    osVar.Value = entry.Value.ToString();
                    osVar.Write(Db);
                }
            }
            catch (Exception)
            {
            }
        }

        internal static void WriteView(Db db, ObjectName source)
        {
            Sql sql = new Sql(db, OsVarTbl.ToString());
            
            // Selects type, name and value, sorted by type and then by name, to be shown as a
            // grid.
            sql.AddFields(new Field[] {OsVarTbl.Type_LTHD, OsVarTbl.Name_LTH, OsVarTbl.Value_LTH});
            sql.AddOrderBy(OsVarTbl.Type_LTHD, Sql.OrderBy.Asc);
            sql.AddOrderBy(OsVarTbl.Name_LTH, Sql.OrderBy.Asc);

            // Only rows of the Machine, Process, User and Volatile types are shown.
            sql.Where.And(OsVarTbl.TypeI, SqlWhere.Operator.In, SqlWhere.InString((int)OsVarTbl.VarType.Machine, (int)OsVarTbl.VarType.Process, (int)OsVarTbl.VarType.User, (int)OsVarTbl.VarType.Volatile));

            // The view is filed under "Os_LT\Variables_LT" and tagged with the calling collector
            // as its source.
            new ScGridView(sql, source, "Os_LT\\Variables_LT").Write(db);
        }


    }
}
