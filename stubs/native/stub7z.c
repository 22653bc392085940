/*
 * Stands in for ST_7z.dll (the 7-Zip archive library of AlvovioDiag/Framework/Win/St7z.cs):
 * AddFile2, AddFiles2, AddDirectoryTree2, ExtractFile2, ListPackedFiles, GetMyThreadId, Cancel.
 * Callers: DbFile.Save (the saved report: database, files.7z, Version), FileInfoCollector
 * (collected files into PrivateTempDir\Files.7z) and FileInfo (reading them back),
 * OpenReportFile and SymHelp.ExtractFiles (opening a report), InitialDataPatcher.
 * Mono maps [DllImport("ST_7z.dll")] here through AlvovioDiag.dll.config.
 *
 * Build:  gcc -shared -fPIC -O2 -Wall -o bin/libstub7z.so stub7z.c -larchive -lpthread
 *         (needs the Debian package libarchive-dev; or run build.sh in this folder)
 *
 * How it works over Linux: 7z archives are read and written with libarchive.
 *  - Strings are UTF-16 (CharSet.Unicode); file paths may be in Windows form (see stubpath.h).
 *    Names inside the archive are stored with '/' and handed back with '/', the separator of this
 *    system (7-Zip hands them back with the host's separator); '\' in a name given by the caller is
 *    a separator too. Names are compared without regard to case, as 7-Zip does on Windows.
 *  - The Add functions update the archive as 7-Zip's "a" command does: a missing archive is
 *    created; an existing one is rewritten to a temporary file beside it with its entries, less
 *    those the new ones replace, then the new entries, and the temporary file then takes its place,
 *    so a failed or cancelled update leaves the archive as it was. libarchive cannot copy packed
 *    data, so the kept entries are unpacked and packed again: the archive is written with LZMA2 at
 *    its fastest level (as 7-Zip's -mx1), one solid block. A name of NULL stores a file
 *    under its own file name; AddDirectoryTree2 stores the tree under dir_path_in_archive (NULL:
 *    the directory's own name; "": the archive root), with an entry for each directory; items of
 *    the tree that cannot be read are left out (an explicitly named file that cannot be read fails
 *    the whole update).
 *  - Return values: 0 (S_OK) or an HRESULT: HRESULT_FROM_WIN32 of the Windows error (a missing
 *    file 0x80070002, a file that is not a 7z archive 0x80070570 ERROR_FILE_CORRUPT), E_ABORT
 *    (0x80004004) when the progress callback returns false or Cancel was called.
 *    ListPackedFiles returns Windows errors instead: 0, 0xEA (ERROR_MORE_DATA: *buffer_size then
 *    holds the size needed), 2, 1392.
 *  - Progress: the callback gets (bytes done, bytes in all) at the start, about every MiB, and at
 *    the end; for an update the total is the data of every entry the new archive will hold.
 *  - ListPackedFiles records: 48-byte header (entrySize, attributes, size, packed size, creation,
 *    access and write FILETIMEs) then the UTF-16 name with its NUL, entrySize covering both.
 *    Attributes: FILE_ATTRIBUTE_DIRECTORY for a directory, else FILE_ATTRIBUTE_ARCHIVE, plus
 *    READONLY without write bits. libarchive does not tell how many packed bytes one entry of a
 *    solid 7z block takes, so the packed size is 0 (what 7-Zip shows for all but the first file
 *    of a block); no caller reads it.
 *  - GetMyThreadId gives the calling thread's id; Cancel(id) stops the operation running on that
 *    thread at its next progress step (true when one was running).
 */
#include "stubpath.h"

#include <archive.h>
#include <archive_entry.h>
#include <fcntl.h>
#include <locale.h>
#include <pthread.h>
#include <stdio.h>
#include <sys/syscall.h>
#include <sys/types.h>
#include <unistd.h>

#define S_OK 0U
#define E_ABORT 0x80004004U

#define FILE_ATTRIBUTE_READONLY  0x01U
#define FILE_ATTRIBUTE_DIRECTORY 0x10U
#define FILE_ATTRIBUTE_ARCHIVE   0x20U

#define COPY_BUFFER (64 * 1024)
#define PROGRESS_STEP (1024 * 1024)

typedef int (*progress_fn)(uint64_t pos, uint64_t range);

