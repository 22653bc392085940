/*
 * Stands in for version.dll: GetFileVersionInfoSize, GetFileVersionInfo and VerQueryValue as
 * AlvovioDiag/Framework/WinApi/FileSystem.cs calls them (FileSystem.GetVersionInfo and
 * FileSystem.VersionInfo, reached from FileVersion.GetFileVersion for every collected file).
 * Mono maps [DllImport("version.dll")] here through AlvovioDiag.dll.config.
 *
 * Build:  gcc -shared -fPIC -O2 -Wall -o bin/libstubversion.so stubversion.c
 *         (or run build.sh in this folder)
 *
 * How it works over Linux:
 *  - The file is read as Windows reads it: a PE file's resource table is walked to its RT_VERSION
 *    resource (see stubpe.h), and GetFileVersionInfo copies that VS_VERSIONINFO block. A file that
 *    is not a Windows executable (any Linux file) has no version resource: the size is 0 and the
 *    last error ERROR_RESOURCE_DATA_NOT_FOUND (1812); an executable without one gives
 *    ERROR_RESOURCE_TYPE_NOT_FOUND (1813); a missing file ERROR_FILE_NOT_FOUND/PATH_NOT_FOUND.
 *  - VerQueryValue is the ANSI one (the C# declares no CharSet and reads the strings with
 *    PtrToStringAnsi, which is UTF-8 under Mono on Linux): it walks the block by the sub-block path
 *    ("\", "\VarFileInfo\Translation", "\StringFileInfo\040904B0\FileVersion", keys compared
 *    case-insensitively). Binary values are returned in place; a string value is converted to
 *    UTF-8 into the spare room after the block, which is why GetFileVersionInfoSize asks for more
 *    than the block (Windows does the same for its ANSI copy). The length returned for a string
 *    counts its bytes with the terminating NUL.
 */
#include "stubpe.h"

#define WIN_TRUE 1
#define WIN_FALSE 0

/* Written after the block by GetFileVersionInfo when the buffer has room for the UTF-8 copies. */
static const char utf8_marker[4] = { 'U', '8', 'V', 'I' };

static uint32_t align4(uint32_t x) { return (x + 3u) & ~3u; }

/* Buffer size for a block of raw bytes: block, marker + length, then room for UTF-8 strings. */
static uint32_t info_size(uint32_t raw)
{
	return align4(raw) + 8 + raw / 2 * 3 + 4;
}

/* Reads the version block of the file at a Windows-form path; 0 or a Windows error. */
static int read_block(const char *lptstrFilename, uint8_t **block, uint32_t *len)
{
	char path[PATH_MAX];
	*block = NULL;
	*len = 0;
	int rc = stub_unix_path(lptstrFilename, path, 1);
	if (rc)
		return rc;
	struct pe_info pe;
	int e = pe_open(path, &pe);
	if (e) {
		if (e == ENOENT) {
			/* A missing directory on the way is PATH_NOT_FOUND, as on Windows. */
			char dir[PATH_MAX];
			strcpy(dir, path);
			char *slash = strrchr(dir, '/');
			struct stat st;
			if (slash && slash != dir) {
				*slash = 0;
				if (stat(dir, &st) != 0)
					return ERROR_PATH_NOT_FOUND;
			}
			return ERROR_FILE_NOT_FOUND;
		}
		return stub_win_error(e);
	}
	rc = pe_version_resource(&pe, block, len);
	pe_close(&pe);
	return rc;
}

uint32_t GetFileVersionInfoSize(const char *lptstrFilename, uint32_t *lpdwHandle)
{
	uint8_t *block;
	uint32_t len;
	if (lpdwHandle)
		*lpdwHandle = 0;
	int rc = read_block(lptstrFilename, &block, &len);
	if (rc) {
		errno = rc;
		return 0;
	}
	free(block);
	return info_size(len);
}

int GetFileVersionInfo(const char *lptstrFilename, uint32_t dwHandle, uint32_t dwLen, uint8_t *lpData)
{
	(void)dwHandle;
	uint8_t *block;
	uint32_t len;
	if (!lpData) {
		errno = ERROR_INVALID_PARAMETER;
		return WIN_FALSE;
	}
	int rc = read_block(lptstrFilename, &block, &len);
	if (rc) {
		errno = rc;
		return WIN_FALSE;
	}
	/* As on Windows, a short buffer gets the start of the block. */
	memcpy(lpData, block, len < dwLen ? len : dwLen);
	if (dwLen >= info_size(len)) {
		memcpy(lpData + align4(len), utf8_marker, 4);
		memcpy(lpData + align4(len) + 4, &len, 4);
	}
	free(block);
	return WIN_TRUE;
}

/* One node of the version block tree. */
struct node {
	uint32_t off, end;       /* extent of the node in the block */
	uint32_t key_off;        /* UTF-16 key */
	uint32_t value_off, value_bytes;
	uint16_t type;           /* 1: text, 0: binary */
	uint32_t children_off;
};

