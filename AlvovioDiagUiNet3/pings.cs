/*
 * Defines two silent pings that each set their module name. SdbzSaveError sends from its
 * constructor, so its static SendPing only has to create one; SdbzSize sends only when SendPing
 * adds the size in bytes as a parameter.
 */
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.WinApi;


namespace Alvovio.Diag.Ui.Net3
{
    class SdbzSaveError : Ping
    {
        public static void SendPing() { new SdbzSaveError(); }

        internal SdbzSaveError()
            : base()
        {
            Module = "SdbzSaveError";
            SendSilentPing();
        }
    }

    class SdbzSize : Ping
    {
        internal SdbzSize()
            : base()
        {
            this.Module = "SdbzSize";
        }

        internal void SendPing(long size)
        {
            this.ParameterList.Add(new Parameter("SizeInBytes", size.ToString()));
            this.SendSilentPing();
        }
    }
}
