namespace Alvovio.Diag.Products
{
    /// <summary>
    /// Versions the 12.1 console install checks compare with. They are dotted prefixes: only as
    /// many parts as they have are compared, so a client 12.1.671.4971 is the same as "12.1".
    /// </summary>
    public static class EpConsoleTools
    {
        /// <summary>
        /// Client version the 12.1 console ships; an older client conflicts with it.
        /// </summary>
        public const string expectedClientMajorVersion = "12.1";

        /// <summary>
        /// Client version of the previous console release (11.0).
        /// </summary>
        public const string ExpectedOldClientMajorVersion = "11.0";

        /// <summary>
        /// Manager version being installed: an older manager is an upgrade, a newer one a
        /// downgrade.
        /// </summary>
        public const string expectedManagerMajorVersion = "12.1";
    }
}
