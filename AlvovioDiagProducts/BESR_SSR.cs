/*
 * Plugin entry point whose Init constructs one SSRProduct and then one BESRProduct, keeping
 * neither reference.
 */
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Os;



namespace Alvovio.Diag.Products {
   public class BESR_SSR : IPlugin {

     public void Init(ObjectName source)
      {
         new SSRProduct();
         new BESRProduct();
      }


   } // class BESR_SSR
} // Ns Alvovio.Diag.Products
