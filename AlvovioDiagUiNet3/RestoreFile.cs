/*
 * Wraps a restore file path with a display title built from the underscore-separated parts of its
 * name.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Alvovio.Diag.Ui.Net3
{
    public class RestoreFile
    {
        public string FileName { get; set; }
        public string Title { get; set; }

        public RestoreFile(string fileName)
        {
            FileName = fileName;
            SetTitle();
        }

        private void SetTitle()
        {
            // Needs at least eight parts and a non-empty eighth part; for example,
            // x_a_b_c_d_e_f_Rg gives a/b/c d:ef  Removed: g, and the first part goes unused.
            string[] temp = Path.GetFileNameWithoutExtension(FileName).Split(new char[]{'_'});
            Title = string.Format(
                    "{0}/{1}/{2} {3}:{4}{5}  Removed: {6}", 
                    temp[1], temp[2], temp[3], 
                    temp[4], temp[5], temp[6], temp[7].Remove(0,1));
        }
    }
}
