/*
 * Turns strings that contain delimited variables into values taken from the database. Value finds
 * the variables with SdString.StrVarList, resolves each one by the chosen By scheme and
 * substitutes it, returning empty if any variable stays unresolved. ValueSet returns that one
 * result as a list, or for the two Multi schemes returns one string per matching row. The
 * overloads that take a command id and source write a DataNotCollected SdCmdLog entry when nothing
 * comes back; the others never log.
 */
using System;
using System.Collections.Generic;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    public class Expand
    {
        /// <summary>
        /// The first fourteen members are the distinct schemes, and the rest are aliases that share
        /// their values, so comparisons and switch cases treat an alias exactly like its target.
        /// Because NoExpansion is zero, default(By) skips expansion, as does every alias set to
        /// NoExpansion.
        /// </summary>
        public enum By
        {
            NoExpansion,
            ProductVar,
            FsRegMap,
            DbVar,
            WindowsFolderVar,
            DosUserVar,
            DosProcessVar,
            DosSystemVar,
            PathFromNativeRegValue,
            PathFromWow64RegValue,
            StringFromNativeRegValue,
            StringFromWow64RegValue,
            ProductVarMulti,
            FsRegMapMulti,
            /// <summary>
            /// Enum.ToString on a value shared by several names may return any of them, so log text
            /// built from expandBy.ToString() can show a different name from the one the caller
            /// used.
            /// </summary>
            Resource = NoExpansion,
            None = NoExpansion,
            NoExpand = NoExpansion,
            Literal = NoExpansion,
            Value = NoExpansion,
            RegExactValue = PathFromNativeRegValue,
            RegExactValueWow64 = PathFromWow64RegValue,
            RegKey = PathFromNativeRegValue,
            RegVal = StringFromNativeRegValue,
            RegValue64 = StringFromNativeRegValue,
            RegValue32 = StringFromWow64RegValue,
            RegExpSm = StringFromNativeRegValue,
            RegExpRd = StringFromWow64RegValue,
            Keep = NoExpansion,
            Manual = NoExpansion,
            Nothing = NoExpansion,
            Normal = FsRegMap,
            Data = FsRegMap,
            PathWithArch = WindowsFolderVar
        };

        /// <summary> Expand lookUpName into value using By scheme type</summary>
        /// <returns> value or string empty if no table is found</returns>
        static public string Value(Db db, By expandBy, string strValue, long cmdIdFK, ObjectName source)
        {
            // Null or empty input also comes back empty here, so it is logged just like a failed
            // lookup.
            string expandedValue = Value(db, expandBy, strValue);
            if (string.IsNullOrEmpty(expandedValue))
            {
                SdCmdLog log = new SdCmdLog(cmdIdFK, source, SdCmdLogTbl.EntryType.DataNotCollected, "Unable to expand type " + expandBy.ToString() + " value: " + strValue);
                log.Write(db);
            }
            return expandedValue;
        }

        /// <summary>Expand lookUpName into value using By scheme type
        /// This function will not log any error messages.</summary>
        /// <param name="db"></param>
        /// <param name="expandBy">Expand type</param>
        /// <param name="strValue">string that contains strings that needs expanding
        /// example For ProductVar type: "My Key.My Name" expand to value of product var with lookUpName=My Key matching name value My Name.
        /// example For DBVar type: My Var, expand based on name in Var only </param>
        /// <param name="delimStart">Delimiter to start variable in a string</param>
        /// <param name="delimEnd">Delimiter to end variable in a string</param>
        static public string Value(Db db, By expandBy, string strValue)
        {
            if(string.IsNullOrEmpty(strValue))
            {
                return string.Empty;
            }
            // The percent sign is the default start and end delimiter both here and in ValueSet.
            return Value(db, expandBy, strValue, "%", "%");
        }
        /// <returns> value or string empty if no table is found</returns>
        static public string Value(Db db, By expandBy, string strValue, string delimStart, string delimEnd)
        {
            if(string.IsNullOrEmpty(strValue))
            {
                return string.Empty;
            }
            string formattedStr = strValue;
            // With NoExpansion, or a string in which StrVarList finds no variables, the input
            // comes back unchanged.
            if (expandBy != By.NoExpansion)
            {
                //Find all the variables in string.
                List<SdString.StrVar> strVars = SdString.StrVarList(strValue, delimStart, delimEnd);
                //fill in all variable value.
                foreach(var strVar in strVars)
                {
                    // The Multi schemes assign no value here, so any variable they find stays
                    // empty and the whole expansion returns an empty string; they are only
                    // expanded through ValueSet.
                    switch(expandBy)
                    {
                        case By.DbVar:
                            // Exceptions from DbVar.Get and SdProdVar.Get are not caught here and
                            // reach the caller, whereas GetOsVar and GetFolderPath catch some
                            // failures and return an empty string.
                            strVar.Value = DbVar.Get<string>(db, strVar.Var);
                            break;
                        case By.ProductVar:
                            strVar.Value = SdProdVar.Get<string>(db, strVar.Var);
                            break;
                        case By.WindowsFolderVar:
                            // The four OS variable schemes differ only in the OsVarTbl.VarType
                            // they pass to GetOsVar.
                            strVar.Value = GetOsVar(db, OsVarTbl.VarType.WindowFolders, strVar.Var);
                            break;
                        case By.DosProcessVar:
                            strVar.Value = GetOsVar(db, OsVarTbl.VarType.Dos_Process, strVar.Var);
                            break;
                        case By.DosSystemVar:
                            strVar.Value = GetOsVar(db, OsVarTbl.VarType.Dos_Machine, strVar.Var);
                            break;
                        case By.DosUserVar:
                            strVar.Value = GetOsVar(db, OsVarTbl.VarType.Dos_User, strVar.Var);
                            break;
                        case By.FsRegMap:
                            strVar.Value = GetFolderPath(db, strVar.Var);
                            break;
                        case By.PathFromNativeRegValue:
                            // The Native and Wow64 registry schemes call the same two
                            // ExpandFromReg methods and differ only in the SystemView they pass.
                            strVar.Value = Os.ExpandFromReg.GetFolderPathFromRegValue(db, strVar.Var, SystemView.Native);
                            break;
                        case By.PathFromWow64RegValue:
                            strVar.Value = Os.ExpandFromReg.GetFolderPathFromRegValue(db, strVar.Var, SystemView.Wow64);
                            break;
                        case By.StringFromNativeRegValue:
                            strVar.Value = Os.ExpandFromReg.GetRegValue(db, strVar.Var, SystemView.Native);
                            break;
                        case By.StringFromWow64RegValue:
                            strVar.Value = Os.ExpandFromReg.GetRegValue(db, strVar.Var, SystemView.Wow64);
                            break;
                        case By.ProductVarMulti:
                            break;
                         case By.FsRegMapMulti:
                            break;
                    }
                }
                //Format string
                foreach(SdString.StrVar var in strVars)
                {
                    // All values are resolved before any replacement, and the first empty one
                    // aborts the whole result. For example, with two variables where the first
                    // resolves and the second does not, the method returns an empty string, not a
                    // half-expanded one.
                    if(string.IsNullOrEmpty(var.Value))
                    {//this will cause a DataNoCollectedError to be logged
                        return string.Empty;
                    }
                    // Replacements run in list order on the result so far, and each Replace swaps
                    // every occurrence, so a value that contains a later variable's text is
                    // expanded again by that later pass.
                    formattedStr = formattedStr.Replace(var.VarInStr, var.Value);
                }
            }
            return formattedStr;
        }

        /// <returns> Multiple values or empty list if no table is found</returns>
        static public List<string> ValueSet(Db db, By expandBy, string strValue, long cmdIdFK, ObjectName source)
        {
            List<string> expandedValue = ValueSet(db, expandBy, strValue, "%", "%");
            // Any empty result is logged here, including one caused by a null string or by a Multi
            // scheme that matched no rows.
            if (expandedValue == null || expandedValue.Count == 0)
            {
                SdCmdLog log = new SdCmdLog(cmdIdFK, source, SdCmdLogTbl.EntryType.DataNotCollected, "Unable to expand type " + expandBy.ToString() + " value: " + strValue);
                log.Write(db);
            }
            return expandedValue;
        }

        /// <returns> Multiple values or empty list if no table is found</returns>
        static public List<string> ValueSet(Db db, By expandBy, string strValue, string delimStart = "%", string delimEnd = "%")
        {
            // Only null is screened here; an empty string falls through, and every branch still
            // turns it into an empty list.
            if(strValue == null)
            {
                return (new List<string>());
            }
            // The Multi schemes are handled only here; every other scheme goes through Value and
            // yields at most one string.
            switch(expandBy)
            {
                case By.ProductVarMulti:
                    return GetProductVarMultiValueSet(db, strValue, delimStart, delimEnd);
                case By.FsRegMapMulti:
                    return GetFsRegMapMultiValueSet(db, strValue, delimStart, delimEnd);
                default:
                    // An unresolved variable gives an empty string, which becomes an empty list
                    // rather than a list holding one empty entry.
                    string expandedValue = Value(db, expandBy, strValue, delimStart, delimEnd);
                    if (string.IsNullOrEmpty(expandedValue))
                    {
                        return (new List<string>());
                    }
                    else
                    {
                        return (new List<string>(){expandedValue});
                    }
            }
        }

        /// <returns> Multiple values or empty list if no table is found</returns>
        static private List<string>GetProductVarMultiValueSet(Db db, string strValue, string delimStart, string delimEnd)
        {
            if(string.IsNullOrEmpty(strValue))
            {
                return (new List<string>());
            }

            List<SdString.StrVar> strVars = SdString.StrVarList(strValue, delimStart, delimEnd);
            // A string with no variables is returned unchanged as the only element, without
            // querying the database.
            if(strVars.Count == 0)
            {
                return (new List<string>{strValue});
            }

            // Only the first variable is expanded; any later ones stay in each result exactly as
            // written.
            SdString.StrVar prod = strVars[0];

            // Lookup names are matched against the variable name plus a dot and a percent sign as
            // a LIKE pattern, so the variable Office would match lookup names such as Office.Path
            // and Office.Version, and each match gives one result string.
            ICollection<SdProdVar> prods = SdProdVar.LookupList(db, 
                                                                new SqlWhere().And(SdProdVarTbl.LookupName, 
                                                                                    SqlWhere.Operator.Like, 
                                                                                    prod.Var + ".%"));
            List<string> valueSet = new List<string>();

            foreach(SdProdVar var in prods)
            {
                string newvalue = strValue.Replace(prod.VarInStr, var.Value);
                // A row is skipped only when the result is empty, which happens when the variable
                // makes up the whole string and the row's value is empty or null.
                if(!string.IsNullOrEmpty(newvalue))
                {
                    valueSet.Add(newvalue);
                }
            }
            return valueSet;
        }

        static private string GetOsVar(Db db, OsVarTbl.VarType type, string lookupName)
        {
            try
            {
                // The lookup name is matched with OsVarTbl's Like match type. Only a DbException
                // is turned into an empty string; any other exception reaches the caller.
                return OsVarTbl.Get<string>(db, type, lookupName, OsVarTbl.MatchType.Like);
            }
            catch(DbException)
            {
            }
            return string.Empty;
        }

        static private string GetFolderPath(Db db, string lookupName)
        {
            try
            {
                // Any exception from FsRegMap.GetPath is swallowed, so a failed path lookup looks
                // the same as a missing one.
                return FsRegMap.GetPath(db, lookupName);
            }
            catch(Exception)
            {
            }
            return string.Empty;
        }

        /// <returns> Multiple values or empty list if no table is found</returns>
        static private List<string>GetFsRegMapMultiValueSet(Db db, string strValue, string delimStart, string delimEnd)
        {
            if(string.IsNullOrEmpty(strValue))
            {
                return (new List<string>());
            }

            List<SdString.StrVar> strVars = SdString.StrVarList(strValue, delimStart, delimEnd);
            if(strVars.Count == 0)
            {
                return (new List<string>{strValue});
            }

            SdString.StrVar prod = strVars[0];

            // Rows are found by Name with the same pattern as the product variable set: the
            // variable name followed by a dot and a percent sign.
            ICollection<FsRegMap> fsReg = FsRegMap.LookupList(db, 
                                                                new SqlWhere().And(FsRegMapTbl.Name, 
                                                                                    SqlWhere.Operator.Like, 
                                                                                    prod.Var + ".%"));
            List<string> valueSet = new List<string>();

            foreach(FsRegMap reg in fsReg)
            {
                // Each matching row costs one more GetPath call by its name. Rows whose path is
                // empty are dropped, and exceptions from GetPath here reach the caller, unlike in
                // GetFolderPath.
                string path = FsRegMap.GetPath(db, reg.Name);
                if(!string.IsNullOrEmpty(path))
                {
                    valueSet.Add(strValue.Replace(strVars[0].VarInStr, path));
                }
            }
            return valueSet;
        }
    }
}
