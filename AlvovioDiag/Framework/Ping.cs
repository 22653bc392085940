namespace Alvovio.Diag.Framework
{
    /// <summary>
    /// Base of this tool's telemetry pings. It fills in the product, the running version, the
    /// machine id and the id of this run; a subclass sets Module, Error and the parameters, then
    /// calls SendSilentPing.
    /// </summary>
    public class Ping : PingBase
    {
        /// <summary>
        /// The product name telemetry knows this tool by, the same name as its registry key
        /// (see TelemetryMachineId).
        /// </summary>
        const string ProductName = "BrileRo";

        /// <summary>
        /// One id for every ping of this run
        /// </summary>
        static readonly string _SessionId = SdGuid.Guid();

        public override string Product
        {
            get { return ProductName; }
        }

        public override string Version
        {
            get { return App.Current != null ? App.Current.Version : string.Empty; }
        }

        public override string MachineId
        {
            get { return App.Current != null ? App.Current.MachineId : TelemetryMachineId.Get(); }
        }

        public override string SessionId
        {
            get { return _SessionId; }
        }
    }

    /// <summary>
    /// Each report is sent from the constructor, so creating an instance is enough to send it; the
    /// object needs no further call.
    /// </summary>
    public class ExceptionCaught : Ping
    {
        public ExceptionCaught(string source, System.Exception ex)
            : base()
        {
            this.Module = "Exception_Caught";
            this.Error = source;
            // The full exception text, including the stack trace, goes into the report, and a null
            // exception throws here before anything is sent.
            this.ParameterList.Add(new Parameter("Exception", ex.ToString()));
            this.SendSilentPing();
        }
        public ExceptionCaught(ObjectName source, System.Exception ex)
            : this(source.ToString(), ex) { }
    }

    public class PingStart : Ping
    {
        public PingStart(System.Enum operation, string uniqueId) : this(operation.ToString(), uniqueId) { }
        /// <summary>
        /// Both the operation and the id are added as given, so one id can tie related start
        /// reports together.
        /// </summary>
        public PingStart(string operation, string uniqueId)
            : base()
        {
            this.Module = "Start";
            this.ParameterList.Add(new Parameter("Operation", operation));
            this.ParameterList.Add(new Parameter("Id", uniqueId));
            this.SendSilentPing();
        }
    }
}
