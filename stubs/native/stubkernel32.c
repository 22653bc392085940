/*
 * Stands in for kernel32.dll: the file calls of AlvovioDiag/Framework/WinApi/FileSystem.cs
 * that the file collectors (FileInfoCollector, LongPath, FileInfo, DirectoryInfo, ScFile(s),
 * ScDir(s), ScTextFile(s), ScBinaryFile) reach: FindFirstFile, FindNextFile, FindClose, CreateFile,
 * SetFilePointerEx, ReadFile, CloseHandle. Mono maps [DllImport("kernel32.dll")] here through
 * AlvovioDiag.dll.config; nothing else of kernel32 is in this library.
 *
 * Build:  gcc -shared -fPIC -O2 -Wall -o bin/libstubkernel32.so stubkernel32.c -ldl -lpthread
 *         (or run build.sh in this folder)
 *
 * How it works over Linux:
 *  - Paths arrive in UTF-8 (CharSet.Auto is ANSI under Mono on Linux) in Windows form; see stubpath.h.
 *  - FindFirstFile/FindNextFile list a directory (opendir/readdir), match the last path component as
 *    Windows wildcards do (without regard to case, '*', '?', "*.*" for every name), in case-insensitive
 *    name order like NTFS, and fill the UTF-16 WIN32_FIND_DATAW (592 bytes: the C# struct is
 *    CharSet.Unicode). A name without wildcards gives that entry itself. Attributes follow Mono's
 *    own mapping (directory, hidden for dot names, read-only without write bits, reparse point for a
 *    symlink, sparse when fewer blocks than the size, else NORMAL); times are FILETIMEs, creation
 *    from the birth time where the file system keeps one.
 *  - CreateFile opens the file through Mono's own System.IO.MonoIO.Open when it runs inside Mono,
 *    so the handle is one Mono knows: FileInfoCollector wraps it in a SafeFileHandle/FileStream.
 *    Such a handle is the file descriptor; ReadFile/SetFilePointerEx use read/lseek on it and
 *    CloseHandle closes it through MonoIO.Close. Outside Mono plain open/close are used. Only
 *    handles CreateFile returned are taken (CloseHandle(NULL) from other kernel32 callers fails
 *    with ERROR_INVALID_HANDLE, as on Windows).
 *  - Errors: the functions declared SetLastError=true set errno to the Windows error code, which
 *    Mono reads back for Marshal.GetLastWin32Error (e.g. ERROR_FILE_NOT_FOUND 2,
 *    ERROR_PATH_NOT_FOUND 3, ERROR_NO_MORE_FILES 18).
 */
#include "stubpath.h"

#include <dlfcn.h>
#include <fcntl.h>
#include <pthread.h>
#include <stdio.h>
#include <sys/types.h>
#include <unistd.h>

#define WIN_TRUE 1
#define WIN_FALSE 0
#define INVALID_HANDLE_VALUE ((intptr_t)-1)

#define FILE_ATTRIBUTE_READONLY      0x00000001
#define FILE_ATTRIBUTE_HIDDEN        0x00000002
#define FILE_ATTRIBUTE_DIRECTORY     0x00000010
#define FILE_ATTRIBUTE_NORMAL        0x00000080
#define FILE_ATTRIBUTE_SPARSE_FILE   0x00000200
#define FILE_ATTRIBUTE_REPARSE_POINT 0x00000400
#define IO_REPARSE_TAG_SYMLINK       0xA000000CU

#define GENERIC_READ  0x80000000U
#define GENERIC_WRITE 0x40000000U
#define GENERIC_ALL   0x10000000U
#define FILE_FLAG_BACKUP_SEMANTICS 0x02000000U

typedef struct {
	uint32_t dwLowDateTime;
	uint32_t dwHighDateTime;
} FILETIME;

/* WIN32_FIND_DATAW, as the CharSet.Unicode C# struct marshals it. */
typedef struct {
	uint32_t dwFileAttributes;
	FILETIME ftCreationTime;
	FILETIME ftLastAccessTime;
	FILETIME ftLastWriteTime;
	uint32_t nFileSizeHigh;
	uint32_t nFileSizeLow;
	uint32_t dwReserved0;
	uint32_t dwReserved1;
	uint16_t cFileName[260];
	uint16_t cAlternateFileName[14];
} WIN32_FIND_DATAW;

_Static_assert(sizeof(WIN32_FIND_DATAW) == 592, "WIN32_FIND_DATAW must be 592 bytes");