static uint32_t HRESULT_FROM_WIN32(int win_error)
{
	return win_error ? 0x80070000U | ((uint32_t)win_error & 0xFFFFU) : 0U;
}

/* ---- running operations, for Cancel ---- */

struct op {
	int64_t tid;
	volatile int cancelled;
	struct op *next;
};

static pthread_mutex_t ops_lock = PTHREAD_MUTEX_INITIALIZER;
static struct op *ops;

int64_t GetMyThreadId(void)
{
	return (int64_t)syscall(SYS_gettid);
}

int Cancel(int64_t thread_id)
{
	int found = 0;
	pthread_mutex_lock(&ops_lock);
	for (struct op *o = ops; o; o = o->next) {
		if (o->tid == thread_id) {
			o->cancelled = 1;
			found = 1;
		}
	}
	pthread_mutex_unlock(&ops_lock);
	return found;
}

/* One call of an entry point: registered for Cancel, with its progress and a UTF-8 locale. */
struct call {
	struct op op;
	progress_fn fn;
	uint64_t pos, range, reported;
	locale_t loc, old_loc;
};

static void call_begin(struct call *c, progress_fn fn)
{
	memset(c, 0, sizeof *c);
	c->fn = fn;
	c->op.tid = GetMyThreadId();
	pthread_mutex_lock(&ops_lock);
	c->op.next = ops;
	ops = &c->op;
	pthread_mutex_unlock(&ops_lock);
	/* Names are UTF-8 here whatever the process locale is (libarchive converts through it). */
	c->loc = newlocale(LC_CTYPE_MASK, "C.UTF-8", (locale_t)0);
	if (c->loc)
		c->old_loc = uselocale(c->loc);
}

static void call_end(struct call *c)
{
	pthread_mutex_lock(&ops_lock);
	for (struct op **pp = &ops; *pp; pp = &(*pp)->next) {
		if (*pp == &c->op) {
			*pp = c->op.next;
			break;
		}
	}
	pthread_mutex_unlock(&ops_lock);
	if (c->loc) {
		uselocale(c->old_loc);
		freelocale(c->loc);
	}
}

/* Reports progress (always when force, else every PROGRESS_STEP bytes); nonzero: stop. */
static int progress(struct call *c, int force)
{
	if (c->op.cancelled)
		return 1;
	if (c->fn && (force || c->pos - c->reported >= PROGRESS_STEP)) {
		c->reported = c->pos;
		if (!c->fn(c->pos, c->range))
			return 1;
	}
	return c->op.cancelled;
}

/* ---- names ---- */

/* An archive name: '\' is a separator, no leading "/" or "./", no doubled or trailing '/'. */
static char *archive_name(const char *s)
{
	char *out = malloc(strlen(s) + 1), *o = out;
	if (!out)
		return NULL;
	for (const char *p = s; *p; p++) {
		char ch = *p == '\\' ? '/' : *p;
		if (ch == '/') {
			if (o == out || o[-1] == '/')
				continue;
		} else if (ch == '.' && (o == out || o[-1] == '/') && (p[1] == '/' || p[1] == '\\' || !p[1])) {
			continue;
		}
		*o++ = ch;
	}
	while (o > out && o[-1] == '/')
		o--;
	*o = 0;
	return out;
}

static const char *base_name(const char *path)
{
	const char *s = strrchr(path, '/');
	return s ? s + 1 : path;
}

/* ---- archive errors ---- */

static uint32_t archive_failure(struct archive *a, int reading)
{
	int e = archive_errno(a);
	if (e > 0 && e != EILSEQ && e != EINVAL && e < 200)
		return HRESULT_FROM_WIN32(stub_win_error(e));
	return HRESULT_FROM_WIN32(reading ? ERROR_FILE_CORRUPT : ERROR_GEN_FAILURE);
}

/* Opens a 7z archive for reading; *hr gets the error when it returns NULL. */
static struct archive *open_reader(const char *path, uint32_t *hr)
{
	struct archive *r = archive_read_new();
	if (!r) {
		*hr = HRESULT_FROM_WIN32(ERROR_NOT_ENOUGH_MEMORY);
		return NULL;
	}
	archive_read_support_format_7zip(r);
	if (archive_read_open_filename(r, path, COPY_BUFFER) != ARCHIVE_OK) {
		struct stat st;
		if (stat(path, &st) != 0)
			*hr = HRESULT_FROM_WIN32(errno == ENOENT ? ERROR_FILE_NOT_FOUND : stub_win_error(errno));
		else
			*hr = archive_failure(r, 1);
		archive_read_free(r);
		return NULL;
	}
	return r;
}

