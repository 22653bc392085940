using System.Windows.Forms;

namespace Alvovio.Diag.Framework
{
    /// <summary>
    /// A class to manage the Command-line options from Db
    /// </summary>
    class CmdLineDb : CmdLine
    {
        /// <summary>
        /// Look up the options
        /// </summary>
        public void Lookup()
        {
        }
    }
}
