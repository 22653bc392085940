/*
 * Exposes the inherited silent ping as a public Send method.
 */
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Framework
{
    public class PingEx : Ping
    {
        public void Send()
        {
            SendSilentPing();
        }
    }
}
