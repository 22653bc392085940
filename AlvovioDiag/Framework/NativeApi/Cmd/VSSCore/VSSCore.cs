using System;

namespace Alvovio.Diag.Framework.NativeApi.Cmd.VSSCore
{
	/// <summary>
	/// VSS_WRITER_STATE values.
	/// </summary>
	public enum VssWriterState
	{
		Unknown						= 0,
		Stable						= 1,
		WaitingForFreeze			= 2,
		WaitingForThaw				= 3,
		WaitingForPostSnapshot		= 4,
		WaitingForBackupComplete	= 5,
		FailedAtIdentify			= 6,
		FailedAtPrepareBackup		= 7,
		FailedAtPrepareSnapshot		= 8,
		FailedAtFreeze				= 9,
		FailedAtThaw				= 10,
		FailedAtPostSnapshot		= 11,
		FailedAtBackupComplete		= 12,
		FailedAtPreRestore			= 13,
		FailedAtPostRestore			= 14,
		FailedAtBackupShutdown		= 15
	}

	/// <summary>
	/// The last error of a writer: S_OK or one of the VSS_E_WRITERERROR_ codes.
	/// </summary>
	public enum VssWriterError
	{
		NoError					= 0,
		InconsistentSnapshot	= unchecked((int)0x800423F0),
		OutOfResources			= unchecked((int)0x800423F1),
		Timeout					= unchecked((int)0x800423F2),
		Retryable				= unchecked((int)0x800423F3),
		NonRetryable			= unchecked((int)0x800423F4),
		RecoveryFailed			= unchecked((int)0x800423F5),
		Unexpected				= unchecked((int)0x80042409)
	}

	/// <summary>
	/// One VSS writer as GetVSSWriters reports it.
	/// </summary>
	public class VSSWriterDat
	{
		public string WriterName { get; set; }
		public string WriterId { get; set; }
		public string InstanceId { get; set; }
		public VssWriterState State { get; set; }
		public VssWriterError Error { get; set; }
	}

	/// <summary>
	/// One VSS provider as GetVSSProviders reports it.
	/// </summary>
	public class VSSProviderDat
	{
		public string ProviderName { get; set; }
		public string ProviderID { get; set; }
		public string ProviderType { get; set; }
		public string ProviderVer { get; set; }
	}

	public static class VSSCoreExtensions
	{
		/// <summary>
		/// The enum name as a language text of the given type, e.g. "Stable_LT".
		/// </summary>
		public static string Append(this Enum value, Language.Type type)
		{
			return Language.Append(value, type);
		}
	}
}
