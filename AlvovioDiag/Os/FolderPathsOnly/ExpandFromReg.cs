/*
 * Expands each delimited variable in a string by treating it as a registry key path plus value
 * name, resolving that value to a directory and substituting the directory's native path. The
 * logging overload calls the "%"-delimited overload, which calls the general one.
 */
using System;
using System.Collections.Generic;

using Alvovio.Diag.Tables;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Os
{
  public class ExpandFromReg
  {
     public static string Value(Db db, Expand.By expandBy, string strValue, long cmdIdFk, ObjectName source)
     {
       // An empty result, meaning some variable was unresolved, is logged as a warning but still
       // returned.
       string value = Value(db, expandBy, strValue);
       if( string.IsNullOrEmpty( value ) )
         new SdCmdLog( cmdIdFk, source, SdCmdLogTbl.EntryType.Warning, "Unable to expand type "+expandBy.ToString()+" value: "+strValue ).Write(db);
       return value;
     }
     
     public static string Value(Db db, Expand.By expandBy, string strValue)
     {
         return Value(db, expandBy, strValue, "%", "%");
     }

     public static string Value(Db db, Expand.By expandBy, string strValue, string delimStart, string delimEnd)
     {
       string expandedStrValue = strValue;
       List<SdString.StrVar> svl;
       if (expandBy != Expand.By.NoExpand)
       {
         svl = SdString.StrVarList(strValue, delimStart, delimEnd);

         foreach (SdString.StrVar sv in svl)
         {
           switch (expandBy)
           {
             case Expand.By.RegExactValue:
               sv.Value = GetFolderPathFromRegValue(db, sv.Var, SystemView.Native);
               break;
             case Expand.By.RegExactValueWow64:
               sv.Value = GetFolderPathFromRegValue(db, sv.Var, SystemView.Emulated);
               break;
           }
         }

         // Substitution happens only after every variable has been looked up; any empty value
         // aborts with an empty string, so a partly expanded string is never returned.
         foreach (SdString.StrVar sv in svl)
         {
           if (string.IsNullOrEmpty(sv.Value))	// didn't find data for variable in string, return
             return string.Empty;

           expandedStrValue = expandedStrValue.Replace(sv.VarInStr, sv.Value);
         }
       }

       return expandedStrValue;
     }

     private static string GetFolderPathFromRegValue(Db db, string reg, SystemView systemView)
     {
       // For example, "HKLM\Software\X\Dir" splits into key "HKLM\Software\X" and value name
       // "Dir".
       string strKey = System.IO.Path.GetDirectoryName(reg);
       string strValueName = System.IO.Path.GetFileName(reg);
       // LookupFromRegistryValue throws when no directory is found; the catch turns that into an
       // empty string.
       try
       {
         DirectoryInfo dirInfo = DirectoryInfo.LookupFromRegistryValue(db, strKey, strValueName, systemView);
         return dirInfo.NativePath;
       }
       catch
       {
       }
       return "";
     }
  }
}
