/*
 * Groups the scan options and the extra scan paths; only ScanLP starts selected.
 */
using System.Collections.Generic;

namespace Alvovio.Diag.Ui
{
    public class LpSettings
    {
        public LpScanBool ScanLP { get; set; }
        public LpScanBool ScanProgramFiles { get; set; }
        public LpScanBool ScanAdditional { get; set; }
        public List<ScanMore> ScanMoreList { get; set; }

        public LpSettings()
        {
            ScanMoreList = new List<ScanMore>();
            ScanLP = new LpScanBool(true);
            ScanProgramFiles = new LpScanBool();
            ScanAdditional = new LpScanBool();
        }
        /// <summary>
        /// MemberwiseClone copies references only, so the clone shares its three LpScanBool objects
        /// and ScanMoreList with the original.
        /// </summary>
        public LpSettings Clone()
        {
            return MemberwiseClone() as LpSettings;
        }
    }
}
