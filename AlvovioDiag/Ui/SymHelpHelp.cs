 /*
  * Opens the help file. When the runtime type is Pfx, it starts hh.exe on the help file that sits
  * beside the executing assembly; otherwise Windows Forms help opens the file by its bare name at
  * the table of contents.
  */
 using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Ui
{
    public class SymHelpHelp
    {
        public static void Show()
        {
            //  is clr
            if (App.Current.Clr == App.ClrType.Pfx)
            {
                string execDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string file = Path.Combine(execDir, "SymHelp.chm");

                Process.Start("hh.exe", file);
            }
            else
            {
                System.Windows.Forms.Help.ShowHelp(null, "SymHelp.chm", HelpNavigator.TableOfContents);
            }
        }

    }
}
