/*
 * Stands in for the version calls of kernel32.dll that ScSdSystem (AlvovioDiag/Os/ScSdSystem.cs)
 * makes when BeforeProductPlugins collects the operating system at start: GetVersionEx and
 * GetProductInfo. Without them the collector fails, no SdSystem row is written, and the product
 * plugins that read it (SdSystem.GetView, e.g. Syvenor.FindProduct) fail, so no product is listed.
 * Built into the kernel32.dll stand-in (libstubkernel32.so) with stubkernel32.c; AlvovioDiag.dll.config
 * maps [DllImport("kernel32.dll")] there.
 *
 * Build:  build.sh in this folder (gcc ... -o bin/libstubkernel32.so stubkernel32.c kernel32ver.c)
 *
 * What it answers: the test machine that stubs/registry describes (HKLM\SOFTWARE\Microsoft\
 * Windows NT\CurrentVersion: Windows 10 Pro, build 19045), a 64-bit workstation with no service
 * pack. GetVersionEx fills OSVERSIONINFO or OSVERSIONINFOEX as the caller's dwOSVersionInfoSize
 * says, with the service pack text in ANSI (the C# struct is CharSet.Auto, ANSI under Mono on
 * Linux) or UTF-16; another size is refused (FALSE, ERROR_INSUFFICIENT_BUFFER in errno, which Mono
 * reads back as the last error).
 */
#include <errno.h>
#include <stdint.h>
#include <string.h>

#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_INVALID_PARAMETER   87

#define VER_PLATFORM_WIN32_NT     2
#define VER_NT_WORKSTATION        1
#define VER_SUITE_SINGLEUSERTS    0x0100
#define PRODUCT_PROFESSIONAL      0x00000030

/* The test machine. */
#define MACHINE_MAJOR  10
#define MACHINE_MINOR  0
#define MACHINE_BUILD  19045

typedef struct {
	uint32_t dwOSVersionInfoSize, dwMajorVersion, dwMinorVersion, dwBuildNumber, dwPlatformId;
} VERSION_HEAD;

typedef struct {
	uint16_t wServicePackMajor, wServicePackMinor, wSuiteMask;
	uint8_t wProductType, wReserved;
} VERSION_TAIL;

/* Sizes of the four forms: OSVERSIONINFO(A|W) and OSVERSIONINFOEX(A|W). */
#define SIZE_A     (sizeof(VERSION_HEAD) + 128)
#define SIZE_W     (sizeof(VERSION_HEAD) + 256)
#define SIZE_EX_A  (SIZE_A + sizeof(VERSION_TAIL))
#define SIZE_EX_W  (SIZE_W + sizeof(VERSION_TAIL))

static int get_version(void *info)
{
	if (info == NULL) {
		errno = ERROR_INVALID_PARAMETER;
		return 0;
	}
	VERSION_HEAD *head = info;
	uint32_t size = head->dwOSVersionInfoSize;
	size_t text_size;
	int ex;
	if (size == SIZE_A || size == SIZE_EX_A) {
		text_size = 128;
		ex = size == SIZE_EX_A;
	} else if (size == SIZE_W || size == SIZE_EX_W) {
		text_size = 256;
		ex = size == SIZE_EX_W;
	} else {
		errno = ERROR_INSUFFICIENT_BUFFER;
		return 0;
	}
	head->dwMajorVersion = MACHINE_MAJOR;
	head->dwMinorVersion = MACHINE_MINOR;
	head->dwBuildNumber = MACHINE_BUILD;
	head->dwPlatformId = VER_PLATFORM_WIN32_NT;
	/* No service pack: an empty string in either width. */
	memset((char *)info + sizeof(VERSION_HEAD), 0, text_size);
	if (ex) {
		VERSION_TAIL *tail = (VERSION_TAIL *)((char *)info + sizeof(VERSION_HEAD) + text_size);
		tail->wServicePackMajor = 0;
		tail->wServicePackMinor = 0;
		tail->wSuiteMask = VER_SUITE_SINGLEUSERTS;
		tail->wProductType = VER_NT_WORKSTATION;
		tail->wReserved = 0;
	}
	return 1;
}

int GetVersionEx(void *lpVersionInformation)
{
	return get_version(lpVersionInformation);
}

int GetVersionExA(void *lpVersionInformation)
{
	return get_version(lpVersionInformation);
}

int GetVersionExW(void *lpVersionInformation)
{
	return get_version(lpVersionInformation);
}

/*
 * The edition of the test machine (Professional) for any version the caller asks about that the
 * machine is at or above, as Windows answers for its own product; 0 (PRODUCT_UNDEFINED) with FALSE
 * for a later Windows.
 */
int GetProductInfo(uint32_t dwOSMajorVersion, uint32_t dwOSMinorVersion, uint32_t dwSpMajorVersion,
                   uint32_t dwSpMinorVersion, uint32_t *pdwReturnedProductType)
{
	(void)dwSpMajorVersion;
	(void)dwSpMinorVersion;
	if (pdwReturnedProductType == NULL) {
		errno = ERROR_INVALID_PARAMETER;
		return 0;
	}
	if (dwOSMajorVersion > MACHINE_MAJOR || (dwOSMajorVersion == MACHINE_MAJOR && dwOSMinorVersion > MACHINE_MINOR)) {
		*pdwReturnedProductType = 0;
		return 0;
	}
	*pdwReturnedProductType = PRODUCT_PROFESSIONAL;
	return 1;
}
