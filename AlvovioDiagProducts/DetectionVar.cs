/*
 * Holds the variable key under which the Detection product's install path is stored.
 */
using System.Windows;
using System.Windows.Forms;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;
using Alvovio.Diag.Ui;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Products
{
    public static class DetectionVar
    {
        public const string InstallPath = "Detection.InstallPath";
    }
}
