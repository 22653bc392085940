/*
 * Stands in for StLibC.dll: DecryptSepDatFile, the one use in AlvovioDiag/Os/ScSepDatFiles.cs
 * (ScSepDatFiles.GetSepDat), which reads the endpoint client's data files (serdef.dat, ...) for the
 * file collector. Mono maps [DllImport("StLibC.dll")] here through AlvovioDiag.dll.config.
 *
 * Build:  gcc -shared -fPIC -O2 -Wall -o bin/libstubstlibc.so stubstlibc.c
 *         (or run build.sh in this folder)
 *
 * How it works over Linux: on Windows the DLL gives the plain content of a data file that the
 * client keeps encrypted. The stand-in test machine keeps its data files plain (stubs/drive-c),
 * so the stand-in gives the file's bytes as they are. It is called as ScSepDatFiles calls it:
 * with no buffer (or one too small) it returns the size the content needs; with a buffer of that
 * size it fills it and returns 0. A file that cannot be read has size 0 and gives -1 when filled.
 * The path is a Windows-form UTF-16 path (see stubpath.h).
 */
#include "stubpath.h"
#include <stdio.h>

int32_t DecryptSepDatFile(const uint16_t *fileName, uint8_t *outData, int32_t maxSize)
{
	char path[PATH_MAX];
	if (stub_unix_path16(fileName, path, 1) != 0)
		return outData ? -1 : 0;
	FILE *f = fopen(path, "rb");
	if (!f)
		return outData ? -1 : 0;
	long size = -1;
	if (fseek(f, 0, SEEK_END) == 0)
		size = ftell(f);
	if (size < 0 || size > INT32_MAX || fseek(f, 0, SEEK_SET) != 0) {
		fclose(f);
		return outData ? -1 : 0;
	}
	if (!outData || maxSize < size) {
		fclose(f);
		return (int32_t)size;
	}
	size_t got = fread(outData, 1, (size_t)size, f);
	fclose(f);
	return got == (size_t)size ? 0 : -1;
}
