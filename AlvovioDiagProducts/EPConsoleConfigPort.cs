namespace Alvovio.Diag.Products
{
    /// <summary>
    /// A port the console is expected to use: the name of its setting in conf.properties, the
    /// versions it applies to, the name shown, protocol, side and state of the connection, the
    /// program that owns it, its default number and whether it is required.
    /// </summary>
    class EPConsoleConfigPort
    {
        public string SourcePortName { get; private set; }
        public string Version { get; private set; }
        public string PortExternalName { get; private set; }
        public string PortType { get; private set; }
        public string PortSide { get; private set; }
        public string PortState { get; private set; }
        public string OwningExe { get; private set; }
        public int DefaultPortNumber { get; private set; }
        public string UseType { get; private set; }

        public EPConsoleConfigPort(string sourcePortName, string version, string portExternalName, string portType,
            string portSide, string portState, string owningExe, int defaultPortNumber, string useType)
        {
            SourcePortName = sourcePortName;
            Version = version;
            PortExternalName = portExternalName;
            PortType = portType;
            PortSide = portSide;
            PortState = portState;
            OwningExe = owningExe;
            DefaultPortNumber = defaultPortNumber;
            UseType = useType;
        }
    }
}
