/*
 * Stands in for Shell32.dll: SHGetFileInfo with SHGFI_EXETYPE, the one use in
 * AlvovioDiag/Framework/WinApi/FileSystem.cs (SHGetFileInfoExeType), which
 * FileInfoCollector.GetExecutableFileType calls for every collected file.
 * Mono maps [DllImport("Shell32.dll")] here through AlvovioDiag.dll.config.
 *
 * Build:  gcc -shared -fPIC -O2 -Wall -o bin/libstubshell32.so stubshell32.c
 *         (or run build.sh in this folder)
 *
 * How it works over Linux: the file's headers are read as the shell reads them (see stubpe.h) and
 * the documented SHGFI_EXETYPE answer is returned:
 *   MS-DOS .exe/.com                 LOWORD "MZ" (0x5A4D), HIWORD 0
 *   Windows (GUI) application        LOWORD "PE" (0x4550) or "NE" (0x454E), HIWORD the Windows
 *                                    version it needs (subsystem version, e.g. 0x0400)
 *   console application, .bat/.cmd  LOWORD "PE", HIWORD 0
 *   anything else (a DLL, a Linux program, a data file, a missing file)   0
 * Only SHGFI_EXETYPE is taken (the path is UTF-8: no CharSet in the C# declaration); the other
 * SHGetFileInfo requests (icons, display names, type names) are not called and answer 0.
 */
#include "stubpe.h"

#define SHGFI_EXETYPE 0x000002000U

static int has_extension(const char *path, const char *ext)
{
	const char *slash = strrchr(path, '/');
	const char *dot = strrchr(path, '.');
	return dot && (!slash || dot > slash) && strcasecmp(dot, ext) == 0;
}

uintptr_t SHGetFileInfo(const char *pszPath, uint32_t dwFileAttributes, void *psfi, uint32_t cbFileInfo, uint32_t uFlags)
{
	(void)dwFileAttributes;
	(void)psfi;
	(void)cbFileInfo;
	if (uFlags != SHGFI_EXETYPE)
		return 0;
	char path[PATH_MAX];
	if (stub_unix_path(pszPath, path, 1) != 0)
		return 0;
	struct pe_info pe;
	if (pe_open(path, &pe) != 0)
		return 0;
	uintptr_t rv = 0;
	switch (pe.signature) {
	case IMAGE_NT_SIGNATURE:
		if (pe.characteristics & IMAGE_FILE_DLL)
			rv = 0;
		else if (pe.subsystem == IMAGE_SUBSYSTEM_WINDOWS_GUI)
			rv = IMAGE_NT_SIGNATURE | ((uintptr_t)pe.subsystem_major << 24) | ((uintptr_t)(pe.subsystem_minor & 0xFF) << 16);
		else
			rv = IMAGE_NT_SIGNATURE;
		break;
	case IMAGE_OS2_SIGNATURE:
		/* Only a Windows NE program (target OS 2) is an application. */
		if (pe.ne_exetyp == 2)
			rv = IMAGE_OS2_SIGNATURE | ((uintptr_t)pe.ne_expver << 16);
		break;
	case IMAGE_DOS_SIGNATURE:
		rv = IMAGE_DOS_SIGNATURE;
		break;
	default:
		/* No executable header: batch files run in the console, a .com file under MS-DOS. */
		if (has_extension(path, ".bat") || has_extension(path, ".cmd"))
			rv = IMAGE_NT_SIGNATURE;
		else if (has_extension(path, ".com"))
			rv = IMAGE_DOS_SIGNATURE;
		break;
	}
	pe_close(&pe);
	return rv;
}
