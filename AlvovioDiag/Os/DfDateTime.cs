/*
 * Reads the filetime of the registry value that the script item named ForName refers to, and
 * stores its tick count as a DateTime product setting keyed by Lookup and ShortName.
 */
using System;
using System.Linq;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os
{
  public class DfDateTime : DataFormatter
  {

    public enum ConversionType { Filetime }
    public ConversionType Conversion { get; set; }
    public string Lookup { get; set; }

    public override SdCmdTbl.Status Run()
    {
      try
      {
        ScriptItem siReg;
        if (ScriptItemList.TryGetValue(ForName, out siReg))
        {
          DateTime fileTime;
          ScRegValue reg = siReg as ScRegValue;
          if (reg.Uids.Count == 1)
          {
            fileTime = StRegValue.Lookup(Db, reg.Uids[0].uid).FiletimeValue;

            (new SdProdSetting(Lookup, fileTime.Ticks.ToString(), ShortName, SdProdSettingTbl.Type.DateTime)).Write(Db);
          }
        }
      }
      catch (System.Exception)
      {

      }

      // Success is reported whether or not a setting was written.
      return SdCmdTbl.Status.Success;

    }
  }
}
