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
		Both   = 0x03,
		// Other names the callers use for the same three views, chosen from what each caller does:
		// 32-bit names (X86, Registry32, Bit32, ...) and the extra view collected on 64-bit systems
		// (X86_64, Alternate) are Wow64; Single is the one-view name IsSingle accepts beside
		// Native; SEP client keys (Client, System, All) are the ones written through Registry32.
		X64 = Native,
		x64 = Native,
		Registry64 = Native,
		Reg = Native,
		Host = Native,
		Host64 = Native,
		AllUsers = Native,
		Current = Native,
		FileSystem = Native,
		LocalMachine = Native,
		Live = Native,
		Physical = Native,
		Source = Native,
		Target = Native,
		NativeX86 = Native,
		SystemDrive = Native,
		Normal = Native,
		WinView = Native,
		Present = Native,
		Online = Native,
		Offline = Native,
		Mixed = Native,
		Local = Native,
		Key64 = Native,
		Api = Native,
		Alvovio = Native,
		Active = Native,
		Bit64 = Native,
		WindowsInstaller = Native,
		X86 = Wow64,
		x86 = Wow64,
		X32 = Wow64,
		Registry32 = Wow64,
		Wow = Wow64,
		WoW64 = Wow64,
		Host32 = Wow64,
		DotNet32 = Wow64,
		Bit32 = Wow64,
		Default = Wow64,
		Alternate = Wow64,
		Emulated = Wow64,
		X86_64 = Wow64,
		Client = Wow64,
		System = Wow64,
		All = Wow64,
		Single = Wow64,
		Cmb = Both,
		VirtualizedAndReal = Both
	}
}
