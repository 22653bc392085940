/*
 * stubpath.h -- shared by the native stand-ins in this folder (header only, nothing to build).
 *
 * What the Windows DLLs get from the C# code and what Linux needs differ in three ways, handled here:
 *  - paths: the collectors pass Windows forms ("\\?\" long-path prefix, '\' separators, "C:" drive
 *    letters). They become Linux paths: the prefix is dropped, '\' becomes '/', and a drive letter X:
 *    becomes the folder named by the environment variable STUBS_DRIVE_X (e.g. STUBS_DRIVE_C=/srv/c),
 *    or the root "/" when that is not set (as Mono's MONO_IOMAP=drive does for managed file calls).
 *    Names are then looked up case-insensitively (all of Unicode) when the exact spelling does not
 *    exist, as on NTFS.
 *  - errors: Windows error codes (what GetLastError would return) from errno values.
 *  - text: UTF-16 (what CharSet.Unicode / LPWStr marshal to) to and from UTF-8; times as FILETIME.
 */
#ifndef STUBPATH_H
#define STUBPATH_H

#define _GNU_SOURCE
#include <ctype.h>
#include <dirent.h>
#include <errno.h>
#include <limits.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>
#include <time.h>
#include <locale.h>
#include <wctype.h>

/* Windows error codes used by the stand-ins. */
#define ERROR_SUCCESS                 0
#define ERROR_INVALID_FUNCTION        1
#define ERROR_FILE_NOT_FOUND          2
#define ERROR_PATH_NOT_FOUND          3
#define ERROR_TOO_MANY_OPEN_FILES     4
#define ERROR_ACCESS_DENIED           5
#define ERROR_INVALID_HANDLE          6
#define ERROR_NOT_ENOUGH_MEMORY       8
#define ERROR_WRITE_PROTECT           19
#define ERROR_GEN_FAILURE             31
#define ERROR_SHARING_VIOLATION       32
#define ERROR_HANDLE_EOF              38
#define ERROR_FILE_EXISTS             80
#define ERROR_INVALID_PARAMETER       87
#define ERROR_BROKEN_PIPE             109
#define ERROR_DISK_FULL               112
#define ERROR_INSUFFICIENT_BUFFER     122
#define ERROR_INVALID_NAME            123
#define ERROR_NEGATIVE_SEEK           131
#define ERROR_DIR_NOT_EMPTY           145
#define ERROR_BAD_EXE_FORMAT          193
#define ERROR_FILENAME_EXCED_RANGE    206
#define ERROR_MORE_DATA               234
#define ERROR_NO_MORE_FILES           18
#define ERROR_DIRECTORY               267
#define ERROR_IO_DEVICE               1117
#define ERROR_FILE_CORRUPT            1392
#define ERROR_RESOURCE_DATA_NOT_FOUND 1812
#define ERROR_RESOURCE_TYPE_NOT_FOUND 1813
#define ERROR_RESOURCE_NAME_NOT_FOUND 1814
#define ERROR_CANT_RESOLVE_FILENAME   1921

/* The Windows error for an errno value (the mapping Mono's own io-layer uses). */
static inline int stub_win_error(int e)
{
	switch (e) {
	case 0: return ERROR_SUCCESS;
	case ENOENT: return ERROR_FILE_NOT_FOUND;
	case ENOTDIR: return ERROR_PATH_NOT_FOUND;
	case EACCES: case EPERM: case EISDIR: return ERROR_ACCESS_DENIED;
	case EBADF: return ERROR_INVALID_HANDLE;
	case EMFILE: case ENFILE: return ERROR_TOO_MANY_OPEN_FILES;
	case ENOMEM: return ERROR_NOT_ENOUGH_MEMORY;
	case EROFS: return ERROR_WRITE_PROTECT;
	case EBUSY: case ETXTBSY: return ERROR_SHARING_VIOLATION;
	case EEXIST: return ERROR_FILE_EXISTS;
	case EINVAL: return ERROR_INVALID_PARAMETER;
	case EPIPE: return ERROR_BROKEN_PIPE;
	case ENOSPC: case EDQUOT: case EFBIG: return ERROR_DISK_FULL;
	case ENAMETOOLONG: return ERROR_FILENAME_EXCED_RANGE;
	case ENOTEMPTY: return ERROR_DIR_NOT_EMPTY;
	case EIO: return ERROR_IO_DEVICE;
	case ELOOP: return ERROR_CANT_RESOLVE_FILENAME;
	default: return ERROR_GEN_FAILURE;
	}
}

