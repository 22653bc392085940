using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// One installed operating system update, read back from MSIOsUpdatesTbl.
    /// </summary>
    public class MSIOsUpdates : TableRow<MSIOsUpdates, MSIOsUpdatesTbl>
    {
        [FieldProperty(typeof(MSIOsUpdatesTbl), MSIOsUpdatesTbl.Fields.PatchID_LTH)]
        public string PatchID { get; set; }

        [FieldProperty(typeof(MSIOsUpdatesTbl), MSIOsUpdatesTbl.Fields.PatchName_LTH)]
        public string PatchName { get; set; }

        [FieldProperty(typeof(MSIOsUpdatesTbl), MSIOsUpdatesTbl.Fields.ReleaseType_LTH)]
        public string ReleaseType { get; set; }

        [FieldProperty(typeof(MSIOsUpdatesTbl), MSIOsUpdatesTbl.Fields.InstalledOn_LTH)]
        public string InstalledOn { get; set; }
    }
}
