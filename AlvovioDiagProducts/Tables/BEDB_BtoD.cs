using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// One backup-to-disk device folder as Sc_BEDbBtoD stores it in BEDB_BtoDTbl.
    /// </summary>
    public class BEDB_BtoD : TableRow<BEDB_BtoD, BEDB_BtoDTbl>
    {
        [FieldProperty(typeof(BEDB_BtoDTbl), BEDB_BtoDTbl.Fields.BEDB_BtoD_BtoDUID_LTH)]
        public string BtoDUID { get; set; }

        [FieldProperty(typeof(BEDB_BtoDTbl), BEDB_BtoDTbl.Fields.BEDB_BtoD_DevName_LTH)]
        public string DevName { get; set; }

        [FieldProperty(typeof(BEDB_BtoDTbl), BEDB_BtoDTbl.Fields.BEDB_BtoD_DevPath_LTH)]
        public string DevPath { get; set; }

        [FieldProperty(typeof(BEDB_BtoDTbl), BEDB_BtoDTbl.Fields.BEDB_BtoD_MaxFileSz_LTH)]
        public int MaxFileSz { get; set; }

        [FieldProperty(typeof(BEDB_BtoDTbl), BEDB_BtoDTbl.Fields.BEDB_BtoD_MaxBUSets_LTH)]
        public int MaxBUSets { get; set; }

        [FieldProperty(typeof(BEDB_BtoDTbl), BEDB_BtoDTbl.Fields.BEDB_BtoD_DiskReserve_LTH)]
        public int DiskReserve { get; set; }

        [FieldProperty(typeof(BEDB_BtoDTbl), BEDB_BtoDTbl.Fields.BEDB_BtoD_MaxConcurrent_LTH)]
        public int MaxConcurrent { get; set; }

        [FieldProperty(typeof(BEDB_BtoDTbl), BEDB_BtoDTbl.Fields.BEDB_BtoD_Paused_LTH)]
        public bool Paused { get; set; }

        [FieldProperty(typeof(BEDB_BtoDTbl), BEDB_BtoDTbl.Fields.BEDB_BtoD_Enabled_LTH)]
        public bool Enabled { get; set; }

        [FieldProperty(typeof(BEDB_BtoDTbl), BEDB_BtoDTbl.Fields.BEDB_BtoD_BtoDType_LTHD)]
        public string BtoDType { get; set; }

        [FieldProperty(typeof(BEDB_BtoDTbl), BEDB_BtoDTbl.Fields.BEDB_BtoD_SCSIAddr_LTH)]
        public string SCSIAddr { get; set; }

        [FieldProperty(typeof(BEDB_BtoDTbl), BEDB_BtoDTbl.Fields.BEDB_BtoD_DevGUID_LTH)]
        public string DevGUID { get; set; }

        [FieldProperty(typeof(BEDB_BtoDTbl), BEDB_BtoDTbl.Fields.BEDB_BtoD_AllocateMaxSz_LTH)]
        public bool AllocateMaxSz { get; set; }
    }
}
