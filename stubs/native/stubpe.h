/*
 * stubpe.h -- reading the headers and the version resource of Windows executables (PE files),
 * shared by the version.dll and Shell32.dll stand-ins (header only, nothing to build).
 * Files are read with pread and every offset is checked against the file size, so any file,
 * Windows executable or not, can be passed.
 */
#ifndef STUBPE_H
#define STUBPE_H

#include "stubpath.h"

#include <fcntl.h>
#include <unistd.h>

#define IMAGE_DOS_SIGNATURE 0x5A4D     /* "MZ" */
#define IMAGE_OS2_SIGNATURE 0x454E     /* "NE" */
#define IMAGE_NT_SIGNATURE  0x00004550 /* "PE\0\0" */
#define IMAGE_FILE_DLL      0x2000
#define IMAGE_SUBSYSTEM_WINDOWS_GUI 2
#define RT_VERSION 16

static inline uint16_t pe_u16(const uint8_t *p) { return (uint16_t)(p[0] | (p[1] << 8)); }
static inline uint32_t pe_u32(const uint8_t *p) { return (uint32_t)p[0] | ((uint32_t)p[1] << 8) | ((uint32_t)p[2] << 16) | ((uint32_t)p[3] << 24); }

/* Reads exactly n bytes at off; 0 on success. */
static inline int pe_read(int fd, uint64_t size, uint64_t off, void *buf, size_t n)
{
	if (off > size || n > size - off)
		return -1;
	size_t done = 0;
	while (done < n) {
		ssize_t r = pread(fd, (char *)buf + done, n - done, (off_t)(off + done));
		if (r <= 0) {
			if (r < 0 && errno == EINTR)
				continue;
			return -1;
		}
		done += (size_t)r;
	}
	return 0;
}

/* What pe_open found in a file. */
struct pe_info {
	int fd;
	uint64_t size;
	uint32_t nt_off;        /* offset of the "PE\0\0" or "NE" header; 0 for a plain MZ file */
	uint32_t signature;     /* IMAGE_NT_SIGNATURE, IMAGE_OS2_SIGNATURE, IMAGE_DOS_SIGNATURE or 0 */
	uint16_t characteristics;
	uint16_t subsystem, subsystem_major, subsystem_minor;
	uint8_t ne_exetyp;      /* NE: target OS (2 = Windows) */
	uint16_t ne_expver;     /* NE: expected Windows version */
	uint32_t rsrc_rva, rsrc_size;
	uint32_t sect_off;      /* section table */
	uint16_t n_sections;
};

/*
 * Opens path (a Linux path) and reads its headers. Returns 0, or an errno value when the file
 * cannot be opened. A file that is not an executable is not an error: signature is then 0.
 */
static inline int pe_open(const char *path, struct pe_info *pe)
{
	memset(pe, 0, sizeof *pe);
	pe->fd = open(path, O_RDONLY | O_CLOEXEC);
	if (pe->fd < 0)
		return errno;
	struct stat st;
	if (fstat(pe->fd, &st) != 0 || S_ISDIR(st.st_mode)) {
		int e = S_ISDIR(st.st_mode) ? EISDIR : errno;
		close(pe->fd);
		pe->fd = -1;
		return e;
	}
	pe->size = (uint64_t)st.st_size;
	uint8_t mz[64];
	if (pe_read(pe->fd, pe->size, 0, mz, sizeof mz) != 0) {
		/* Shorter than a DOS header: an "MZ" at the start still makes it a DOS program. */
		uint8_t two[2];
		if (pe_read(pe->fd, pe->size, 0, two, 2) == 0 && pe_u16(two) == IMAGE_DOS_SIGNATURE)
			pe->signature = IMAGE_DOS_SIGNATURE;
		return 0;
	}
	if (pe_u16(mz) != IMAGE_DOS_SIGNATURE)
		return 0;
	pe->signature = IMAGE_DOS_SIGNATURE;
	uint32_t lfanew = pe_u32(mz + 0x3C);
	uint8_t hdr[4 + 20 + 112 + 8 * 3];
	memset(hdr, 0, sizeof hdr);
	if (lfanew < 64 || pe_read(pe->fd, pe->size, lfanew, hdr, 4) != 0)
		return 0;
	if (pe_u32(hdr) == IMAGE_NT_SIGNATURE) {
		if (pe_read(pe->fd, pe->size, lfanew, hdr, 24) != 0)
			return 0;
		uint16_t opt_size = pe_u16(hdr + 20);
		size_t want = opt_size < sizeof hdr - 24 ? opt_size : sizeof hdr - 24;
		if (pe_read(pe->fd, pe->size, lfanew + 24, hdr + 24, want) != 0)
			return 0;
		pe->signature = IMAGE_NT_SIGNATURE;
		pe->nt_off = lfanew;
		pe->n_sections = pe_u16(hdr + 6);
		pe->characteristics = pe_u16(hdr + 22);
		const uint8_t *opt = hdr + 24;
		uint16_t magic = pe_u16(opt);
		pe->subsystem_major = pe_u16(opt + 48);
		pe->subsystem_minor = pe_u16(opt + 50);
		pe->subsystem = pe_u16(opt + 68);
		/* Data directory 2 is the resource table (PE32 and PE32+ differ in where it starts). */
		uint32_t dd = magic == 0x20B ? 112 : 96;
		uint32_t count = pe_u32(opt + dd - 4);
		if (count > 2 && dd + 3 * 8 <= want) {
			pe->rsrc_rva = pe_u32(opt + dd + 16);
			pe->rsrc_size = pe_u32(opt + dd + 20);
		}
		pe->sect_off = lfanew + 24 + opt_size;
	} else if (pe_u16(hdr) == IMAGE_OS2_SIGNATURE) {
		uint8_t ne[0x40];
		if (pe_read(pe->fd, pe->size, lfanew, ne, sizeof ne) != 0)
			return 0;
		pe->signature = IMAGE_OS2_SIGNATURE;
		pe->nt_off = lfanew;
		pe->ne_exetyp = ne[0x36];
		pe->ne_expver = pe_u16(ne + 0x3E);
	}
	return 0;
}

