/*
 * Runs a configurable list of exception checks. The list is the XAML content property: the
 * parameterless constructor starts it empty, and the other constructor takes it as given. Run
 * calls IsSEPException, passing this reporter, on each entry whose Value is non-empty, skipping
 * the rest. Title returns the first RptTitleList entry whose status equals the current Status, or
 * the base title if none does.
 */
using System;
using System.Collections.Generic;
using Alvovio.Diag;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using System.Windows.Markup;

namespace Alvovio.Diag.Products
{
   [ContentProperty( "Exceptions" )]
   public class RptExceptions : ParameterizedReporter
   {
      public RptExceptions()
      {
         Exceptions = new List<DirectoryExceptionToCheck>();
      }

      protected sealed override String ReportName
      {
         get { return "RptExceptions"; }
      }

      public RptExceptions( List<DirectoryExceptionToCheck> exceptions )
      {
         Exceptions = exceptions;
      }

      public List<DirectoryExceptionToCheck> Exceptions { get; private set; }

      public override String Title
      {
         get
         {
            foreach (RptTitle rptTitle in RptTitleList)
            {
               if (Status == rptTitle.Status)
               {
                  return rptTitle.Title;
               }
            }
            return base.Title;
         }
      }

      public override SdCmdTbl.Status Run()
      {
         foreach (ExceptionToCheck exception in Exceptions)
         {
            if (!String.IsNullOrEmpty(exception.Value))
            {
               exception.IsSEPException(this);
            }
         }
         return SdCmdTbl.Status.Success;
      }
   }
}
