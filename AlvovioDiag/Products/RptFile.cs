/*
 * Checks file sizes against warning and error thresholds and adds one test row for each expanded
 * path. Each RptFile names files and may carry its own thresholds and direction. RptFileSize holds
 * report-wide defaults and a Files list that markup content fills through the ContentProperty
 * attribute. Run visits each file, AddFileTest expands it to paths and looks each one up, and
 * CheckFileSize merges the per-file and report-wide settings before picking the row. A threshold
 * of zero means unset, and the KB, MB and GB properties are views over the byte fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Os;
using System.IO;
using System.Windows.Markup;
using Alvovio.Diag.Products;

namespace Alvovio.Diag.Products
{
    public class RptFile : ScFile
    {
        public enum Direction { LargerIsBad, SmallerIsBad };

        /// <summary>
        /// Zero means no per-file warning threshold, so the report-wide value applies.
        /// </summary>
        public UInt64 WarnSizeBytes { get; set; }

        /// <summary>
        /// The getter floors by shifting, so 1,572,864 bytes reads as 1536 KB. The setter clamps to
        /// the largest input that still fits in 64 bits after the 10-bit shift, so no high bits are
        /// lost.
        /// </summary>
        public UInt64 WarnSizeKB
        {
            get { return WarnSizeBytes >> 10; }
            set { WarnSizeBytes = Math.Min(value, (UInt64)0x003FFFFFFFFFFFFFL) << 10; }
        }

        /// <summary>
        /// Works the same way in MB: setting 5 stores 5 &lt;&lt; 20 = 5,242,880 bytes, and the
        /// clamp keeps the 20-bit shift within 64 bits.
        /// </summary>
        public UInt64 WarnSizeMB
        {
            get { return WarnSizeBytes >> 20; }
            set { WarnSizeBytes = Math.Min(value, (UInt64)0x00000FFFFFFFFFFFL) << 20; }
        }

        /// <summary>
        /// Not rounded: 1,610,612,736 bytes reads as 1.5.
        /// </summary>
        public double WarnSizeGB
        {
            get { return (double)WarnSizeBytes / Math.Pow(2, 30); }
            set { WarnSizeBytes = GBToBytes(value); }
        }


        public UInt64 ErrorSizeBytes { get; set; }

        public UInt64 ErrorSizeKB
        {
            get { return ErrorSizeBytes >> 10; }
            set { ErrorSizeBytes = Math.Min(value, (UInt64)0x003FFFFFFFFFFFFFL) << 10; }
        }

        public UInt64 ErrorSizeMB
        {
            get { return ErrorSizeBytes >> 20; }
            set { ErrorSizeBytes = Math.Min(value, (UInt64)0x00000FFFFFFFFFFFL) << 20; }
        }

        public double ErrorSizeGB
        {
            get { return (double)ErrorSizeBytes / Math.Pow(2, 30); }
            set { ErrorSizeBytes = GBToBytes(value); }
        }


        /// <summary>
        /// Null means the report's InterpretAs is used.
        /// </summary>
        public Direction? InterpretAs { get; set; }

        /// <summary>
        /// A negative input becomes 0, and the product is capped at 2^64 before the cast; an input
        /// of 1.5 gives 1.5 × 2^30 = 1,610,612,736.
        /// </summary>
        internal static UInt64 GBToBytes(double d)
        {
            return (UInt64)Math.Min(Math.Max(d, 0.0) * Math.Pow(2, 30), Math.Pow(2, 64));
        }
    }

    /// <summary>
    /// Child elements in markup are added to Files.
    /// </summary>
    [ContentPropertyAttribute("Files")]
    public class RptFileSize : ParameterizedReporter
    {
        public List<RptFile> Files { get; private set; }

        /// <summary>
        /// The report-wide warning threshold, used for any file whose own value is zero; the unit
        /// views below work like those on RptFile.
        /// </summary>
        public UInt64 WarnSizeBytes { get; set; }

        public UInt64 WarnSizeKB
        {
            get { return WarnSizeBytes >> 10; }
            set { WarnSizeBytes = Math.Min(value, (UInt64)0x003FFFFFFFFFFFFFL) << 10; }
        }

        public UInt64 WarnSizeMB
        {
            get { return WarnSizeBytes >> 20; }
            set { WarnSizeBytes = Math.Min(value, (UInt64)0x00000FFFFFFFFFFFL) << 20; }
        }

        public double WarnSizeGB
        {
            get { return (double)WarnSizeBytes / Math.Pow(2, 30); }
            set { WarnSizeBytes = RptFile.GBToBytes(value); }
        }


        public UInt64 ErrorSizeBytes { get; set; }

        public UInt64 ErrorSizeKB
        {
            get { return ErrorSizeBytes >> 10; }
            set { ErrorSizeBytes = Math.Min(value, (UInt64)0x003FFFFFFFFFFFFFL) << 10; }
        }

        public UInt64 ErrorSizeMB
        {
            get { return ErrorSizeBytes >> 20; }
            set { ErrorSizeBytes = Math.Min(value, (UInt64)0x00000FFFFFFFFFFFL) << 20; }
        }

        public double ErrorSizeGB
        {
            get { return (double)ErrorSizeBytes / Math.Pow(2, 30); }
            set { ErrorSizeBytes = RptFile.GBToBytes(value); }
        }


        /// <summary>
        /// Not nullable, so unless it is set it holds LargerIsBad, the enum's first value.
        /// </summary>
        public RptFile.Direction InterpretAs { get; set; }


        public RptFileSize() : base()
        {
            // Created here because the setter is private, so callers add to this list rather than
            // replace it.
            Files = new List<RptFile>();
        }

        protected override sealed string ReportName
        {
            get { return "RptFileSize"; }
        }

        public override SdCmdTbl.Status Run()
        {
            Files.ForEach(file => AddFileTest(file));

            return SdCmdTbl.Status.Success;
        }

        private void AddFileTest(RptFile file)
        {
            // Each expanded path gets its own row, so one RptFile can yield several rows.
            List<string> paths = file.Expand(this);

            foreach (var path in paths)
            {
                try
                {
                    var pFile = Os.FileInfo.LookupByPath(Db, path, file.SystemView);
                    // A missing file gives an Info row, and an exception gives an Unknown row for
                    // that path only, so the loop goes on to the next path.
                    if (pFile.Exists)
                    {
                        AddTest(CheckFileSize(file, path, pFile.Size));
                    }
                    else
                    {
                        AddTest(new RptTestSingleCol(path, SdRptTbl.StatusType.Info,
                            BuildLT("FileNotFound", path)));
                    }
                }
                catch
                {
                    AddTest(new RptTestSingleCol(path, SdRptTbl.StatusType.Unknown,
                        BuildLT("NoFileData", path)));
                }
            }
        }

        private RptTestSingleCol CheckFileSize(RptFile file, string path, ulong size)
        {
            // minSize holds the warning threshold and maxSize the error threshold, whatever the
            // direction; a per-file zero falls back to the report-wide value.
            UInt64 minSize = file.WarnSizeBytes;
            if (minSize == 0) minSize = WarnSizeBytes;

            UInt64 maxSize = file.ErrorSizeBytes;
            if (maxSize == 0) maxSize = ErrorSizeBytes;

            string filename = Path.GetFileName(path);

            var direction = file.InterpretAs ?? InterpretAs;

            // SmallerIsBad tests the error threshold first and then the warning threshold, both
            // inclusive. With warning 10 MB, error 2 MB and a 5 MB file: 5 > 2 but 5 <= 10, so
            // Warning. Success rows report against the warning threshold when it is set, otherwise
            // against the error threshold; with neither set, only the size is reported.
            if (direction == RptFile.Direction.SmallerIsBad)
            {
                if (maxSize > 0 && size <= maxSize)
                    return new RptTestSingleCol(path, SdRptTbl.StatusType.Error,
                        BuildLT("FileSmallerThanMinimum", new object[] { path, filename, SdConvert.FormatSize((long)size), 
                                                                        SdConvert.FormatSize((long)maxSize) })); 
                    
                if (minSize > 0 && size <= minSize)
                    return new RptTestSingleCol(path, SdRptTbl.StatusType.Warning,
                        BuildLT("FileSmallerThanMinimumRecommended", new object[] { path, filename, SdConvert.FormatSize((long)size), 
                                                                                   SdConvert.FormatSize((long)minSize) }));
                if (minSize > 0)
                    return new RptTestSingleCol(path, SdRptTbl.StatusType.Success,
                        BuildLT("FileLargerThanMinimumRecommended", new object[] { path, filename, SdConvert.FormatSize((long)size), 
                                                                                   SdConvert.FormatSize((long)minSize) }));
                if (maxSize > 0)
                    return new RptTestSingleCol(path, SdRptTbl.StatusType.Success,
                        BuildLT("FileLargerThanMinimum", new object[] { path, filename, SdConvert.FormatSize((long)size), 
                                                                       SdConvert.FormatSize((long)maxSize) }));
                return new RptTestSingleCol(path, SdRptTbl.StatusType.Info,
                    BuildLT("FileSize", new object[] { path, filename, SdConvert.FormatSize((long)size) }));
            }
            else
            {
                // Any other direction is handled as LargerIsBad, the mirror image using >=. With
                // warning 100 MB, error 500 MB and a 200 MB file: below 500 but at least 100, so
                // Warning; a 50 MB file gets Success.
                if (maxSize > 0 && size >= maxSize)
                    return new RptTestSingleCol(path, SdRptTbl.StatusType.Error,
                        BuildLT("FileLargerThanMaximum", new object[] { path, filename, SdConvert.FormatSize((long)size), 
                                                                        SdConvert.FormatSize((long)maxSize) })); 
                if (minSize > 0 && size >= minSize)
                    return new RptTestSingleCol(path, SdRptTbl.StatusType.Warning,
                        BuildLT("FileLargerThanMaximumRecommended", new object[] { path, filename, SdConvert.FormatSize((long)size), 
                                                                                   SdConvert.FormatSize((long)minSize) }));
                if (minSize > 0)
                    return new RptTestSingleCol(path, SdRptTbl.StatusType.Success,
                        BuildLT("FileSmallerThanMaximumRecommended", new object[] { path, filename, SdConvert.FormatSize((long)size), 
                                                                                   SdConvert.FormatSize((long)minSize) }));
                if (maxSize > 0)
                    return new RptTestSingleCol(path, SdRptTbl.StatusType.Success,
                        BuildLT("FileSmallerThanMaximum", new object[] { path, filename, SdConvert.FormatSize((long)size), 
                                                                       SdConvert.FormatSize((long)maxSize) }));
                return new RptTestSingleCol(path, SdRptTbl.StatusType.Info,
                    BuildLT("FileSize", new object[] { path, filename, SdConvert.FormatSize((long)size) }));
            }
        }
    }
}
