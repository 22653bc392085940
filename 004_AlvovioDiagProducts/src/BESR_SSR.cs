using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Os;

using VoyagerSdc.ScriptEngine;
using T = Alvovio.Diag.LocaleTbl.StringTbl;
using LT = Alvovio.Diag.Locale.Json<Alvovio.Diag.Products.LtBESR_SSR>;

using Alvovio.Intel.Db.Utils;

namespace Alvovio.Diag.Products {
   public class BESR_SSR : IPlugin {

     /// <summary>
     /// Each product is constructed here but the instances are not kept.
     /// </summary>
     public void Init(ObjectName source)
      {
         new SSRProduct();
         new BESRProduct();
      }


   } // class BESR_SSR
} // Ns Alvovio.Diag.Products