/* Entry name as stored, without the trailing '/' libarchive gives directories. */
static char *entry_name(struct archive_entry *e)
{
	const char *n = archive_entry_pathname(e);
	return archive_name(n ? n : "");
}

/* ---- updating ---- */

struct item {
	char *src;      /* Linux path of the file or directory */
	char *name;     /* name in the archive */
	int is_dir;
	int optional;   /* part of a tree: left out when it cannot be read */
	uint64_t size;
};

struct items {
	struct item *v;
	size_t n, cap;
};

static int items_add(struct items *l, const char *src, const char *name, int is_dir, int optional)
{
	if (l->n == l->cap) {
		size_t cap = l->cap ? l->cap * 2 : 16;
		struct item *v = realloc(l->v, cap * sizeof *v);
		if (!v)
			return -1;
		l->v = v;
		l->cap = cap;
	}
	struct item *it = &l->v[l->n++];
	memset(it, 0, sizeof *it);
	it->src = strdup(src);
	it->name = archive_name(name);
	it->is_dir = is_dir;
	it->optional = optional;
	return it->src && it->name ? 0 : -1;
}

static void items_free(struct items *l)
{
	for (size_t i = 0; i < l->n; i++) {
		free(l->v[i].src);
		free(l->v[i].name);
	}
	free(l->v);
	memset(l, 0, sizeof *l);
}

/* A later item of the same name replaces an earlier one. */
static int superseded(struct items *l, size_t i)
{
	for (size_t j = i + 1; j < l->n; j++)
		if (stub_name_equal(l->v[j].name, l->v[i].name))
			return 1;
	return 0;
}

static int replaced_by_new(struct items *l, const char *name)
{
	for (size_t j = 0; j < l->n; j++)
		if (stub_name_equal(l->v[j].name, name))
			return 1;
	return 0;
}

/* Fills entry from the file's metadata; 7z's CTime is the creation time, as 7-Zip writes it. */
static void entry_from_file(struct archive_entry *e, const char *name, const struct stat *st, const char *src)
{
	archive_entry_copy_stat(e, st);
	archive_entry_set_pathname(e, name);
	struct statx stx;
	if (statx(AT_FDCWD, src, 0, STATX_BTIME, &stx) == 0 && (stx.stx_mask & STATX_BTIME))
		archive_entry_set_ctime(e, stx.stx_btime.tv_sec, stx.stx_btime.tv_nsec);
	if (S_ISDIR(st->st_mode))
		archive_entry_set_size(e, 0);
}

