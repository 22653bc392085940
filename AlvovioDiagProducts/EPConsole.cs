using System;
using System.Collections.Generic;
using System.Reflection;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Products
{
    /// <summary>
    /// Plugin for the endpoint protection manager (console). Detection reads the console's
    /// registry key (Version, ProductType, TargetDir), fills the shared Local state that the
    /// console's collectors and reporters read, and maps the install folder as
    /// EPConsole.Folder.TargetDir.
    /// </summary>
    public class EPConsole : ProductWrite, IPlugin
    {
        public const string ProductName      = "EPConsole_LT";
        public const string ProductShortName = "EPConsole";

        private const string ConsoleKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\Alvovio Endpoint Protection\SEPM";

        /// <summary>
        /// Shared static state. Detection fills it and the console's collectors and reporters
        /// read it, so a second detection overwrites the first.
        /// </summary>
        public static EPConsoleInfo Local = new EPConsoleInfo();

        public enum MajorRelease
        {
            SEP_11_0 = 0,
            SEP_12_0,
            SEP_12_1,
            SEP_12_1_2
        }

        public enum MajorVersion
        {
            SEP_EE_11_0 = 0, //Enterprise Edition
            SEP_SB_12_0,
            SEP_EE_12_1,
            SEP_SB_12_1, //Small Business Edition
            SEP_UNK_12_1,
            SEP_EE_JAG,
            SEP_SB_JAG,
            SEP_UNK_JAG
        }

        public class EPConsoleInfo
        {
            public SdProdTbl.ProductStatus Status { get; set; }
            public EPConsole.MajorVersion MajorVersion { get; set; }
            public EPConsole.MajorRelease MajorRelease { get; set; }
            public string TargetDir { get; set; }
            /// <summary>
            /// A protection center install rather than a standard manager
            /// </summary>
            public bool IsSpc { get; set; }
        }

        public override string Name
        {
            get { return ProductName; }
            set {}
        }

        public override string ShortName
        {
            get { return ProductShortName; }
            set {}
        }

        public override SdProdTbl.ProductType Type
        {
            get { return SdProdTbl.ProductType.Major; }
            set {}
        }

        public override bool IsDisplayed
        {
            get { return true; }
            set {}
        }

        public override List<string> ProductFileXml
        {
            get { return new List<string> { ProductShortName + ".xml" }; }
        }

        public override Assembly Assembly
        {
            get { return Assembly.GetExecutingAssembly(); }
        }

        public override ObjectName Source
        {
            get { return new ObjectName(this); }
            set {}
        }

        public void Init(ObjectName source)
        {
            InitProduct();
        }

        /// <summary>
        /// The install folder is mapped only for a console whose Version value is present.
        /// </summary>
        public override void FindProduct()
        {
            if (SetStatus() == SdProdTbl.ProductStatus.Installed)
            {
                SetTargetDir();
            }
        }

        /// <summary>
        /// Installed when the console key holds a Version value. Any exception leaves Status
        /// unchanged; Local.Status is synced either way.
        /// </summary>
        private SdProdTbl.ProductStatus SetStatus()
        {
            try
            {
                StRegValue version = StRegValue.CollectValueOf(Db, ConsoleKey, "Version", SystemView.X86);
                if (StRegValue.IsPresent(version))
                {
                    Status = SdProdTbl.ProductStatus.Installed;
                    Version = version.Value;
                    SetMV();
                }
            }
            catch (Exception) { }
            Local.Status = Status;
            return Status;
        }

        /// <summary>
        /// Sets Local.MajorRelease and Local.MajorVersion from Version and the edition in the
        /// ProductType value ("sepe", "sepsb", or "spc" for a protection center).
        /// </summary>
        private void SetMV()
        {
            string productType = string.Empty;
            try
            {
                StRegValue type = StRegValue.CollectValueOf(Db, ConsoleKey, "ProductType", SystemView.X86);
                if (StRegValue.IsPresent(type))
                    productType = type.ExpandedValue;
            }
            catch (Exception) { }
            Local.IsSpc = productType.Equals("spc", StringComparison.OrdinalIgnoreCase);

            if (Version.StartsWith("11.0"))
            {
                Local.MajorRelease = EPConsole.MajorRelease.SEP_11_0;
                Local.MajorVersion = EPConsole.MajorVersion.SEP_EE_11_0;
            }
            else if (Version.StartsWith("12.0"))
            {
                Local.MajorRelease = EPConsole.MajorRelease.SEP_12_0;
                Local.MajorVersion = EPConsole.MajorVersion.SEP_SB_12_0;
            }
            else if (Version.StartsWith("12.1.0") || Version.StartsWith("12.1.1"))
            {
                Local.MajorRelease = EPConsole.MajorRelease.SEP_12_1;
                if (productType == "sepe")
                    Local.MajorVersion = EPConsole.MajorVersion.SEP_EE_12_1;
                else if (productType == "sepsb")
                    Local.MajorVersion = EPConsole.MajorVersion.SEP_SB_12_1;
                else
                    Local.MajorVersion = EPConsole.MajorVersion.SEP_UNK_12_1;
            }
            else
            {
                Local.MajorRelease = EPConsole.MajorRelease.SEP_12_1_2;
                if (productType == "sepe")
                    Local.MajorVersion = EPConsole.MajorVersion.SEP_EE_JAG;
                else if (productType == "sepsb")
                    Local.MajorVersion = EPConsole.MajorVersion.SEP_SB_JAG;
                else
                    Local.MajorVersion = EPConsole.MajorVersion.SEP_UNK_JAG;
            }
        }

        /// <summary>
        /// Maps the TargetDir value of the console key; an unreadable value maps an empty path.
        /// </summary>
        private void SetTargetDir()
        {
            string targetDir = string.Empty;
            try
            {
                StRegValue value = StRegValue.CollectValueOf(Db, ConsoleKey, "TargetDir", SystemView.X86);
                if (StRegValue.IsPresent(value))
                    targetDir = value.ExpandedValue;
            }
            catch (Exception) { }
            MapDir(SystemView.X86, targetDir, Var.Folder.TargetDir);
            Local.TargetDir = targetDir;
        }
    }
}
