/*
 * Declares a small holder type whose single property carries one entry of an enum listing Windows
 * privilege names and account logon rights.
 */
using Microsoft.Win32;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os
{
    #region UserPrivs class

    /// <summary>Privilèges des utilisateurs.</summary>
    public class UserPrivs
    {
        /// <summary>Liste des droits des utilisateurs.</summary>
        public enum _Privileges
        {
            /// <summary>
            /// No member sets an explicit value, so numbering follows declaration order from zero:
            /// SeTcbPrivilege is 0, SeMachineAccountPrivilege is 1 and SeInteractiveLogonRight is
            /// 36; inserting or moving a member shifts the number of every member after it.
            /// </summary>
            SeTcbPrivilege,
            SeMachineAccountPrivilege,
            SeIncreaseQuotaPrivilege,
            SeBackupPrivilege,
            SeChangeNotifyPrivilege,
            SeSystemtimePrivilege,
            SeCreatePagefilePrivilege,
            SeCreateTokenPrivilege,
            SeCreatePermanentPrivilege,
            SeDebugPrivilege,
            SeEnableDelegationPrivilege,
            SeRemoteShutdownPrivilege,
            SeAuditPrivilege,
            SeIncreaseBasePriorityPrivilege,
            SeLoadDriverPrivilege,
            SeLockMemoryPrivilege,
            SeSystemEnvironmentPrivilege,
            SeManageVolumePrivilege,
            SeProfileSingleProcessPrivilege,
            SeSystemProfilePrivilege,
            SeUndockPrivilege,
            SeAssignPrimaryTokenPrivilege,
            SeRestorePrivilege,
            SeShutdownPrivilege,
            SeSyncAgentPrivilege,
            SeTakeOwnershipPrivilege,
            SeSecurityPrivilege,
            /// <summary>
            /// Members from here to the end are logon rights, named with the Right suffix, and each
            /// Deny member has its allowed counterpart in this list.
            /// </summary>
            SeNetworkLogonRight,
            SeRemoteInteractiveLogonRight,
            SeDenyNetworkLogonRight,
            SeDenyBatchLogonRight,
            SeDenyServiceLogonRight,
            SeDenyInteractiveLogonRight,
            SeDenyRemoteInteractiveLogonRight,
            SeBatchLogonRight,
            SeServiceLogonRight,
            SeInteractiveLogonRight,
        }

        /// <summary>Privilège de l'utilisateur</summary>
        public _Privileges PrivItem { get; set; }
    }
    #endregion
}