/* Writes the archive at archive_path from its current entries and the new items. */
static uint32_t update(const char *archive_path, struct items *items, struct call *c)
{
	uint32_t hr = S_OK;
	struct stat st;
	int exists = stat(archive_path, &st) == 0 && st.st_size > 0;
	mode_t mode;
	if (exists) {
		mode = st.st_mode & 07777;
	} else {
		mode_t mask = umask(0);
		umask(mask);
		mode = 0666 & ~mask;
	}

	/* What the new archive will hold, for the progress total. */
	for (size_t i = 0; i < items->n; i++) {
		struct item *it = &items->v[i];
		if (stat(it->src, &st) != 0) {
			if (it->optional)
				continue;
			return HRESULT_FROM_WIN32(errno == ENOENT ? ERROR_FILE_NOT_FOUND : stub_win_error(errno));
		}
		if (!it->is_dir && !S_ISREG(st.st_mode)) {
			if (it->optional)
				continue;
			return HRESULT_FROM_WIN32(ERROR_ACCESS_DENIED);
		}
		it->size = it->is_dir ? 0 : (uint64_t)st.st_size;
		if (!superseded(items, i))
			c->range += it->size;
	}
	if (exists) {
		struct archive *r = open_reader(archive_path, &hr);
		if (!r)
			return hr;
		struct archive_entry *e;
		int rc;
		while ((rc = archive_read_next_header(r, &e)) == ARCHIVE_OK) {
			char *name = entry_name(e);
			if (name && !replaced_by_new(items, name) && archive_entry_size_is_set(e))
				c->range += (uint64_t)archive_entry_size(e);
			free(name);
		}
		if (rc != ARCHIVE_EOF)
			hr = archive_failure(r, 1);
		archive_read_free(r);
		if (hr)
			return hr;
	}
	if (progress(c, 1))
		return E_ABORT;

	/* The new archive goes to a temporary file beside the old one. */
	char *tmp = malloc(strlen(archive_path) + 16);
	if (!tmp)
		return HRESULT_FROM_WIN32(ERROR_NOT_ENOUGH_MEMORY);
	sprintf(tmp, "%s.tmp.XXXXXX", archive_path);
	int fd = mkstemp(tmp);
	if (fd < 0) {
		/* No such directory: Windows calls it PATH_NOT_FOUND. */
		hr = HRESULT_FROM_WIN32(errno == ENOENT ? ERROR_PATH_NOT_FOUND : stub_win_error(errno));
		free(tmp);
		return hr;
	}
	struct archive *w = archive_write_new();
	archive_write_set_format_7zip(w);
	/* LZMA2 at its fastest level (7-Zip's -mx1): every update compresses the whole archive again. */
	archive_write_set_format_option(w, "7zip", "compression", "lzma2");
	archive_write_set_format_option(w, "7zip", "compression-level", "1");
	char *buf = malloc(COPY_BUFFER);
	if (!buf || archive_write_open_fd(w, fd) != ARCHIVE_OK) {
		hr = buf ? archive_failure(w, 0) : HRESULT_FROM_WIN32(ERROR_NOT_ENOUGH_MEMORY);
		goto fail;
	}

	/* The entries the archive keeps, as they are. */
	if (exists) {
		struct archive *r = open_reader(archive_path, &hr);
		if (!r)
			goto fail;
		struct archive_entry *e;
		int rc;
		while ((rc = archive_read_next_header(r, &e)) == ARCHIVE_OK) {
			char *name = entry_name(e);
			int keep = name && !replaced_by_new(items, name);
			free(name);
			if (!keep)
				continue;
			if (archive_write_header(w, e) != ARCHIVE_OK) {
				hr = archive_failure(w, 0);
				break;
			}
			ssize_t n;
			while ((n = archive_read_data(r, buf, COPY_BUFFER)) > 0) {
				if (archive_write_data(w, buf, (size_t)n) != n) {
					hr = archive_failure(w, 0);
					break;
				}
				c->pos += (uint64_t)n;
				if (progress(c, 0)) {
					hr = E_ABORT;
					break;
				}
			}
			if (!hr && n < 0)
				hr = archive_failure(r, 1);
			if (hr)
				break;
		}
		if (!hr && rc != ARCHIVE_EOF)
			hr = archive_failure(r, 1);
		archive_read_free(r);
		if (hr)
			goto fail;
	}

	/* The new entries. */
	for (size_t i = 0; i < items->n; i++) {
		struct item *it = &items->v[i];
		if (superseded(items, i))
			continue;
		int in = -1;
		if (stat(it->src, &st) != 0 || (!it->is_dir && !S_ISREG(st.st_mode)) ||
		    (!it->is_dir && (in = open(it->src, O_RDONLY | O_CLOEXEC)) < 0)) {
			if (it->optional)
				continue;
			hr = HRESULT_FROM_WIN32(errno == ENOENT ? ERROR_FILE_NOT_FOUND : stub_win_error(errno));
			goto fail;
		}
		struct archive_entry *e = archive_entry_new();
		entry_from_file(e, it->name, &st, it->src);
		if (!it->is_dir)
			archive_entry_set_size(e, st.st_size);
		if (archive_write_header(w, e) != ARCHIVE_OK) {
			hr = archive_failure(w, 0);
			archive_entry_free(e);
			if (in >= 0)
				close(in);
			goto fail;
		}
		archive_entry_free(e);
		if (in >= 0) {
			uint64_t left = (uint64_t)st.st_size;
			while (left > 0) {
				ssize_t n = read(in, buf, left < COPY_BUFFER ? (size_t)left : COPY_BUFFER);
				if (n < 0 && errno == EINTR)
					continue;
				if (n < 0) {
					hr = HRESULT_FROM_WIN32(stub_win_error(errno));
					break;
				}
				if (n == 0)
					break; /* the file got shorter: libarchive pads the entry to its size */
				if (archive_write_data(w, buf, (size_t)n) != n) {
					hr = archive_failure(w, 0);
					break;
				}
				left -= (uint64_t)n;
				c->pos += (uint64_t)n;
				if (progress(c, 0)) {
					hr = E_ABORT;
					break;
				}
			}
			close(in);
			if (hr)
				goto fail;
		}
	}

	if (archive_write_close(w) != ARCHIVE_OK) {
		hr = archive_failure(w, 0);
		goto fail;
	}
	archive_write_free(w);
	w = NULL;
	fchmod(fd, mode);
	if (close(fd) != 0) {
		fd = -1;
		hr = HRESULT_FROM_WIN32(stub_win_error(errno));
		goto fail;
	}
	fd = -1;
	if (rename(tmp, archive_path) != 0) {
		hr = HRESULT_FROM_WIN32(stub_win_error(errno));
		goto fail;
	}
	free(tmp);
	free(buf);
	c->pos = c->range;
	progress(c, 1);
	return S_OK;

fail:
	if (w)
		archive_write_free(w);
	if (fd >= 0)
		close(fd);
	unlink(tmp);
	free(tmp);
	free(buf);
	return hr;
}