static int read_node(const uint8_t *b, uint32_t off, uint32_t limit, struct node *n)
{
	if (off + 6 > limit)
		return 0;
	uint16_t length = pe_u16(b + off);
	uint16_t value_len = pe_u16(b + off + 2);
	if (length < 6 || off + length > limit)
		return 0;
	n->off = off;
	n->end = off + length;
	n->type = pe_u16(b + off + 4);
	n->key_off = off + 6;
	uint32_t k = n->key_off;
	while (k + 2 <= n->end && pe_u16(b + k))
		k += 2;
	if (k + 2 > n->end)
		return 0;
	n->value_off = align4(k + 2);
	n->value_bytes = n->type == 1 ? value_len * 2u : value_len;
	if (n->value_off > n->end)
		n->value_off = n->end;
	if (n->value_off + n->value_bytes > n->end)
		n->value_bytes = n->end - n->value_off;
	n->children_off = align4(n->value_off + n->value_bytes);
	return 1;
}

/* Key of node equals the UTF-8 name (len bytes), ASCII letters compared without case. */
static int key_equals(const uint8_t *b, const struct node *n, const char *name, size_t len)
{
	char tmp[256];
	if (len >= sizeof tmp)
		return 0;
	memcpy(tmp, name, len);
	tmp[len] = 0;
	uint16_t want[256];
	size_t wn = stub_utf8_to_utf16(tmp, want, 256);
	uint32_t k = n->key_off;
	for (size_t i = 0; i < wn; i++, k += 2) {
		if (k + 2 > n->end)
			return 0;
		uint16_t c = pe_u16(b + k), w = want[i];
		if (c < 128 && w < 128)
			c = (uint16_t)tolower(c), w = (uint16_t)tolower(w);
		if (c != w)
			return 0;
	}
	return k + 2 <= n->end && pe_u16(b + k) == 0;
}

int VerQueryValue(const uint8_t *pBlock, const char *lpSubBlock, void **lplpBuffer, int32_t *puLen)
{
	if (lplpBuffer)
		*lplpBuffer = NULL;
	if (puLen)
		*puLen = 0;
	if (!pBlock || !lpSubBlock || !lplpBuffer || !puLen)
		return WIN_FALSE;
	uint32_t total = pe_u16(pBlock);
	struct node n;
	if (!read_node(pBlock, 0, total, &n))
		return WIN_FALSE;

	const char *p = lpSubBlock;
	while (*p) {
		while (*p == '\\')
			p++;
		if (!*p)
			break;
		const char *e = strchr(p, '\\');
		size_t len = e ? (size_t)(e - p) : strlen(p);
		struct node child;
		uint32_t off = n.children_off;
		int found = 0;
		while (off < n.end && read_node(pBlock, off, n.end, &child)) {
			if (key_equals(pBlock, &child, p, len)) {
				found = 1;
				break;
			}
			off = align4(child.end);
		}
		if (!found)
			return WIN_FALSE;
		n = child;
		p += len;
	}

	if (n.type != 1) {
		/* "\" gives VS_FIXEDFILEINFO; "\VarFileInfo\Translation" the language/code page pairs. */
		if (n.off == 0 && n.value_bytes == 0)
			return WIN_FALSE;
		*lplpBuffer = (void *)(pBlock + n.value_off);
		*puLen = (int32_t)n.value_bytes;
		return WIN_TRUE;
	}

	/* A string: its UTF-16 runs to the NUL (some tools count the value length in bytes). */
	uint32_t units = 0;
	while (n.value_off + 2 * units + 2 <= n.end && pe_u16(pBlock + n.value_off + 2 * units))
		units++;
	uint32_t area = align4(total);
	if (memcmp(pBlock + area, utf8_marker, 4) != 0) {
		/* Not a buffer GetFileVersionInfo filled with room for the UTF-8 copy. */
		return WIN_FALSE;
	}
	uint16_t *wide = malloc((units + 1) * sizeof(uint16_t));
	if (!wide)
		return WIN_FALSE;
	for (uint32_t i = 0; i < units; i++)
		wide[i] = pe_u16(pBlock + n.value_off + 2 * i);
	wide[units] = 0;
	char *utf8 = stub_utf16_to_utf8(wide);
	free(wide);
	if (!utf8)
		return WIN_FALSE;
	/* Each string gets its own place: 3/2 of its offset in the block (UTF-8 is at most 3 bytes per unit). */
	uint8_t *dest = (uint8_t *)pBlock + area + 8 + n.value_off / 2 * 3;
	size_t bytes = strlen(utf8) + 1;
	memcpy(dest, utf8, bytes);
	free(utf8);
	*lplpBuffer = dest;
	*puLen = (int32_t)bytes;
	return WIN_TRUE;
}