/* ---- find handles ---- */

#define FIND_MAGIC 0x46494E44U /* "FIND" */

struct find {
	uint32_t magic;
	char *dir;          /* directory the names are in */
	char **names;       /* matching names, in order */
	size_t count, next; /* next: index of the next name FindNextFile returns */
	struct find *link;  /* list of open searches */
};

static pthread_mutex_t finds_lock = PTHREAD_MUTEX_INITIALIZER;
static struct find *finds;

/* Takes h out of the list of open searches when it is one; NULL when it is not. */
static struct find *find_take(intptr_t h, int remove)
{
	struct find *found = NULL;
	pthread_mutex_lock(&finds_lock);
	for (struct find **pp = &finds; *pp; pp = &(*pp)->link) {
		if ((intptr_t)*pp == h) {
			found = *pp;
			if (remove)
				*pp = found->link;
			break;
		}
	}
	pthread_mutex_unlock(&finds_lock);
	return found;
}

static void find_free(struct find *f)
{
	if (!f)
		return;
	for (size_t i = 0; i < f->count; i++)
		free(f->names[i]);
	free(f->names);
	free(f->dir);
	f->magic = 0;
	free(f);
}

static void set_filetime(FILETIME *ft, int64_t sec, long nsec)
{
	uint64_t t = stub_filetime(sec, nsec);
	ft->dwLowDateTime = (uint32_t)t;
	ft->dwHighDateTime = (uint32_t)(t >> 32);
}

/* Fills data for the entry name of directory dir; returns 0 or an errno value. */
static int fill_find_data(const char *dir, const char *name, WIN32_FIND_DATAW *data)
{
	char path[PATH_MAX];
	struct statx stx, lstx;
	if (snprintf(path, sizeof path, "%s/%s", strcmp(dir, "/") == 0 ? "" : dir, name) >= (int)sizeof path)
		return ENAMETOOLONG;
	if (statx(AT_FDCWD, path, AT_SYMLINK_NOFOLLOW, STATX_BASIC_STATS | STATX_BTIME, &lstx) != 0)
		return errno;
	int is_link = S_ISLNK(lstx.stx_mode);
	/* A link is described by what it points to (as Mono does); a dangling one by itself. */
	if (!is_link || statx(AT_FDCWD, path, 0, STATX_BASIC_STATS | STATX_BTIME, &stx) != 0)
		stx = lstx;

	memset(data, 0, sizeof *data);
	uint32_t attr = 0;
	if (S_ISDIR(stx.stx_mode)) {
		attr |= FILE_ATTRIBUTE_DIRECTORY;
	} else {
		if (!(stx.stx_mode & (S_IWUSR | S_IWGRP | S_IWOTH)))
			attr |= FILE_ATTRIBUTE_READONLY;
		if (S_ISREG(stx.stx_mode) && stx.stx_size > 0 && stx.stx_blocks * 512 < stx.stx_size)
			attr |= FILE_ATTRIBUTE_SPARSE_FILE;
	}
	if (name[0] == '.' && strcmp(name, ".") != 0 && strcmp(name, "..") != 0)
		attr |= FILE_ATTRIBUTE_HIDDEN;
	if (is_link) {
		attr |= FILE_ATTRIBUTE_REPARSE_POINT;
		data->dwReserved0 = IO_REPARSE_TAG_SYMLINK;
	}
	if (attr == 0)
		attr = FILE_ATTRIBUTE_NORMAL;
	data->dwFileAttributes = attr;

	/* Creation: the birth time when the file system keeps one, else the oldest time known. */
	if (stx.stx_mask & STATX_BTIME) {
		set_filetime(&data->ftCreationTime, stx.stx_btime.tv_sec, stx.stx_btime.tv_nsec);
	} else {
		struct statx_timestamp c = stx.stx_ctime;
		if (stx.stx_mtime.tv_sec < c.tv_sec || (stx.stx_mtime.tv_sec == c.tv_sec && stx.stx_mtime.tv_nsec < c.tv_nsec))
			c = stx.stx_mtime;
		set_filetime(&data->ftCreationTime, c.tv_sec, c.tv_nsec);
	}
	set_filetime(&data->ftLastAccessTime, stx.stx_atime.tv_sec, stx.stx_atime.tv_nsec);
	set_filetime(&data->ftLastWriteTime, stx.stx_mtime.tv_sec, stx.stx_mtime.tv_nsec);
	if (!S_ISDIR(stx.stx_mode)) {
		data->nFileSizeHigh = (uint32_t)(stx.stx_size >> 32);
		data->nFileSizeLow = (uint32_t)stx.stx_size;
	}
	stub_utf8_to_utf16(name, data->cFileName, 260);
	/* Linux keeps no 8.3 alternate name: left empty, as Windows leaves it for such names. */
	return 0;
}

