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
        SHA256 = 1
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
}
