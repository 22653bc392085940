using System;
using Alvovio.Diag.Framework;

//
//  MACHINE GENERATED CODE - DO NOT EDIT
//

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Scans of a product read from its product XML: title, category and run status. The
    /// script files of a scan are in SdProdScriptFileTbl.
    /// </summary>
    public class SdProdScanTbl : Table
    {
        private const String _tableName = "SdProdScanTbl";

        public new static String ToString()
        {
            return _tableName;
        }

        /// <summary>
        /// Category of a scan, and of the reports its reporters write. PreProductBestPractice is
        /// 7: the report tabs show category 7 as best practice and every other category as health.
        /// The reporters' own names share the value of the scan they belong to (RPI_ pre-install,
        /// RHC_ health check, RBP_ best practice).
        /// </summary>
        public enum CategoryType
        {
            Welcome = 0,

            ProductHealth = 1,
            HealthCheck = ProductHealth,
            Installed = ProductHealth,
            Quick = ProductHealth,
            RegularlyHelpOutClient = ProductHealth,
            RpdHealthCheck = ProductHealth,
            Status = ProductHealth,
            Manageme = ProductHealth,
            Database = ProductHealth,
            Diagnostics = ProductHealth,
            Product = ProductHealth,

            PreProductInstall = 2,
            Install = PreProductInstall,
            Installation = PreProductInstall,
            RpdInstall = PreProductInstall,
            SystemRequirements = PreProductInstall,
            Repair = PreProductInstall,
            RemovablePortability = PreProductInstall,
            WhatIsChanging = PreProductInstall,
            ProductsInstalled = PreProductInstall,
            e_CatIssues = PreProductInstall,

            /// <summary>Full data collection for support.</summary>
            ForSupport = 3,
            Full = ForSupport,
            Log = ForSupport,

            Application = 4,

            Configuration = 5,
            Config = Configuration,
            NetworkConfiguration = Configuration,

            Security = 6,
            SECURITY_STATEMENTS = Security,
            Protection = Security,

            PreProductBestPractice = 7,
            Recommendation = PreProductBestPractice,
            Connectivity = PreProductBestPractice,
            ProductPatching = PreProductBestPractice,
            AdvFeatures = PreProductBestPractice,
            Alert = PreProductBestPractice,

            DefinitionsMalware = 9,
            ApplicationControl = 10,
            DeviceAndSafetyNet = 11
        }

        /// <summary>
        /// Run status of a scan and of its script files. The script engine runs only files that
        /// are not 2: ReadyToRun is what the product XML gives every scan, and a scan or file that
        /// ran goes back to it as Success, so it runs again only once EnableProductScans has set
        /// it WaitingToStart.
        /// </summary>
        public enum StatusType
        {
            WaitingToStart = 0,
            Canceled = 1,
            ReadyToRun = 2,
            Success = ReadyToRun
        }

        public Fields Columns { get; private set; }
        public enum Fields
        {
            [FieldEnum(FieldType.RowId)]
                 RowId = 0,
            [FieldEnum(FieldType.LONG, FieldIndex.MULTIPLE)]
                 ProdRowIdFK,
            [FieldEnum(FieldType.STR)]
                 Title,
            [FieldEnum(FieldType.INT)]
                 Status,
            [FieldEnum(FieldType.STR)]
                 SQRY_SelScan,
            [FieldEnum(FieldType.INT)]
                 Category,
            [FieldEnum(FieldType.STR)]
                 SQRY_SelCategory
        };

        public static Field RowId { get { return new Field(_tableName, Fields.RowId); } }
        public static Field ProdRowIdFK { get { return new Field(_tableName, Fields.ProdRowIdFK); } }
        public static Field Title { get { return new Field(_tableName, Fields.Title); } }
        /// <summary>The Status column: StatusType as a number.</summary>
        public static Field StatusI { get { return new Field(_tableName, Fields.Status); } }
        /// <summary>The SQRY_SelScan column: StatusType as text.</summary>
        public static Field Status_LTHD { get { return new Field(_tableName, Fields.SQRY_SelScan); } }
        /// <summary>The Category column: CategoryType as a number.</summary>
        public static Field CategoryI { get { return new Field(_tableName, Fields.Category); } }
        /// <summary>The SQRY_SelCategory column: CategoryType as text.</summary>
        public static Field Category_LTHD { get { return new Field(_tableName, Fields.SQRY_SelCategory); } }

        public SdProdScanTbl()
        {
        }
    }
}