/* Windows wildcard match on folded characters ('*' any run, '?' one character). */
static int wild_match(const uint32_t *name, const uint32_t *pat)
{
	const uint32_t *star = NULL, *star_name = NULL;
	while (*name) {
		if (*pat == '*') {
			star = pat++;
			star_name = name;
		} else if (*pat && (*pat == '?' || *pat == *name)) {
			pat++;
			name++;
		} else if (star) {
			pat = star + 1;
			name = ++star_name;
		} else {
			return 0;
		}
	}
	while (*pat == '*')
		pat++;
	return *pat == 0;
}

/* The characters of a UTF-8 string in one case, 0-terminated, in out (cap entries). */
static size_t fold_string(const char *s, uint32_t *out, size_t cap)
{
	const char *end = s + strlen(s);
	size_t n = 0;
	while (s < end && n + 1 < cap)
		out[n++] = stub_fold(stub_next_char(&s, end));
	out[n] = 0;
	return n;
}

/*
 * As FindFirstFile matches, without regard to case: besides the plain match, a name without an
 * extension is matched as if it ended in '.', and "x.*" also takes "x" (so "*.*" takes every
 * name and "x." takes "x").
 */
static int find_match(const char *name_utf8, const char *pat_utf8)
{
	uint32_t name[NAME_MAX + 2], pat[PATH_MAX];
	size_t nl = fold_string(name_utf8, name, NAME_MAX + 1);
	size_t pl = fold_string(pat_utf8, pat, PATH_MAX);
	if (wild_match(name, pat))
		return 1;
	if (strchr(name_utf8, '.'))
		return 0;
	name[nl] = '.';
	name[nl + 1] = 0;
	if (wild_match(name, pat))
		return 1;
	name[nl] = 0;
	if (pl >= 2 && pat[pl - 2] == '.' && pat[pl - 1] == '*') {
		pat[pl - 2] = 0;
		if (wild_match(name, pat))
			return 1;
	}
	return 0;
}

static int name_order(const void *a, const void *b)
{
	const char *x = *(const char *const *)a, *y = *(const char *const *)b;
	int c = strcasecmp(x, y);
	return c ? c : strcmp(x, y);
}

static intptr_t find_fail(WIN32_FIND_DATAW *data, int win_error)
{
	if (data)
		memset(data, 0, sizeof *data);
	errno = win_error;
	return INVALID_HANDLE_VALUE;
}

intptr_t FindFirstFile(const char *lpFileName, WIN32_FIND_DATAW *data)
{
	char path[PATH_MAX];
	int rc = stub_unix_path(lpFileName, path, 0);
	if (rc)
		return find_fail(data, rc);

	char *slash = strrchr(path, '/');
	const char *pattern = slash ? slash + 1 : path;
	char dir[PATH_MAX];
	if (!slash)
		strcpy(dir, ".");
	else if (slash == path)
		strcpy(dir, "/");
	else
		memcpy(dir, path, (size_t)(slash - path)), dir[slash - path] = 0;
	if (*pattern == 0)
		return find_fail(data, ERROR_FILE_NOT_FOUND);
	stub_resolve_ci(dir);

	struct stat st;
	if (stat(dir, &st) != 0)
		return find_fail(data, errno == ENOENT ? ERROR_PATH_NOT_FOUND : stub_win_error(errno));
	if (!S_ISDIR(st.st_mode))
		return find_fail(data, ERROR_PATH_NOT_FOUND);

	struct find *f = calloc(1, sizeof *f);
	if (!f)
		return find_fail(data, ERROR_NOT_ENOUGH_MEMORY);
	f->magic = FIND_MAGIC;
	f->dir = strdup(dir);

	if (!strpbrk(pattern, "*?")) {
		/* No wildcard: the entry itself, under the name the directory spells it with. */
		char full[PATH_MAX];
		if (snprintf(full, sizeof full, "%s/%s", dir, pattern) >= (int)sizeof full) {
			find_free(f);
			return find_fail(data, ERROR_FILENAME_EXCED_RANGE);
		}
		stub_resolve_ci(full);
		if (lstat(full, &st) != 0) {
			int e = errno;
			find_free(f);
			return find_fail(data, e == ENOENT ? ERROR_FILE_NOT_FOUND : stub_win_error(e));
		}
		f->names = malloc(sizeof(char *));
		f->names[0] = strdup(strrchr(full, '/') + 1);
		f->count = 1;
	} else {
		DIR *d = opendir(dir);
		if (!d) {
			int e = errno;
			find_free(f);
			return find_fail(data, stub_win_error(e));
		}
		size_t cap = 0;
		struct dirent *de;
		while ((de = readdir(d)) != NULL) {
			if (!find_match(de->d_name, pattern))
				continue;
			if (f->count == cap) {
				cap = cap ? cap * 2 : 32;
				f->names = realloc(f->names, cap * sizeof(char *));
			}
			f->names[f->count++] = strdup(de->d_name);
		}
		closedir(d);
		if (f->count)
			qsort(f->names, f->count, sizeof(char *), name_order);
	}

	/* First entry that can still be described (one removed meanwhile is passed over). */
	while (f->next < f->count) {
		if (fill_find_data(f->dir, f->names[f->next++], data) == 0) {
			pthread_mutex_lock(&finds_lock);
			f->link = finds;
			finds = f;
			pthread_mutex_unlock(&finds_lock);
			return (intptr_t)f;
		}
	}
	find_free(f);
	return find_fail(data, ERROR_FILE_NOT_FOUND);
}