/* 100-ns ticks between 1601-01-01 (FILETIME epoch) and 1970-01-01. */
#define STUB_FILETIME_UNIX_EPOCH 116444736000000000ULL

static inline uint64_t stub_filetime(int64_t sec, long nsec)
{
	int64_t t = sec * 10000000LL + nsec / 100 + (int64_t)STUB_FILETIME_UNIX_EPOCH;
	return t < 0 ? 0 : (uint64_t)t;
}

/* ---- UTF-16 <-> UTF-8 ---- */

static inline size_t stub_u16len(const uint16_t *s)
{
	size_t n = 0;
	if (s)
		while (s[n])
			n++;
	return n;
}

/* Converts a NUL-terminated UTF-16 string; returns a malloc'd UTF-8 string (NULL for NULL). */
static inline char *stub_utf16_to_utf8(const uint16_t *s)
{
	if (!s)
		return NULL;
	size_t n = stub_u16len(s);
	char *out = malloc(n * 3 + 1), *o = out;
	if (!out)
		return NULL;
	for (size_t i = 0; i < n; i++) {
		uint32_t c = s[i];
		if (c >= 0xD800 && c <= 0xDBFF && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] <= 0xDFFF) {
			c = 0x10000 + ((c - 0xD800) << 10) + (s[i + 1] - 0xDC00);
			i++;
		} else if (c >= 0xD800 && c <= 0xDFFF) {
			c = 0xFFFD;
		}
		if (c < 0x80) {
			*o++ = (char)c;
		} else if (c < 0x800) {
			*o++ = (char)(0xC0 | (c >> 6));
			*o++ = (char)(0x80 | (c & 0x3F));
		} else if (c < 0x10000) {
			*o++ = (char)(0xE0 | (c >> 12));
			*o++ = (char)(0x80 | ((c >> 6) & 0x3F));
			*o++ = (char)(0x80 | (c & 0x3F));
		} else {
			*o++ = (char)(0xF0 | (c >> 18));
			*o++ = (char)(0x80 | ((c >> 12) & 0x3F));
			*o++ = (char)(0x80 | ((c >> 6) & 0x3F));
			*o++ = (char)(0x80 | (c & 0x3F));
		}
	}
	*o = 0;
	return out;
}

/*
 * Converts UTF-8 into at most cap UTF-16 units, the terminating NUL included (so at most cap-1
 * characters, cut there as Windows cuts fixed-size name fields). Invalid bytes give U+FFFD.
 * Returns the number of units written without the NUL.
 */
static inline size_t stub_utf8_to_utf16(const char *s, uint16_t *out, size_t cap)
{
	const unsigned char *p = (const unsigned char *)s;
	size_t n = 0;
	if (cap == 0)
		return 0;
	while (*p) {
		uint32_t c;
		int extra;
		if (*p < 0x80) { c = *p; extra = 0; }
		else if ((*p & 0xE0) == 0xC0) { c = *p & 0x1F; extra = 1; }
		else if ((*p & 0xF0) == 0xE0) { c = *p & 0x0F; extra = 2; }
		else if ((*p & 0xF8) == 0xF0) { c = *p & 0x07; extra = 3; }
		else { c = 0xFFFD; extra = -1; }
		p++;
		for (int k = 0; k < extra; k++) {
			if ((*p & 0xC0) != 0x80) { c = 0xFFFD; break; }
			c = (c << 6) | (*p++ & 0x3F);
		}
		if (c >= 0x10000) {
			if (n + 2 >= cap)
				break;
			c -= 0x10000;
			out[n++] = (uint16_t)(0xD800 + (c >> 10));
			out[n++] = (uint16_t)(0xDC00 + (c & 0x3FF));
		} else {
			if (n + 1 >= cap)
				break;
			out[n++] = (uint16_t)c;
		}
	}
	out[n] = 0;
	return n;
}