/*
 * Linux path of a file to write (an archive, an extracted file): an existing one as found (any
 * case), a new one under its name in its existing directory.
 */
static int target_path16(const uint16_t *path, char *out)
{
	int rc = stub_unix_path16(path, out, 0);
	if (rc)
		return rc;
	struct stat st;
	if (lstat(out, &st) != 0)
		stub_resolve_ci(out);
	if (lstat(out, &st) != 0)
		stub_resolve_parent_ci(out);
	return 0;
}

/* The item for one named file; name NULL or empty: its own file name. */
static uint32_t add_named_file(struct items *items, const uint16_t *file_path, const uint16_t *name_in_archive)
{
	char src[PATH_MAX];
	int rc = stub_unix_path16(file_path, src, 1);
	if (rc)
		return HRESULT_FROM_WIN32(rc);
	struct stat st;
	if (stat(src, &st) != 0)
		return HRESULT_FROM_WIN32(errno == ENOENT ? ERROR_FILE_NOT_FOUND : stub_win_error(errno));
	if (S_ISDIR(st.st_mode))
		return HRESULT_FROM_WIN32(ERROR_ACCESS_DENIED);
	char *name = name_in_archive && name_in_archive[0] ? stub_utf16_to_utf8(name_in_archive) : strdup(base_name(src));
	if (!name)
		return HRESULT_FROM_WIN32(ERROR_NOT_ENOUGH_MEMORY);
	rc = items_add(items, src, name, 0, 0);
	free(name);
	return rc ? HRESULT_FROM_WIN32(ERROR_NOT_ENOUGH_MEMORY) : S_OK;
}

uint32_t AddFile2(const uint16_t *archive_path, const uint16_t *file_path, const uint16_t *file_path_in_archive, progress_fn progress_cb)
{
	struct call c;
	struct items items = { 0 };
	char archive[PATH_MAX];
	call_begin(&c, progress_cb);
	uint32_t hr = HRESULT_FROM_WIN32(target_path16(archive_path, archive));
	if (!hr)
		hr = add_named_file(&items, file_path, file_path_in_archive);
	if (!hr)
		hr = update(archive, &items, &c);
	items_free(&items);
	call_end(&c);
	return hr;
}

uint32_t AddFiles2(const uint16_t *archive_path, const uint16_t **file_paths, const uint16_t **file_paths_in_archive, uint32_t n_files, progress_fn progress_cb)
{
	struct call c;
	struct items items = { 0 };
	char archive[PATH_MAX];
	call_begin(&c, progress_cb);
	uint32_t hr = HRESULT_FROM_WIN32(target_path16(archive_path, archive));
	if (!hr && n_files > 0 && !file_paths)
		hr = HRESULT_FROM_WIN32(ERROR_INVALID_PARAMETER);
	for (uint32_t i = 0; !hr && i < n_files; i++)
		hr = add_named_file(&items, file_paths[i], file_paths_in_archive ? file_paths_in_archive[i] : NULL);
	if (!hr)
		hr = update(archive, &items, &c);
	items_free(&items);
	call_end(&c);
	return hr;
}

static int name_order(const void *a, const void *b)
{
	const char *x = *(const char *const *)a, *y = *(const char *const *)b;
	int r = strcasecmp(x, y);
	return r ? r : strcmp(x, y);
}