int FindNextFile(intptr_t hFindFile, WIN32_FIND_DATAW *data)
{
	struct find *f = find_take(hFindFile, 0);
	if (!f) {
		find_fail(data, ERROR_INVALID_HANDLE);
		return WIN_FALSE;
	}
	while (f->next < f->count) {
		if (fill_find_data(f->dir, f->names[f->next++], data) == 0)
			return WIN_TRUE;
	}
	find_fail(data, ERROR_NO_MORE_FILES);
	return WIN_FALSE;
}

int FindClose(intptr_t hFindFile)
{
	struct find *f = find_take(hFindFile, 1);
	if (!f) {
		errno = ERROR_INVALID_HANDLE;
		return WIN_FALSE;
	}
	find_free(f);
	return WIN_TRUE;
}

/* ---- file handles: opened through Mono's io-layer so managed FileStreams accept them ---- */

static struct {
	void *open_method, *close_method;
	void *(*domain_get)(void);
	void *(*string_new)(void *, const char *);
	void *(*runtime_invoke)(void *, void *, void **, void **);
	void *(*object_unbox)(void *);
} mono;
static pthread_once_t mono_once = PTHREAD_ONCE_INIT;

static void mono_lookup(void)
{
	void *(*get_corlib)(void) = dlsym(RTLD_DEFAULT, "mono_get_corlib");
	void *(*class_from_name)(void *, const char *, const char *) = dlsym(RTLD_DEFAULT, "mono_class_from_name");
	void *(*desc_new)(const char *, int) = dlsym(RTLD_DEFAULT, "mono_method_desc_new");
	void *(*desc_search)(void *, void *) = dlsym(RTLD_DEFAULT, "mono_method_desc_search_in_class");
	void (*desc_free)(void *) = dlsym(RTLD_DEFAULT, "mono_method_desc_free");
	mono.domain_get = dlsym(RTLD_DEFAULT, "mono_domain_get");
	mono.string_new = dlsym(RTLD_DEFAULT, "mono_string_new");
	mono.runtime_invoke = dlsym(RTLD_DEFAULT, "mono_runtime_invoke");
	mono.object_unbox = dlsym(RTLD_DEFAULT, "mono_object_unbox");
	if (!get_corlib || !class_from_name || !desc_new || !desc_search || !mono.domain_get ||
	    !mono.string_new || !mono.runtime_invoke || !mono.object_unbox || !get_corlib())
		return;
	void *klass = class_from_name(get_corlib(), "System.IO", "MonoIO");
	if (!klass)
		return;
	void *d = desc_new("System.IO.MonoIO:Open(string,System.IO.FileMode,System.IO.FileAccess,"
	                   "System.IO.FileShare,System.IO.FileOptions,System.IO.MonoIOError&)", 1);
	void *open_method = d ? desc_search(d, klass) : NULL;
	if (d && desc_free)
		desc_free(d);
	d = desc_new("System.IO.MonoIO:Close(intptr,System.IO.MonoIOError&)", 1);
	void *close_method = d ? desc_search(d, klass) : NULL;
	if (d && desc_free)
		desc_free(d);
	if (open_method && close_method) {
		mono.open_method = open_method;
		mono.close_method = close_method;
	}
}

