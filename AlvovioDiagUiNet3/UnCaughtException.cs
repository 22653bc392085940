using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Ui.Net3
{
    /// <summary>
    /// Reports an exception nothing caught. The report is sent from the constructor, so creating
    /// an instance is enough to send it.
    /// </summary>
    class UnCaughtException : Ping
    {
        internal UnCaughtException(string exception, string source)
            : base()
        {
            Module = "Exception_UnCaught";
            Error = source;
            ParameterList.Add(new Parameter("Exception", exception));
            SendSilentPing();
        }
    }
}
