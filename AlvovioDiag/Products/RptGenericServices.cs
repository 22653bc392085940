/*
 * A service reporter keyed by ForProduct that gathers knowledge-base entries in its own list. The
 * first time Run is called, it moves them into the base report's list with product-specific text
 * keys, then runs the service checks.
 */
using System;
using System.Collections.Generic;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;


namespace Alvovio.Diag {
  namespace Products {

    public class RptGenericServices : RptServices {

      public override string ShortName { get { return ForProduct; } }
      public override ObjectName Source { get { return new ObjectName(this, ForProduct); } }

      protected void AddKb(string title, int reportSubGuid, string purpose, string destUrl_ltid) {
         
        try
        {
          // A key ending in _LT becomes a lookup with a fallback: for ForProduct Foo, X_LT turns
          // into "|? Foo_X_LT|X_LT"; purpose is passed unchanged.
          if (title.EndsWith("_LT"))  
            title = "|? " + ForProduct + "_" + title + "|" + title;
          
          if (destUrl_ltid.EndsWith("_LT"))  
            destUrl_ltid = "|? " + ForProduct + "_" + destUrl_ltid + "|" + destUrl_ltid;

          base.RptKbList.Add(new RptKb(title, new ObjectName(DecoratedSource.Name, ShortName), reportSubGuid, purpose, destUrl_ltid));
        }
        catch (Exception ex)
        {
          System.Windows.Forms.MessageBox.Show(ex.StackTrace);
        }
      }

      /// <summary>
      /// Hides the base list; callers fill this one, and Run copies it into base.RptKbList through
      /// AddKb.
      /// </summary>
      public new List<RptKb> RptKbList { get; private set; }

      bool has_copied_kbs;

      public RptGenericServices() : base() {
        RptKbList = new List<RptKb>();
      }

      public override SdCmdTbl.Status Run() {
        // The flag makes the copy happen once, so repeated runs do not duplicate entries in the
        // base list.
        if (!has_copied_kbs) {
          foreach (RptKb entry in RptKbList) {
            AddKb(entry.Title, entry.ReportSubGuid, entry.Purpose, entry.DestUrl);
          }
          has_copied_kbs = true;
        }

        return base.Run();
      }

    }
  }
}
