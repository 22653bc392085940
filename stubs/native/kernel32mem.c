/*
 * Stands in for GlobalMemoryStatusEx of kernel32.dll, which ScMemory (AlvovioDiag/Os/Memory.cs)
 * calls when BeforeProductPlugins collects the machine at start. Without it no Memory row is written
 * and the checks that read one (RptSystemRequirements' RAM test, the OS summary) know no memory.
 * Built into the kernel32.dll stand-in (libstubkernel32.so) with stubkernel32.c; AlvovioDiag.dll.config
 * maps [DllImport("kernel32.dll")] there.
 *
 * What it answers: this machine's memory as Linux reports it (sysinfo): physical memory, swap as
 * the page file beyond physical memory, and the 128 TB user address space of 64-bit Windows as
 * the virtual memory. A caller's dwLength other than the structure's size is refused (FALSE,
 * ERROR_INVALID_PARAMETER in errno, which Mono reads back as the last error).
 */
#include <errno.h>
#include <stdint.h>
#include <sys/sysinfo.h>

#define WIN_TRUE 1
#define WIN_FALSE 0
#define ERROR_INVALID_PARAMETER 87

typedef struct {
	uint32_t dwLength;
	uint32_t dwMemoryLoad;
	uint64_t ullTotalPhys;
	uint64_t ullAvailPhys;
	uint64_t ullTotalPageFile;
	uint64_t ullAvailPageFile;
	uint64_t ullTotalVirtual;
	uint64_t ullAvailVirtual;
	uint64_t ullAvailExtendedVirtual;
} MEMORYSTATUSEX;

int GlobalMemoryStatusEx(MEMORYSTATUSEX *status)
{
	struct sysinfo info;
	if (!status || status->dwLength != sizeof(MEMORYSTATUSEX)) {
		errno = ERROR_INVALID_PARAMETER;
		return WIN_FALSE;
	}
	if (sysinfo(&info) != 0)
		return WIN_FALSE;
	status->ullTotalPhys = (uint64_t)info.totalram * info.mem_unit;
	status->ullAvailPhys = (uint64_t)(info.freeram + info.bufferram) * info.mem_unit;
	status->ullTotalPageFile = status->ullTotalPhys + (uint64_t)info.totalswap * info.mem_unit;
	status->ullAvailPageFile = status->ullAvailPhys + (uint64_t)info.freeswap * info.mem_unit;
	status->dwMemoryLoad = status->ullTotalPhys ? (uint32_t)(100 - status->ullAvailPhys * 100 / status->ullTotalPhys) : 0;
	status->ullTotalVirtual = 0x7FFFFFFE0000ULL;
	status->ullAvailVirtual = status->ullTotalVirtual;
	status->ullAvailExtendedVirtual = 0;
	return WIN_TRUE;
}
