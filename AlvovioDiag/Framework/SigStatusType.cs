/*
 * Signature check outcomes; the later names are aliases for the five values 0 to 4.
 */
namespace Alvovio.Diag.Framework
{
	public enum SigStatusType
	{
		NotChecked = 0x00,
		ErrorDuringCheck,
		NotPresent,
		Invalid,
		Valid,
		Unknown = NotChecked,
		LibraryError = ErrorDuringCheck,
		NotSigned = NotPresent,
		Unsigned = NotPresent,
		Signed = Valid
	}
}