static int in_mono(void)
{
	pthread_once(&mono_once, mono_lookup);
	return mono.open_method != NULL;
}

/*
 * The handles CreateFile returned, with the file each one is open on. Only these are read, moved
 * or closed here: other kernel32 callers mapped to this library pass handles of their own (often
 * NULL), and closing descriptor 0 would close the process's standard input. A handle closed
 * meanwhile by a FileStream (and its descriptor reused) no longer matches its file and is
 * dropped.
 */
struct open_file {
	intptr_t h;
	dev_t dev;
	ino_t ino;
};
static pthread_mutex_t files_lock = PTHREAD_MUTEX_INITIALIZER;
static struct open_file *files;
static size_t n_files, cap_files;

static void file_remember(intptr_t h)
{
	struct stat st;
	if (fstat((int)h, &st) != 0)
		return;
	pthread_mutex_lock(&files_lock);
	size_t i;
	for (i = 0; i < n_files && files[i].h != h; i++)
		;
	if (i == n_files) {
		if (n_files == cap_files) {
			size_t cap = cap_files ? cap_files * 2 : 16;
			struct open_file *grown = realloc(files, cap * sizeof *files);
			if (!grown) {
				pthread_mutex_unlock(&files_lock);
				return;
			}
			files = grown;
			cap_files = cap;
		}
		n_files++;
	}
	files[i].h = h;
	files[i].dev = st.st_dev;
	files[i].ino = st.st_ino;
	pthread_mutex_unlock(&files_lock);
}

/* True when h is a handle CreateFile returned and still open on the same file; remove: forget it. */
static int file_known(intptr_t h, int remove)
{
	int known = 0;
	struct stat st;
	int open_now = h >= 0 && h <= INT32_MAX && fstat((int)h, &st) == 0;
	pthread_mutex_lock(&files_lock);
	for (size_t i = 0; i < n_files; i++) {
		if (files[i].h != h)
			continue;
		known = open_now && st.st_dev == files[i].dev && st.st_ino == files[i].ino;
		if (remove || !known)
			files[i] = files[--n_files];
		break;
	}
	pthread_mutex_unlock(&files_lock);
	return known;
}

intptr_t CreateFile(const char *lpFileName, uint32_t dwDesiredAccess, uint32_t dwShareMode,
                    void *lpSecurityAttributes, uint32_t dwCreationDisposition,
                    uint32_t dwFlagsAndAttributes, intptr_t hTemplateFile)
{
	(void)lpSecurityAttributes;
	(void)hTemplateFile;
	char path[PATH_MAX];
	int rc = stub_unix_path(lpFileName, path, 1);
	if (rc) {
		errno = rc;
		return INVALID_HANDLE_VALUE;
	}
	if (dwCreationDisposition < 1 || dwCreationDisposition > 5) {
		errno = ERROR_INVALID_PARAMETER;
		return INVALID_HANDLE_VALUE;
	}
	struct stat st;
	/* A directory opens only with backup semantics, as on Windows. */
	if (stat(path, &st) == 0 && S_ISDIR(st.st_mode) && !(dwFlagsAndAttributes & FILE_FLAG_BACKUP_SEMANTICS)) {
		errno = ERROR_ACCESS_DENIED;
		return INVALID_HANDLE_VALUE;
	}

	int want_read = (dwDesiredAccess & (GENERIC_READ | GENERIC_ALL)) || !(dwDesiredAccess & GENERIC_WRITE);
	int want_write = (dwDesiredAccess & (GENERIC_WRITE | GENERIC_ALL)) != 0;

	if (in_mono()) {
		/* CREATE_NEW..TRUNCATE_EXISTING (1..5) are FileMode CreateNew..Truncate (1..5). */
		int32_t mode = (int32_t)dwCreationDisposition;
		int32_t access = (want_read ? 1 : 0) | (want_write ? 2 : 0);
		int32_t share = (int32_t)(dwShareMode & 7);
		/* FileOptions has the Windows flag values: write-through, random, sequential, delete-on-close. */
		int32_t options = (int32_t)(dwFlagsAndAttributes & 0x9C000000U);
		int32_t error = 0;
		void *exc = NULL;
		void *args[6] = { mono.string_new(mono.domain_get(), path), &mode, &access, &share, &options, &error };
		void *ret = mono.runtime_invoke(mono.open_method, NULL, args, &exc);
		if (exc || !ret) {
			errno = ERROR_GEN_FAILURE;
			return INVALID_HANDLE_VALUE;
		}
		intptr_t h = *(intptr_t *)mono.object_unbox(ret);
		if (h == INVALID_HANDLE_VALUE || error != 0) {
			/* MonoIOError values are the Windows error codes. */
			errno = error ? error : ERROR_GEN_FAILURE;
			return INVALID_HANDLE_VALUE;
		}
		file_remember(h);
		return h;
	}

	int flags = want_read && want_write ? O_RDWR : want_write ? O_WRONLY : O_RDONLY;
	switch (dwCreationDisposition) {
	case 1: flags |= O_CREAT | O_EXCL; break;  /* CREATE_NEW */
	case 2: flags |= O_CREAT | O_TRUNC; break; /* CREATE_ALWAYS */
	case 4: flags |= O_CREAT; break;           /* OPEN_ALWAYS */
	case 5: flags |= O_TRUNC; break;           /* TRUNCATE_EXISTING */
	}
	int fd = open(path, flags | O_CLOEXEC, 0666);
	if (fd < 0) {
		errno = stub_win_error(errno);
		return INVALID_HANDLE_VALUE;
	}
	file_remember(fd);
	return fd;
}

