/*
 * Holds the variable keys for the Enforce product: install path, database presence flag, home,
 * alias and user. Utils and RptInstallReqEnforceServer read DBPresent, DBAlias and DBUser under
 * product "Enforce".
 */
using System.Data.Common;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;
using Alvovio.Diag.Ui;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Products
{
    public static class EnforceVar
    {
        public const string InstallPath = "Enforce.InstallPath";
        public const string DBPresent = "Enforce.DBPresent";
        public const string DBHome = "Enforce.DBHome";
        public const string DBAlias = "Enforce.DBAlias";
        public const string DBUser = "Enforce.DBUser";
    }
}