/* Adds the contents of dir (a directory) under prefix ("" for the archive root). */
static int add_tree(struct items *items, const char *dir, const char *prefix, int depth)
{
	DIR *d = opendir(dir);
	if (!d)
		return 0; /* unreadable below the top: left out */
	char **names = NULL;
	size_t n = 0, cap = 0;
	struct dirent *de;
	while ((de = readdir(d)) != NULL) {
		if (strcmp(de->d_name, ".") == 0 || strcmp(de->d_name, "..") == 0)
			continue;
		if (n == cap) {
			cap = cap ? cap * 2 : 32;
			char **grown = realloc(names, cap * sizeof *names);
			if (!grown)
				break;
			names = grown;
		}
		names[n++] = strdup(de->d_name);
	}
	closedir(d);
	if (n)
		qsort(names, n, sizeof *names, name_order);
	int rc = 0;
	for (size_t i = 0; i < n && rc == 0; i++) {
		char src[PATH_MAX], name[PATH_MAX];
		if (snprintf(src, sizeof src, "%s/%s", dir, names[i]) >= (int)sizeof src ||
		    snprintf(name, sizeof name, "%s%s%s", prefix, *prefix ? "/" : "", names[i]) >= (int)sizeof name)
			continue;
		struct stat lst, st;
		if (lstat(src, &lst) != 0 || stat(src, &st) != 0)
			continue;
		if (S_ISDIR(st.st_mode)) {
			/* A link to a directory is not followed (it could lead back up the tree). */
			if (S_ISLNK(lst.st_mode) || depth > 256)
				continue;
			rc = items_add(items, src, name, 1, 1);
			if (rc == 0)
				rc = add_tree(items, src, name, depth + 1);
		} else if (S_ISREG(st.st_mode)) {
			rc = items_add(items, src, name, 0, 1);
		}
	}
	for (size_t i = 0; i < n; i++)
		free(names[i]);
	free(names);
	return rc;
}

uint32_t AddDirectoryTree2(const uint16_t *archive_path, const uint16_t *dir_path, const uint16_t *dir_path_in_archive, progress_fn progress_cb)
{
	struct call c;
	struct items items = { 0 };
	char archive[PATH_MAX], dir[PATH_MAX];
	call_begin(&c, progress_cb);
	uint32_t hr = HRESULT_FROM_WIN32(target_path16(archive_path, archive));
	if (!hr)
		hr = HRESULT_FROM_WIN32(stub_unix_path16(dir_path, dir, 1));
	struct stat st;
	if (!hr && stat(dir, &st) != 0)
		hr = HRESULT_FROM_WIN32(errno == ENOENT ? ERROR_PATH_NOT_FOUND : stub_win_error(errno));
	if (!hr && !S_ISDIR(st.st_mode))
		hr = HRESULT_FROM_WIN32(ERROR_DIRECTORY);
	if (!hr) {
		size_t l = strlen(dir);
		while (l > 1 && dir[l - 1] == '/')
			dir[--l] = 0;
		char *given = dir_path_in_archive ? stub_utf16_to_utf8(dir_path_in_archive) : strdup(base_name(dir));
		char *prefix = given ? archive_name(given) : NULL;
		free(given);
		DIR *probe = opendir(dir);
		if (!prefix)
			hr = HRESULT_FROM_WIN32(ERROR_NOT_ENOUGH_MEMORY);
		else if (!probe)
			hr = HRESULT_FROM_WIN32(stub_win_error(errno));
		if (probe)
			closedir(probe);
		if (!hr && *prefix && items_add(&items, dir, prefix, 1, 0) != 0)
			hr = HRESULT_FROM_WIN32(ERROR_NOT_ENOUGH_MEMORY);
		if (!hr && add_tree(&items, dir, prefix, 0) != 0)
			hr = HRESULT_FROM_WIN32(ERROR_NOT_ENOUGH_MEMORY);
		free(prefix);
	}
	if (!hr)
		hr = update(archive, &items, &c);
	items_free(&items);
	call_end(&c);
	return hr;
}

/* ---- reading ---- */