int SetFilePointerEx(intptr_t hFile, int64_t liDistanceToMove, int64_t *lpNewFilePointer, uint32_t dwMoveMethod)
{
	/* FILE_BEGIN, FILE_CURRENT, FILE_END are SEEK_SET, SEEK_CUR, SEEK_END. */
	if (!file_known(hFile, 0)) {
		errno = ERROR_INVALID_HANDLE;
		return WIN_FALSE;
	}
	if (dwMoveMethod > 2) {
		errno = ERROR_INVALID_PARAMETER;
		return WIN_FALSE;
	}
	off_t pos = lseek((int)hFile, (off_t)liDistanceToMove, (int)dwMoveMethod);
	if (pos < 0) {
		errno = errno == EINVAL ? ERROR_NEGATIVE_SEEK : stub_win_error(errno);
		return WIN_FALSE;
	}
	if (lpNewFilePointer)
		*lpNewFilePointer = pos;
	return WIN_TRUE;
}

int ReadFile(intptr_t hFile, void *lpBuffer, uint32_t nNumberOfBytesToRead, uint32_t *lpNumberOfBytesRead, void *lpOverlapped)
{
	(void)lpOverlapped;
	uint32_t total = 0;
	if (lpNumberOfBytesRead)
		*lpNumberOfBytesRead = 0;
	if (!file_known(hFile, 0)) {
		errno = ERROR_INVALID_HANDLE;
		return WIN_FALSE;
	}
	/* A disk file gives all bytes asked for unless the end comes first. */
	while (total < nNumberOfBytesToRead) {
		ssize_t n = read((int)hFile, (char *)lpBuffer + total, nNumberOfBytesToRead - total);
		if (n < 0) {
			if (errno == EINTR)
				continue;
			errno = stub_win_error(errno);
			return WIN_FALSE;
		}
		if (n == 0)
			break;
		total += (uint32_t)n;
	}
	if (lpNumberOfBytesRead)
		*lpNumberOfBytesRead = total;
	return WIN_TRUE;
}

int CloseHandle(intptr_t hObject)
{
	if (!file_known(hObject, 1)) {
		errno = ERROR_INVALID_HANDLE;
		return WIN_FALSE;
	}
	if (in_mono()) {
		int32_t error = 0;
		void *exc = NULL;
		void *args[2] = { &hObject, &error };
		void *ret = mono.runtime_invoke(mono.close_method, NULL, args, &exc);
		if (exc || !ret) {
			errno = ERROR_GEN_FAILURE;
			return WIN_FALSE;
		}
		if (!*(uint8_t *)mono.object_unbox(ret)) {
			errno = error ? error : ERROR_INVALID_HANDLE;
			return WIN_FALSE;
		}
		return WIN_TRUE;
	}
	if (close((int)hObject) != 0) {
		errno = stub_win_error(errno);
		return WIN_FALSE;
	}
	return WIN_TRUE;
}
