/*
 * Constructing a PingCopy sends a silent ping straight away, with Module "Copy" and two
 * parameters: By, the copy type, and count, the number of files.
 */
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Ui.Net3
{
    public class PingCopy : Ping
    {
        public enum CopyType { Lpa, Spe }
        public PingCopy( CopyType copyType, int count )
        {
            Module = "Copy";
            ParameterList.Add(new Parameter("By", copyType.ToString()));
            ParameterList.Add(new Parameter("count", count.ToString() ));
            SendSilentPing();
        }
    }
}