/* ---- comparing names as Windows does: without regard to case, for all of Unicode ---- */

static inline locale_t stub_utf8_locale(void)
{
	static locale_t loc;
	locale_t l = __atomic_load_n(&loc, __ATOMIC_ACQUIRE);
	if (!l) {
		locale_t fresh = newlocale(LC_CTYPE_MASK, "C.UTF-8", (locale_t)0);
		if (!fresh)
			return (locale_t)0;
		if (__atomic_compare_exchange_n(&loc, &l, fresh, 0, __ATOMIC_ACQ_REL, __ATOMIC_ACQUIRE))
			l = fresh;
		else
			freelocale(fresh);
	}
	return l;
}

/* Decodes the UTF-8 character at *p (not past end) and moves past it; bad bytes give U+FFFD. */
static inline uint32_t stub_next_char(const char **p, const char *end)
{
	const unsigned char *s = (const unsigned char *)*p;
	uint32_t c;
	int extra;
	if (*s < 0x80) { c = *s; extra = 0; }
	else if ((*s & 0xE0) == 0xC0) { c = *s & 0x1F; extra = 1; }
	else if ((*s & 0xF0) == 0xE0) { c = *s & 0x0F; extra = 2; }
	else if ((*s & 0xF8) == 0xF0) { c = *s & 0x07; extra = 3; }
	else { c = 0xFFFD; extra = 0; }
	s++;
	for (int k = 0; k < extra; k++) {
		if ((const char *)s >= end || (*s & 0xC0) != 0x80) {
			c = 0xFFFD;
			break;
		}
		c = (c << 6) | (*s++ & 0x3F);
	}
	*p = (const char *)s;
	return c;
}

/* A character in one case (lower), for comparing. */
static inline uint32_t stub_fold(uint32_t c)
{
	if (c < 0x80)
		return (uint32_t)tolower((int)c);
	locale_t l = stub_utf8_locale();
	return l ? (uint32_t)towlower_l((wint_t)c, l) : c;
}

/* The UTF-8 names a (alen bytes) and b (blen bytes) are the same but for case. */
static inline int stub_name_equal_n(const char *a, size_t alen, const char *b, size_t blen)
{
	const char *ae = a + alen, *be = b + blen;
	while (a < ae && b < be)
		if (stub_fold(stub_next_char(&a, ae)) != stub_fold(stub_next_char(&b, be)))
			return 0;
	return a == ae && b == be;
}

static inline int stub_name_equal(const char *a, const char *b)
{
	return stub_name_equal_n(a, strlen(a), b, strlen(b));
}

/* ---- Windows path -> Linux path ---- */

/*
 * Replaces each component of path (in place, buffer of PATH_MAX) that does not exist with the
 * entry of its directory that matches it case-insensitively, as NTFS would find it. Stops at the
 * first component that has no match; the rest is kept as given.
 */
