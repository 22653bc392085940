/*
 * Loads an image embedded as a manifest resource in the running executable, returning null when no
 * resource has the given name.
 */
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Ui;

namespace Alvovio.Diag.Ui.Net2
{
    class SdBitmap
    {
        internal static Bitmap GetBitMap(string imageSource)
        {
            Stream resourceStream;
            // The executable assembly is loaded through VerifiedAssembly on every call.
            Assembly assembly = VerifiedAssembly.LoadFrom(Application.ExecutablePath);
            resourceStream = assembly.GetManifestResourceStream(imageSource);
            if (resourceStream != null)
                return new Bitmap(resourceStream);
            return null;
        }
    }
}
