/*
 * Expands delimited tokens in a string with registry data, taking, per Expand.By mode, either a
 * value's text or the native path of the directory a value names. Percent signs are the default
 * delimiters, and the logging overload writes a warning when expansion yields an empty string.
 */
using System;
using System.Collections.Generic;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os
{
  public class ExpandFromReg
	{
    public static string Value(Db db, Alvovio.Diag.Tables.Expand.By expandBy, string strValue)
    {
      return Value(db, expandBy, strValue, "%", "%");
    }

		/// <summary>
		/// Replaces each delimited token with a registry value (the value's text, or for the path
		/// schemes the canonical path of the directory it names); if any token cannot be resolved,
		/// the whole result is empty rather than partly expanded.
		/// </summary>
		public static string Value(Db db, Alvovio.Diag.Tables.Expand.By expandBy, string strValue, string delimStart, string delimEnd)
		{
      string ret = strValue;     //// Default is no change

      if (expandBy != Alvovio.Diag.Tables.Expand.By.None)
      {
        List<SdString.StrVar> l = SdString.StrVarList(strValue, delimStart, delimEnd);
        foreach (SdString.StrVar v in l)
        {
          switch (expandBy)
          {
            case Alvovio.Diag.Tables.Expand.By.RegValue32:
              v.Value = GetRegValue(db, v.Var, SystemView.x86);
              break;
            case Alvovio.Diag.Tables.Expand.By.RegValue64:
              v.Value = GetRegValue(db, v.Var, SystemView.x64);
              break;
            case Alvovio.Diag.Tables.Expand.By.RegExactValue:
              v.Value = GetFolderPathFromRegValue(db, v.Var, SystemView.Native);
              break;
            case Alvovio.Diag.Tables.Expand.By.RegExactValueWow64:
              v.Value = GetFolderPathFromRegValue(db, v.Var, SystemView.Emulated);
              break;
          }
        }

        foreach (SdString.StrVar v in l)
        {
          if (string.IsNullOrEmpty(v.Value))
          {
            return string.Empty;
          }
          // Replace substitutes every occurrence of the token text, so a token repeated in the
          // input is expanded everywhere at once.
          ret = ret.Replace(v.VarInStr, v.Value);
        }
      }

      return ret;
		}

    internal static string GetRegValue(Db db, string reg, SystemView systemView)
    {
      string value;
      // The returned text is used as the key path and the out part as the value name.
      string key = SdString.BisectAtLast(reg, '\\', out value);
      try
      {
        StRegValue stRegValue = StRegValue.LookupByPath(db, key, value, systemView);        
        return stRegValue.Value;
      }
      catch
      {
        // Any lookup failure yields an empty string, which makes the caller return an empty result
        // for the whole input.
        return "";
      }
    }

    internal static string GetFolderPathFromRegValue(Db db, string reg, SystemView systemView)
    {
      string strValueName;
      string strKey = SdString.BisectAtLast(reg, '\\', out strValueName);
      try
      {
        // The directory's NativePath, not the raw registry text, is what gets substituted.
        DirectoryInfo dirInfo = DirectoryInfo.LookupFromRegistryValue(db, strKey, strValueName, systemView);
        return dirInfo.NativePath;
      }
      catch
      {
      }
      return "";
    }

    public static string Value(Db db, Alvovio.Diag.Tables.Expand.By expandBy, string strValue, long cmdIdFk, ObjectName source)
		{
			string ret = Value(db, expandBy, strValue);

			// Both an empty input and any unresolved token lead here, and the warning records the
			// mode and the original text.
			if (string.IsNullOrEmpty(ret))
			{
				(new SdCmdLog(cmdIdFk, source, SdCmdLogTbl.EntryType.Warning, "Unable to expand type " + expandBy + " value: " + strValue)).Write(db);
			}

			return ret;
		}
  }
}
