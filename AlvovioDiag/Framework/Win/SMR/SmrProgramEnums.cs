namespace Alvovio.Diag.Framework.Win.SMR
{
    /// <summary>
    /// What the engine concluded about a program. The counting names of the scan status ping
    /// share the values of the dispositions they count.
    /// </summary>
    public enum ProgramDisposition
    {
        Known_Good,
        Suspicious,
        Security_Risk,
        User_Risk_Accepted,
        ProtectedWindows,
        WindowsAmbiguous,
        not_suspicious = Known_Good,
        can_repair = Security_Risk,
        not_suspicious_cant_repair = ProtectedWindows,
        cant_repair = WindowsAmbiguous,
    }

    /// <summary>
    /// Why the engine gave its disposition; detections_db is the reputation database's name of
    /// Reputation.
    /// </summary>
    public enum SmrReason
    {
        Unsure,
        NotSuspicious,
        Content,
        External,
        Hidden,
        KownProduct,
        Reputation,
        Signed,
        detections_db = Reputation,
    }

    /// <summary>
    /// What RemovePrograms or RestorePrograms does to a program; None leaves it alone.
    /// </summary>
    public enum SmrAction
    {
        None,
        Remove,
        Repair,
        Restore,
        Action_Remove = Remove,
        Action_Remediated = Repair,
        Action_Restored = Restore,
    }

    /// <summary>
    /// What a side effect of a program is: a change the engine undoes when the program is
    /// removed.
    /// </summary>
    public enum SideEffectType
    {
        RegistryKey,
        RegistryValue,
        RegistryHive,
        FileSystemBootRecord,
    }
}