/* Writes the data of the current entry of r to dest. */
static uint32_t extract_current(struct archive *r, struct archive_entry *e, const char *dest, struct call *c)
{
	if (archive_entry_filetype(e) == AE_IFDIR) {
		if (mkdir(dest, 0777) != 0 && errno != EEXIST)
			return HRESULT_FROM_WIN32(stub_win_error(errno));
		return S_OK;
	}
	c->range = archive_entry_size_is_set(e) ? (uint64_t)archive_entry_size(e) : 0;
	if (progress(c, 1))
		return E_ABORT;
	int fd = open(dest, O_WRONLY | O_CREAT | O_TRUNC | O_CLOEXEC, 0666);
	if (fd < 0)
		return HRESULT_FROM_WIN32(errno == ENOENT ? ERROR_PATH_NOT_FOUND : stub_win_error(errno));
	uint32_t hr = S_OK;
	char *buf = malloc(COPY_BUFFER);
	ssize_t n = 0;
	while (buf && (n = archive_read_data(r, buf, COPY_BUFFER)) > 0) {
		for (ssize_t done = 0; done < n;) {
			ssize_t w = write(fd, buf + done, (size_t)(n - done));
			if (w < 0 && errno == EINTR)
				continue;
			if (w < 0) {
				hr = HRESULT_FROM_WIN32(stub_win_error(errno));
				break;
			}
			done += w;
		}
		if (hr)
			break;
		c->pos += (uint64_t)n;
		if (progress(c, 0)) {
			hr = E_ABORT;
			break;
		}
	}
	if (!buf)
		hr = HRESULT_FROM_WIN32(ERROR_NOT_ENOUGH_MEMORY);
	else if (!hr && n < 0)
		hr = archive_failure(r, 1);
	free(buf);
	if (!hr && archive_entry_mtime_is_set(e)) {
		struct timespec ts[2];
		ts[1].tv_sec = archive_entry_mtime(e);
		ts[1].tv_nsec = archive_entry_mtime_nsec(e);
		if (archive_entry_atime_is_set(e)) {
			ts[0].tv_sec = archive_entry_atime(e);
			ts[0].tv_nsec = archive_entry_atime_nsec(e);
		} else {
			ts[0] = ts[1];
		}
		futimens(fd, ts);
	}
	if (close(fd) != 0 && !hr)
		hr = HRESULT_FROM_WIN32(stub_win_error(errno));
	if (hr)
		unlink(dest);
	else {
		c->pos = c->range;
		progress(c, 1);
	}
	return hr;
}

uint32_t ExtractFile2(const uint16_t *archive_path, const uint16_t *file_path_in_archive, const uint16_t *destination_file_path, progress_fn progress_cb)
{
	struct call c;
	char archive[PATH_MAX], dest[PATH_MAX];
	char *want = NULL;
	call_begin(&c, progress_cb);
	uint32_t hr = HRESULT_FROM_WIN32(stub_unix_path16(archive_path, archive, 1));
	if (!hr)
		hr = HRESULT_FROM_WIN32(target_path16(destination_file_path, dest));
	if (!hr) {
		char *given = stub_utf16_to_utf8(file_path_in_archive);
		want = given ? archive_name(given) : NULL;
		free(given);
		if (!want)
			hr = HRESULT_FROM_WIN32(file_path_in_archive ? ERROR_NOT_ENOUGH_MEMORY : ERROR_INVALID_PARAMETER);
	}
	/* The entry of that name; one that differs only in case when there is none spelled the same. */
	long case_match = -1;
	for (int pass = 0; !hr && pass < 2; pass++) {
		struct archive *r = open_reader(archive, &hr);
		if (!r)
			break;
		struct archive_entry *e;
		int rc, done = 0;
		long index = 0;
		while (!done && (rc = archive_read_next_header(r, &e)) == ARCHIVE_OK) {
			char *name = entry_name(e);
			if (name && (pass == 0 ? strcmp(name, want) == 0 : index == case_match)) {
				hr = extract_current(r, e, dest, &c);
				done = 1;
			} else if (name && pass == 0 && case_match < 0 && stub_name_equal(name, want)) {
				case_match = index;
			}
			free(name);
			index++;
			/* The data of the entries passed over is read, not skipped: libarchive 3.6 finds the
			   next entry of a solid block "truncated" after skipping one of some sizes (1 MiB). */
			char skipped[4096];
			ssize_t n = 0;
			while (!done && (n = archive_read_data(r, skipped, sizeof skipped)) > 0)
				;
			if (n < 0)
				break;
		}
		if (!done && rc != ARCHIVE_EOF)
			hr = archive_failure(r, 1);
		archive_read_free(r);
		if (done || hr)
			break;
		if (case_match < 0)
			hr = HRESULT_FROM_WIN32(ERROR_FILE_NOT_FOUND);
	}
	free(want);
	call_end(&c);
	return hr;
}