static inline void stub_resolve_ci(char *path)
{
	struct stat st;
	if (lstat(path, &st) == 0 || errno != ENOENT)
		return;
	char out[PATH_MAX];
	const char *p = path;
	size_t len = 0;
	if (*p == '/') {
		out[len++] = '/';
		while (*p == '/')
			p++;
	}
	out[len] = 0;
	while (*p) {
		const char *end = strchr(p, '/');
		size_t clen = end ? (size_t)(end - p) : strlen(p);
		if (len + clen + 2 >= sizeof out)
			return;
		memcpy(out + len, p, clen);
		out[len + clen] = 0;
		if (lstat(out, &st) != 0) {
			/* Look for the same name in another case in the directory so far. */
			char dir[PATH_MAX];
			if (len == 0)
				strcpy(dir, ".");
			else
				memcpy(dir, out, len), dir[len] = 0;
			DIR *d = opendir(dir);
			int found = 0;
			if (d) {
				struct dirent *de;
				while ((de = readdir(d)) != NULL) {
					if (stub_name_equal_n(de->d_name, strlen(de->d_name), p, clen)) {
						memcpy(out + len, de->d_name, clen);
						found = 1;
						break;
					}
				}
				closedir(d);
			}
			if (!found) {
				/* Keep the rest as given: the caller gets ENOENT for it. */
				if (len + strlen(p) + 1 >= sizeof out)
					return;
				strcpy(out + len, p);
				strcpy(path, out);
				return;
			}
		}
		len += clen;
		p += clen;
		if (*p == '/') {
			out[len++] = '/';
			while (*p == '/')
				p++;
		}
		out[len] = 0;
	}
	strcpy(path, out);
}

/*
 * Turns a Windows-form path (UTF-8) into a Linux path in out (PATH_MAX bytes). With resolve set,
 * components are matched case-insensitively (see stub_resolve_ci). Returns 0 or a Windows error.
 */
static inline int stub_unix_path(const char *win, char *out, int resolve)
{
	char buf[PATH_MAX];
	const char *p = win;
	size_t len = 0;
	if (!p || !*p)
		return ERROR_PATH_NOT_FOUND;
	/* "\\?\UNC\server\share" is "\\server\share"; "\\?\X:\..." and "\??\X:\..." lose the prefix. */
	if (strncasecmp(p, "\\\\?\\UNC\\", 8) == 0) {
		buf[len++] = '/';
		p += 7;
	} else if (strncmp(p, "\\\\?\\", 4) == 0 || strncmp(p, "\\??\\", 4) == 0) {
		p += 4;
	}
	if (isalpha((unsigned char)p[0]) && p[1] == ':') {
		char var[] = "STUBS_DRIVE_X";
		var[12] = (char)toupper((unsigned char)p[0]);
		const char *root = getenv(var);
		if (root && *root) {
			size_t rl = strlen(root);
			if (rl >= sizeof buf - 1)
				return ERROR_FILENAME_EXCED_RANGE;
			memcpy(buf, root, rl);
			len = rl;
			while (len > 1 && buf[len - 1] == '/')
				len--;
		}
		p += 2;
		/* "C:" alone, or "C:x" (drive-relative, taken from the drive's root here). */
		if (*p != '\\' && *p != '/')
			buf[len++] = '/';
	}
	for (; *p; p++) {
		if (len >= sizeof buf - 1)
			return ERROR_FILENAME_EXCED_RANGE;
		buf[len++] = *p == '\\' ? '/' : *p;
	}
	buf[len] = 0;
	if (len == 0)
		strcpy(buf, "/");
	strcpy(out, buf);
	if (resolve)
		stub_resolve_ci(out);
	return 0;
}

/* As stub_unix_path for a UTF-16 path. */
static inline int stub_unix_path16(const uint16_t *win, char *out, int resolve)
{
	char *u8 = stub_utf16_to_utf8(win);
	if (!u8)
		return win ? ERROR_NOT_ENOUGH_MEMORY : ERROR_PATH_NOT_FOUND;
	int rc = stub_unix_path(u8, out, resolve);
	free(u8);
	return rc;
}

/*
 * For a path that may not exist yet (a file to create): resolves its directory case-insensitively
 * and keeps the last name as given.
 */
static inline void stub_resolve_parent_ci(char *path)
{
	char *slash = strrchr(path, '/');
	if (!slash || slash == path)
		return;
	char name[PATH_MAX];
	strcpy(name, slash + 1);
	*slash = 0;
	stub_resolve_ci(path);
	size_t l = strlen(path);
	if (l + 1 + strlen(name) < PATH_MAX) {
		path[l] = '/';
		strcpy(path + l + 1, name);
	} else {
		*slash = '/';
	}
}

#endif
