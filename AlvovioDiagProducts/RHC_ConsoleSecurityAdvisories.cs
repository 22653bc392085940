#region

using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;

#endregion

namespace Alvovio.Diag.Products
{
    /// <summary>
    ///     Create security advisory section for SEPM To be used by following RHC Report on EPM: Security
    ///     Advidsories SEPM: Security Advisories RC: Security Advisories SPC: Security Advisories
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling",
        Justification = "Many dependency")]
    public class RHC_ConsoleSecurityAdvisories : RHC_SecurityAdvisories
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="RHC_ConsoleSecurityAdvisories" /> class.
        /// </summary>
        public RHC_ConsoleSecurityAdvisories()
        {
            Name = "EPConsole_SecurityAdvisories";
            SetShortName = "EPConsole";
        }


        /// <summary>
        ///     Checks the version dependent configuration.
        /// </summary>
        /// <param name="advisory">The security advisory.</param>
        /// <param name="product">The SEP product.</param>
        /// <returns>The list contains RptTestSingleCol to be added to the result.</returns>
        protected override List<RptTest> CheckVersionDependentConfig(SdSecurityAdvisory advisory, SdProd product)
        {
            //
            // SYM09-007 has extra dependency on AMS
            //
            if (advisory.AdvisoryId.Equals("SYM09-007"))
            {
                StRegValue amsUsageCount = null;

                try
                {
                    // The native registry view is read first, and the 32-bit view second, so that
                    // AMSUsageCount is found whichever view it was written to. Lookup errors are
                    // treated as the value being absent.
                    amsUsageCount = StRegValue.LookupByPath
                        (Db, @"HKLM\SOFTWARE\Alvovio\InstalledApps", @"AMSUsageCount", SystemView.Native);
                }
                catch
                {
                }

                if (null == amsUsageCount) //Check the other registry view.
                {
                    try
                    {
                        amsUsageCount = StRegValue.LookupByPath
                            (Db, @"HKLM\SOFTWARE\Alvovio\InstalledApps", @"AMSUsageCount", SystemView.Wow64);
                    }
                    catch
                    {
                    }
                }

                // Any AMSUsageCount value counts as installed whatever its number, even 0, which
                // raises a Warning for this advisory.
                if (null != amsUsageCount) //AMS2 is installed.
                {
                    return new List<RptTest>()
                               {
                                   new RptTestSingleCol
                                       ("AMS", SdRptTbl.StatusType.Warning,
                                        string.Format
                                            ("| RHC_ConsoleSecurityAdvisories_AMS2Installed_LT|{0}|{1}_LT",
                                             advisory.AdvisoryId, advisory.AdvisoryId))
                               };
                }
                return new List<RptTest>()
                           {
                               new RptTestSingleCol("AMS", SdRptTbl.StatusType.Good,
                 string.Format("| RHC_ConsoleSecurityAdvisories_AMS2NotInstalled_LT|{0}|{1}_LT",
                               advisory.AdvisoryId, advisory.AdvisoryId))
                           };
            }

            // Advisories other than SYM09-007 add no extra tests, so an empty list means the base
            // class result stands alone.
            return new List<RptTest>();
            //no addtional tests need to be added.
        }
    }
}
