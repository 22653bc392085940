namespace Alvovio.Diag.Framework
{
	// SystemView applies to Windows NT on Intel machine only
	// "native" is for native 32 bits process in 32 bits OS (or native 64 bits process on 64 bits OS)
	// "wow64" is for 32 bits process in 64 bits OS
	public enum SystemView
	{
		Native = 0x01,
		Wow64  = 0x02,
		/// <summary>
		/// Both is the two flags combined, so values can be tested bitwise.
		/// </summary>
		Both   = 0x03
	}
}
