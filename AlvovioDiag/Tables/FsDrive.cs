using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// One logical drive, as ScDrives stores it in FsDriveTbl.
    /// </summary>
    public class FsDrive : TableRow<FsDrive, FsDriveTbl>
    {
        [FieldProperty(typeof(FsDriveTbl), FsDriveTbl.Fields.Name_LTH)]
        public string Name { get; set; }

        [FieldProperty(typeof(FsDriveTbl), FsDriveTbl.Fields.TypeI)]
        public int DriveType { get; set; }

        [FieldProperty(typeof(FsDriveTbl), FsDriveTbl.Fields.Type_LTHD)]
        public string DriveTypeStr { get; set; }

        [FieldProperty(typeof(FsDriveTbl), FsDriveTbl.Fields.FormatI, FsDriveTbl.Fields.Format_LTHD)]
        public FsDriveTbl.Format Format { get; set; }

        [FieldProperty(typeof(FsDriveTbl), FsDriveTbl.Fields.VolumeLabel_LTH)]
        public string VolumeLabel { get; set; }

        [FieldProperty(typeof(FsDriveTbl), FsDriveTbl.Fields.TotalSize_LTH)]
        public string TotalSizeStr { get; set; }

        [FieldProperty(typeof(FsDriveTbl), FsDriveTbl.Fields.TotalSizeI_LTH)]
        public long TotalSize { get; set; }

        [FieldProperty(typeof(FsDriveTbl), FsDriveTbl.Fields.TotalFreeSpace_LTH)]
        public string TotalFreeSpaceStr { get; set; }

        [FieldProperty(typeof(FsDriveTbl), FsDriveTbl.Fields.TotalFreeSpaceI_LTH)]
        public long TotalFreeSpace { get; set; }

        [FieldProperty(typeof(FsDriveTbl), FsDriveTbl.Fields.AvailableFreeSpace_LTH)]
        public string AvailableFreeSpaceStr { get; set; }

        [FieldProperty(typeof(FsDriveTbl), FsDriveTbl.Fields.AvailableFreeSpaceI_LTH)]
        public long AvailableFreeSpace { get; set; }
    }
}
