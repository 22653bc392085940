using System;
using Alvovio.Diag;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Products
{
   /// <summary>
   /// Stores the anti-spam update time as a tick count in a Datetime product setting;
   /// DateTime.MinValue ticks, that is 0, when the value is missing or reading fails.
   /// </summary>
   public class SPAMUpdateDate : DataFormatter
   {
      public override SdCmdTbl.Status Run()
      {
         ScriptItem scriptItem;
         DateTime DtUpdate = DateTime.MinValue;
         SdCmdTbl.Status LocalStatus = SdCmdTbl.Status.NotDetermined;
         string UpdateDtSetting = "SMSMSE.SPAM.UpdateDateTime";

         try
         {
            if (ScriptItemList.TryGetValue(ForName, out scriptItem))
            {
               DateTime localFileTime = StRegValue.Lookup(Db,
                                                          ((ScRegValue)scriptItem).Uid).FiletimeValue;

                //File value write out as local date and then synchronize it
                // to UTC. This is done to remove any timezone information.
               DateTime utcFileTime = localFileTime.ToUniversalTime();
               // The UTC wall-clock fields are labelled as UTC: at UTC+2, a local 12:00 is stored
               // as 10:00.
               DtUpdate = new DateTime(utcFileTime.Year,
                  utcFileTime.Month,
                  utcFileTime.Day,
                  utcFileTime.Hour,
                  utcFileTime.Minute,
                  utcFileTime.Second,
                  DateTimeKind.Utc
                  );
               LocalStatus = SdCmdTbl.Status.Success;
            }
         }
         catch (Exception)
         {
			LocalStatus = SdCmdTbl.Status.Error;
         }

         // Written even on failure, so consumers must treat 0 ticks as meaning no data.
         var ps = new SdProdSetting(UpdateDtSetting,
                                   DtUpdate.Ticks.ToString(),
                                   SMSMSE.ProductShortName,
                                   SdProdSettingTbl.Type.Datetime
                                   );
         ps.Write(Db);

         return LocalStatus;
      }
   }
}
