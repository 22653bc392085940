/*
 * Stands in for sfc.dll: SfcIsFileProtected, as AlvovioDiag/Framework/WinApi/FileSystem.cs
 * calls it (FileSystem.IsFileProtected, which FileInfoCollector.StoreFileInfo calls for every
 * collected file). Mono maps [DllImport("sfc.dll")] here through AlvovioDiag.dll.config.
 *
 * Build:  gcc -shared -fPIC -O2 -Wall -o bin/libstubsfc.so stubsfc.c -lpthread
 *         (or run build.sh in this folder)
 *
 * How it works over Linux: Windows Resource Protection guards the files the operating system
 * installed. Their Linux counterpart is the files the system's package manager installed and
 * owns, so a file is protected when dpkg lists it: every <admindir>/info/NAME.list (admindir is
 * $DPKG_ADMINDIR, else /var/lib/dpkg) is read once, on the first call, into a sorted table of
 * 64-bit path hashes. A path (UTF-16, LPWStr; Windows form, see stubpath.h) is protected when it
 * names an existing non-directory that is listed under its own name, its resolved name
 * (realpath of its directory), or, on a merged-/usr system, the /bin, /sbin or /lib* name of a
 * /usr file. A system without dpkg has no such list: nothing is protected there.
 */
#include "stubpath.h"

#include <glob.h>
#include <pthread.h>
#include <stdio.h>

#define WIN_TRUE 1
#define WIN_FALSE 0

static uint64_t *hashes;
static size_t n_hashes;
static pthread_once_t load_once = PTHREAD_ONCE_INIT;

static uint64_t path_hash(const char *s, size_t len)
{
	uint64_t h = 14695981039346656037ULL; /* FNV-1a */
	for (size_t i = 0; i < len; i++) {
		h ^= (unsigned char)s[i];
		h *= 1099511628211ULL;
	}
	return h;
}

static int hash_order(const void *a, const void *b)
{
	uint64_t x = *(const uint64_t *)a, y = *(const uint64_t *)b;
	return x < y ? -1 : x > y;
}

static void load_lists(void)
{
	const char *admin = getenv("DPKG_ADMINDIR");
	char pattern[PATH_MAX];
	snprintf(pattern, sizeof pattern, "%s/info/*.list", admin && *admin ? admin : "/var/lib/dpkg");
	glob_t g;
	if (glob(pattern, 0, NULL, &g) != 0)
		return;
	size_t cap = 0;
	char *line = NULL;
	size_t line_cap = 0;
	for (size_t i = 0; i < g.gl_pathc; i++) {
		FILE *f = fopen(g.gl_pathv[i], "r");
		if (!f)
			continue;
		ssize_t len;
		while ((len = getline(&line, &line_cap, f)) > 0) {
			while (len > 0 && (line[len - 1] == '\n' || line[len - 1] == '\r'))
				len--;
			if (len == 0 || line[0] != '/')
				continue;
			if (n_hashes == cap) {
				cap = cap ? cap * 2 : 65536;
				uint64_t *grown = realloc(hashes, cap * sizeof *hashes);
				if (!grown) {
					fclose(f);
					goto done;
				}
				hashes = grown;
			}
			hashes[n_hashes++] = path_hash(line, (size_t)len);
		}
		fclose(f);
	}
done:
	free(line);
	globfree(&g);
	if (n_hashes)
		qsort(hashes, n_hashes, sizeof *hashes, hash_order);
}

static int listed(const char *path)
{
	uint64_t h = path_hash(path, strlen(path));
	return n_hashes && bsearch(&h, hashes, n_hashes, sizeof *hashes, hash_order) != NULL;
}

int SfcIsFileProtected(void *RpcHandle, const uint16_t *ProtFileName)
{
	(void)RpcHandle;
	char path[PATH_MAX];
	if (!ProtFileName || stub_unix_path16(ProtFileName, path, 1) != 0) {
		errno = ERROR_INVALID_PARAMETER;
		return WIN_FALSE;
	}
	struct stat st;
	if (stat(path, &st) != 0 || S_ISDIR(st.st_mode)) {
		errno = ERROR_FILE_NOT_FOUND;
		return WIN_FALSE;
	}
	pthread_once(&load_once, load_lists);
	if (listed(path))
		return WIN_TRUE;

	/* The same file under its resolved directory (links such as /bin -> usr/bin). */
	char resolved[PATH_MAX];
	char dir[PATH_MAX];
	strcpy(dir, path);
	char *slash = strrchr(dir, '/');
	if (slash) {
		*slash = 0;
		if (realpath(dir[0] ? dir : "/", resolved) &&
		    strlen(resolved) + strlen(slash + 1) + 2 < sizeof resolved) {
			size_t l = strlen(resolved);
			if (l > 1)
				resolved[l++] = '/';
			strcpy(resolved + l, slash + 1);
			if (listed(resolved))
				return WIN_TRUE;
			/* Merged /usr: dpkg may list /usr/bin/x as /bin/x. */
			static const char *const merged[] = { "/usr/bin/", "/usr/sbin/", "/usr/lib/", "/usr/lib32/", "/usr/lib64/", "/usr/libx32/" };
			for (size_t i = 0; i < sizeof merged / sizeof *merged; i++) {
				if (strncmp(resolved, merged[i], strlen(merged[i])) == 0 && listed(resolved + 4))
					return WIN_TRUE;
			}
		}
	}
	errno = ERROR_SUCCESS;
	return WIN_FALSE;
}