static void put_u32(uint8_t *p, uint32_t v) { memcpy(p, &v, 4); }
static void put_u64(uint8_t *p, uint64_t v) { memcpy(p, &v, 8); }

int ListPackedFiles(const uint16_t *archive_path, uint8_t *buffer, int32_t *buffer_size)
{
	if (!buffer_size)
		return ERROR_INVALID_PARAMETER;
	struct call c;
	char archive[PATH_MAX];
	call_begin(&c, NULL);
	int rc = stub_unix_path16(archive_path, archive, 1);
	uint32_t hr = S_OK;
	struct archive *r = rc ? NULL : open_reader(archive, &hr);
	if (!r) {
		call_end(&c);
		if (rc)
			return rc;
		return hr == HRESULT_FROM_WIN32(ERROR_FILE_NOT_FOUND) ? ERROR_FILE_NOT_FOUND
		     : (hr & 0xFFFF0000U) == 0x80070000U ? (int)(hr & 0xFFFF) : ERROR_FILE_CORRUPT;
	}
	uint8_t *list = NULL;
	size_t used = 0, cap = 0;
	struct archive_entry *e;
	int arc;
	rc = 0;
	while ((arc = archive_read_next_header(r, &e)) == ARCHIVE_OK) {
		char *name = entry_name(e);
		if (!name) {
			rc = ERROR_NOT_ENOUGH_MEMORY;
			break;
		}
		uint16_t wide[PATH_MAX];
		size_t units = stub_utf8_to_utf16(name, wide, PATH_MAX);
		free(name);
		size_t size = 48 + 2 * (units + 1);
		if (used + size > cap) {
			size_t ncap = cap ? cap * 2 : 4096;
			while (ncap < used + size)
				ncap *= 2;
			uint8_t *grown = realloc(list, ncap);
			if (!grown) {
				rc = ERROR_NOT_ENOUGH_MEMORY;
				break;
			}
			list = grown;
			cap = ncap;
		}
		uint8_t *rec = list + used;
		mode_t mode = archive_entry_mode(e);
		uint32_t attrib = archive_entry_filetype(e) == AE_IFDIR ? FILE_ATTRIBUTE_DIRECTORY : FILE_ATTRIBUTE_ARCHIVE;
		if (!(mode & 0222))
			attrib |= FILE_ATTRIBUTE_READONLY;
		uint64_t created = 0, accessed = 0, written = 0;
		if (archive_entry_birthtime_is_set(e))
			created = stub_filetime(archive_entry_birthtime(e), archive_entry_birthtime_nsec(e));
		else if (archive_entry_ctime_is_set(e))
			created = stub_filetime(archive_entry_ctime(e), archive_entry_ctime_nsec(e));
		if (archive_entry_atime_is_set(e))
			accessed = stub_filetime(archive_entry_atime(e), archive_entry_atime_nsec(e));
		if (archive_entry_mtime_is_set(e))
			written = stub_filetime(archive_entry_mtime(e), archive_entry_mtime_nsec(e));
		put_u32(rec, (uint32_t)size);
		put_u32(rec + 4, attrib);
		put_u64(rec + 8, archive_entry_size_is_set(e) && archive_entry_filetype(e) != AE_IFDIR ? (uint64_t)archive_entry_size(e) : 0);
		put_u64(rec + 16, 0);
		put_u64(rec + 24, created);
		put_u64(rec + 32, accessed);
		put_u64(rec + 40, written);
		memcpy(rec + 48, wide, 2 * (units + 1));
		used += size;
	}
	if (!rc && arc != ARCHIVE_EOF)
		rc = ERROR_FILE_CORRUPT;
	archive_read_free(r);
	call_end(&c);
	if (!rc) {
		if (used > INT32_MAX) {
			rc = ERROR_NOT_ENOUGH_MEMORY;
		} else if (used > 0 && (!buffer || (size_t)*buffer_size < used)) {
			*buffer_size = (int32_t)used;
			rc = ERROR_MORE_DATA;
		} else {
			if (used)
				memcpy(buffer, list, used);
			*buffer_size = (int32_t)used;
		}
	}
	free(list);
	return rc;
}
