namespace Alvovio.Diag.Framework.Win.SMR
{
    public enum DigestAlgorithm
    {
        MD5 = 0,
        SHA1 = 1,
        SHA256 = 2,
        CRC32 = 3,
        x65599 = 4
    }

    public enum HashAlgorithm
    {
        MD5 = 0,
        SHA256 = 1,
        Sha256 = SHA256
    }

    public enum InterfaceVersion
    {
        UnknownInterface = 0,
        V1 = 1,
        V1_6 = 2,
        V2_0 = 3,
        /// <summary>
        /// Latest is an alias of V2_0 and must be moved when a newer version is added.
        /// </summary>
        Latest = V2_0
    }

    /// <summary>
    /// Status of a progress message of the engine (see Invoke.ProgressFn); the values are stored
    /// with the messages and shown by name.
    /// </summary>
    public enum SmrStatusCode
    {
        unknown = 0,
        starting = 1,
        available = 2,
        identified = 3,
        log = 4,
        number = 5,
        MISSING_HASH = 6,
        rep_connect_failure = 7,
        rep_db_unavailable = 8
    }

    /// <summary>
    /// Result of an engine call, an HRESULT: negative values are failures, S_False is a success
    /// that did nothing.
    /// </summary>
    public enum SmrReturnCode
    {
        S_OK = 0,
        S_False = 1
    }

    public enum RootkitDetectionMode
    {
        Boot
    }

    /// <summary>
    /// How hard a download or upload retries when the network fails.
    /// </summary>
    public enum NetworkResiliencyEffort
    {
        Normal
    }

    /// <summary>
    /// The access type of a proxy configuration; the value is passed to the engine as it is.
    /// </summary>
    public enum ProxyType
    {
    }
}
