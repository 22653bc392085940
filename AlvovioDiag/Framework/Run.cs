/*
 * Sends a startup telemetry ping on construction with the machine id, session id and CLR type.
 */
namespace Alvovio.Diag.Framework
{
    /// <summary>
    /// Run telemetry, used when starting an application
    /// </summary>
    class Run : Ping
    {
        /// <summary>
        /// The created instance is not kept; constructing it is what sends the ping.
        /// </summary>
        internal static void SendPing( App.ClrType clrType   )
        {
            new Run(clrType);
        }
        internal Run( App.ClrType clrType )
        {
            Module = "Run";
            ParameterList.Add(new Parameter("Machine_Id", MachineId));
            ParameterList.Add(new Parameter("Session_Id", SessionId));
            ParameterList.Add(new Parameter("DotNetCLR", clrType.ToString() ));
            SendSilentPing();
        }
    }
}