static inline void pe_close(struct pe_info *pe)
{
	if (pe->fd >= 0)
		close(pe->fd);
	pe->fd = -1;
}

/* File offset of a relative virtual address, through the section table; 0 when none holds it. */
static inline uint64_t pe_rva_to_offset(struct pe_info *pe, uint32_t rva)
{
	for (uint16_t i = 0; i < pe->n_sections && i < 96; i++) {
		uint8_t s[40];
		if (pe_read(pe->fd, pe->size, (uint64_t)pe->sect_off + 40u * i, s, sizeof s) != 0)
			return 0;
		uint32_t vsize = pe_u32(s + 8), va = pe_u32(s + 12), raw_size = pe_u32(s + 16), raw = pe_u32(s + 20);
		uint32_t span = vsize > raw_size ? vsize : raw_size;
		if (rva >= va && rva - va < span)
			return (uint64_t)raw + (rva - va);
	}
	return 0;
}

/*
 * Finds entry id in the resource directory at dir_off (relative to the resource section); id < 0
 * takes the first entry. Returns its OffsetToData field, or 0 when it is not there.
 */
static inline uint32_t pe_rsrc_entry(struct pe_info *pe, uint64_t rsrc_off, uint32_t dir_off, int id)
{
	uint8_t d[16];
	if (pe_read(pe->fd, pe->size, rsrc_off + dir_off, d, sizeof d) != 0)
		return 0;
	uint32_t named = pe_u16(d + 12), ids = pe_u16(d + 14);
	for (uint32_t i = 0; i < named + ids && i < 4096; i++) {
		uint8_t e[8];
		if (pe_read(pe->fd, pe->size, rsrc_off + dir_off + 16 + 8u * i, e, sizeof e) != 0)
			return 0;
		uint32_t name = pe_u32(e), data = pe_u32(e + 4);
		if (id < 0 || (!(name & 0x80000000U) && name == (uint32_t)id))
			return data;
	}
	return 0;
}

/*
 * Reads the VS_VERSIONINFO resource (the raw, UTF-16 block) of a PE file into a malloc'd buffer.
 * Returns 0 and sets *out and *len, or a Windows error: ERROR_RESOURCE_DATA_NOT_FOUND for a file
 * that is not a Windows executable, ERROR_RESOURCE_TYPE_NOT_FOUND for one without a version
 * resource.
 */
static inline int pe_version_resource(struct pe_info *pe, uint8_t **out, uint32_t *len)
{
	*out = NULL;
	*len = 0;
	if (pe->signature != IMAGE_NT_SIGNATURE)
		return ERROR_RESOURCE_DATA_NOT_FOUND;
	if (!pe->rsrc_rva || !pe->rsrc_size)
		return ERROR_RESOURCE_TYPE_NOT_FOUND;
	uint64_t rsrc_off = pe_rva_to_offset(pe, pe->rsrc_rva);
	if (!rsrc_off)
		return ERROR_RESOURCE_TYPE_NOT_FOUND;
	/* Type RT_VERSION, then name 1 (VS_VERSION_INFO) or the first, then the first language. */
	uint32_t e = pe_rsrc_entry(pe, rsrc_off, 0, RT_VERSION);
	if (!(e & 0x80000000U))
		return ERROR_RESOURCE_TYPE_NOT_FOUND;
	uint32_t n = pe_rsrc_entry(pe, rsrc_off, e & 0x7FFFFFFFU, 1);
	if (!n)
		n = pe_rsrc_entry(pe, rsrc_off, e & 0x7FFFFFFFU, -1);
	if (!(n & 0x80000000U))
		return ERROR_RESOURCE_NAME_NOT_FOUND;
	uint32_t l = pe_rsrc_entry(pe, rsrc_off, n & 0x7FFFFFFFU, -1);
	if (!l || (l & 0x80000000U))
		return ERROR_RESOURCE_NAME_NOT_FOUND;
	uint8_t leaf[16];
	if (pe_read(pe->fd, pe->size, rsrc_off + l, leaf, sizeof leaf) != 0)
		return ERROR_RESOURCE_DATA_NOT_FOUND;
	uint32_t data_rva = pe_u32(leaf), data_size = pe_u32(leaf + 4);
	uint64_t data_off = pe_rva_to_offset(pe, data_rva);
	if (!data_off || data_size < 6 || data_size > (16u << 20))
		return ERROR_RESOURCE_DATA_NOT_FOUND;
	uint8_t *buf = malloc(data_size);
	if (!buf)
		return ERROR_NOT_ENOUGH_MEMORY;
	if (pe_read(pe->fd, pe->size, data_off, buf, data_size) != 0) {
		free(buf);
		return ERROR_RESOURCE_DATA_NOT_FOUND;
	}
	/* The block says how long it is (the resource may carry padding after it); a block longer
	   than its resource is damaged. */
	uint32_t block = pe_u16(buf);
	if (block < 6 || block > data_size) {
		free(buf);
		return ERROR_RESOURCE_DATA_NOT_FOUND;
	}
	data_size = block;
	*out = buf;
	*len = data_size;
	return 0;
}

#endif
