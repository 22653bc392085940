/*
 * Reports the security advisories for the product named by ShortName. Run looks the product up
 * and, if it is active, walks its advisories. A vulnerable version yields either the
 * version-dependent tests or a default warning. Version-independent tests are added for every
 * advisory. Each advisory that produced output gets a knowledge-base link, stored in a dictionary
 * and copied into RptKbList at the end. The count kept by AddTest decides whether a no-advisories
 * pass is reported.
 */
using System;
using System.Collections.Generic;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Products
{
    public class RHC_SecurityAdvisories : ParameterizedReporter
    {
        /// <summary>
        /// Incremented only by this class's AddTest, and read once in Run after the advisory loop.
        /// </summary>
        private int testCount = 0;
        /// <summary>
        /// Keyed by AdvisoryId, so an advisory recorded by both branches of Run keeps a single
        /// link; the later write wins.
        /// </summary>
        private Dictionary<string, RptKb> kbs_for_advisories = new Dictionary<string, RptKb>();

        public RHC_SecurityAdvisories() :
            base()
        {
            this.SetCategory = SdProdScanTbl.CategoryType.SECURITY_STATEMENTS;
        }

        protected override string ReportName
        { get { return "RptSecAdv"; } }

        protected string FullName
        { get; private set; }

        public override string Overview
        { get { return base.BuildLT("Overview", FullName); } }

        public override string Title
        { get { return base.BuildLT("Title", FullName); } }

        public override SdCmdTbl.Status Run()
        {
            SdProd product = SdProd.Lookup(Db, this.ShortName);
            if (product != null)
            {
                this.FullName = product.Name;

                // Inactive products skip the advisory loop, so testCount stays 0 and only
                // NoAdvisories and InstalledVersion are reported.
                if (product.Status == SdProdTbl.ProductStatus.ACTIVE)
                {
                    foreach (SdSecurityAdvisory sa in SdSecurityAdvisory.Lookup(this.Db, this.ShortName))
                    {
                        if (sa.AppliesToVersion(product.Version))
                        {
                            this.ShowKbForAdvisory(sa);

                            List<RptTest> version_dependent = this.CheckVersionDependentConfig(sa, product);
                            // Any version-dependent tests replace the generic vulnerable-version
                            // warning rather than adding to it.
                            if (version_dependent.Count > 0)
                            {
                                version_dependent.ForEach(test => { AddTest(test); });
                            }
                            else
                            {
                                AddTest(new RptTestSingleCol(sa.AdvisoryId, SdRptTbl.StatusType.PASS_WARNING,
                                    BuildLT(sa, product)));
                            }
                        }

                        // Runs even when the installed version is not vulnerable, so configuration
                        // checks apply to every advisory listed for the product.
                        List<RptTest> version_independent = this.CheckVersionIndependentConfig(sa, product);
                        version_independent.ForEach(test => { AddTest(test); });
                        if (version_independent.Count > 0)
                        {
                            this.ShowKbForAdvisory(sa);
                        }
                    }
                }

                // A version-independent hook can return an empty list, so zero here means no test
                // was produced at all, not that no advisories exist.
                if (testCount == 0)
                {
                    AddTest(new RptTestSingleCol("NoAdvisories", SdRptTbl.StatusType.PASS, "RptSecAdv_NoAdvisories_LT"));
                }
                AddTest(new RptTestSingleCol("InstalledVersion", SdRptTbl.StatusType.INFO,
                        BuildLT("InstalledVersion", product.Name, product.Version)));
            }

            // Runs even when the product lookup failed; the dictionary is then empty.
            this.RptKbList.AddRange(this.kbs_for_advisories.Values);
            // Sorts the whole list, including entries added before Run, by source name with
            // culture-aware string comparison.
            this.RptKbList.Sort((a, b) => { return a.Source.Name.CompareTo(b.Source.Name); });

            return SdCmdTbl.Status.PASS;
        }

        /// <summary>
        /// Declared without override, so it hides the base method, and calls made through a
        /// base-typed reference bypass the count.
        /// </summary>
        public void AddTest(RptTest test)
        {
            this.testCount++;
            base.AddTest(test);
        }

        private void ShowKbForAdvisory(SdSecurityAdvisory advisory)
        {
            this.kbs_for_advisories[advisory.AdvisoryId] = new RptKb(
                BuildLT("Advisory", advisory.AdvisoryId, advisory.AdvisoryId + "_LT"),
                new ObjectName(advisory.AdvisoryId + "." + this.ShortName),
                advisory.AdvisoryGuid,
                "Security advisory " + advisory.AdvisoryId,
                advisory.AdvisoryUrl);
        }

        /// <summary>
        /// Returns an empty list here; an overriding reporter can return tests that stand in for
        /// the default warning.
        /// </summary>
        protected virtual List<RptTest> CheckVersionDependentConfig(SdSecurityAdvisory advisory, SdProd product)
        {
            return new List<RptTest>();
        }
        protected virtual List<RptTest> CheckVersionIndependentConfig(SdSecurityAdvisory advisory, SdProd product)
        {
            return new List<RptTest>();
        }

        private string BuildLT(SdSecurityAdvisory advisory, SdProd product)
        {
            return BuildLT("VulnerableVersion", product.Name, product.Version, advisory.AdvisoryId, advisory.AdvisoryId + "_LT");
        }
    }
}
