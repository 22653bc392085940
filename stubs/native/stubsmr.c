/*
 * Stands in for SmrEngine.dll, the maker's SMR scanning and reputation engine that Power Eraser and
 * Load Point Analysis run on (AlvovioDiag/Framework/Win/SMR: Invoke.cs, VTables.cs,
 * SmrProgram.VTables.cs). The engine is not rebuilt: this is a plain
 * stand-in that lets the project's code run. Mono maps [DllImport("SmrEngine.dll")] here through
 * AlvovioDiag.dll.config.
 *
 * Build:  gcc -shared -fPIC -O2 -Wall -o bin/libstubsmr.so stubsmr.c -lcrypto
 *         (or run build.sh in this folder; libcrypto is Debian's libssl-dev)
 *
 * The one export, SmrCreateObject, makes the objects the C# wrappers ask for; each is reference
 * counted, its first field points to its vtable (QueryInterface, AddRef, Release, then the methods
 * of VTables.cs in their order). Only the methods the wrappers call are there.
 *
 * What is plain work is done: streams hold and return bytes (or read and write a file descriptor),
 * the digest hashes with libcrypto (MD5, SHA-1, SHA-256) or by itself (CRC-32, x65599), a file target
 * hashes its file, a collection keeps what is set, the undo file of a removal keeps the removed files'
 * bytes, and a removal deletes them and a restore writes them back (registry side effects are listed,
 * not changed).
 *
 * What the engine and the maker's servers decide comes from a data file of the test machine, named by
 * the environment variable STUBS_SMR (stubs/smr/engine.txt), read at each scan and query: the load
 * points, the suspicious programs (with their side effects and the messages the scan reports), the
 * reputations by SHA-256, the definitions. Without the file, or for a file it does not name, the
 * answer is what the engine gives then: no programs found, a reputation of zero values ("not enough
 * information"). Downloads, uploads and submissions are not available: they fail (network
 * unreachable), a definitions update reports that through the progress callback and changes nothing.
 *
 * Paths: a drive letter X: is the folder named by STUBS_DRIVE_X (stubpath.h).
 */
#include "stubpath.h"
#include <stdio.h>
#include <stdarg.h>
#include <unistd.h>
#include <fcntl.h>
#include <openssl/evp.h>

typedef int32_t HRESULT;
#define S_OK            ((HRESULT)0)
#define S_FALSE         ((HRESULT)1)
#define E_NOINTERFACE   ((HRESULT)0x80004002)
#define E_POINTER       ((HRESULT)0x80004003)
#define E_FAIL          ((HRESULT)0x80004005)
#define E_OUTOFMEMORY   ((HRESULT)0x8007000E)
#define E_INVALIDARG    ((HRESULT)0x80070057)
#define E_UNREACHABLE   ((HRESULT)0x800704CF)	/* HRESULT of ERROR_NETWORK_UNREACHABLE */
#define HR_WIN32(e)     ((HRESULT)(0x80070000u | (uint32_t)(e)))

typedef uint16_t WCHAR;

/* ---- objects ---- */

typedef struct obj {
	void **vtbl;
	int refs;
	void (*free_fn)(struct obj *);
} obj;

static HRESULT QueryInterface(obj *o, const void *iid, obj **out)
{
	(void)iid;
	if (!out)
		return E_POINTER;
	__atomic_add_fetch(&o->refs, 1, __ATOMIC_SEQ_CST);
	*out = o;
	return S_OK;
}

static uint32_t AddRef(obj *o)
{
	return __atomic_add_fetch(&o->refs, 1, __ATOMIC_SEQ_CST);
}

static uint32_t Release(obj *o)
{
	uint32_t n = __atomic_sub_fetch(&o->refs, 1, __ATOMIC_SEQ_CST);
	if (n == 0) {
		if (o->free_fn)
			o->free_fn(o);
		free(o);
	}
	return n;
}

#define VTBL(...) { (void *)QueryInterface, (void *)AddRef, (void *)Release, __VA_ARGS__ }

static void *new_obj(size_t size, void **vtbl, void (*free_fn)(obj *))
{
	obj *o = calloc(1, size);
	if (o) {
		o->vtbl = vtbl;
		o->refs = 1;
		o->free_fn = free_fn;
	}
	return o;
}

/* ---- strings ---- */

typedef struct { obj o; WCHAR *text; } string_obj;

static void string_free(obj *o) { free(((string_obj *)o)->text); }

static HRESULT String_GetBuffer(string_obj *s, WCHAR **buffer)
{
	*buffer = s->text;
	return S_OK;
}

static void *string_vtbl[] = VTBL((void *)String_GetBuffer);

static string_obj *new_string(const char *utf8)
{
	string_obj *s = new_obj(sizeof *s, string_vtbl, string_free);
	size_t cap = strlen(utf8 ? utf8 : "") + 1;
	if (s && (s->text = malloc(cap * sizeof(WCHAR))))
		stub_utf8_to_utf16(utf8 ? utf8 : "", s->text, cap);
	return s;
}

static HRESULT out_string(const char *utf8, obj **out)
{
	if (!out)
		return E_POINTER;
	*out = (obj *)new_string(utf8);
	return *out ? S_OK : E_OUTOFMEMORY;
}

/* ---- collections: values by integer key ---- */

enum { V_INT, V_STRING, V_POINTER, V_OBJECT };
typedef struct { int32_t key; int kind; int64_t i; char *s; void *p; } value;
typedef struct { obj o; value *v; int n; } collection;

static void value_clear(value *v)
{
	free(v->s);
	if (v->kind == V_OBJECT && v->p)
		Release(v->p);
	memset(v, 0, sizeof *v);
}

static void collection_free(obj *o)
{
	collection *c = (collection *)o;
	for (int i = 0; i < c->n; i++)
		value_clear(&c->v[i]);
	free(c->v);
}

static value *coll_slot(collection *c, int32_t key)
{
	for (int i = 0; i < c->n; i++)
		if (c->v[i].key == key) {
			value_clear(&c->v[i]);
			c->v[i].key = key;
			return &c->v[i];
		}
	value *v = realloc(c->v, (c->n + 1) * sizeof *v);
	if (!v)
		return NULL;
	c->v = v;
	memset(&v[c->n], 0, sizeof *v);
	v[c->n].key = key;
	return &v[c->n++];
}

static value *coll_find(collection *c, int32_t key)
{
	for (int i = 0; c && i < c->n; i++)
		if (c->v[i].key == key)
			return &c->v[i];
	return NULL;
}

static HRESULT coll_set_int(collection *c, int32_t key, int64_t i)
{
	value *v = coll_slot(c, key);
	if (!v)
		return E_OUTOFMEMORY;
	v->kind = V_INT;
	v->i = i;
	return S_OK;
}

static HRESULT Coll_SetString(collection *c, int32_t key, const WCHAR *s)
{
	value *v = coll_slot(c, key);
	if (!v)
		return E_OUTOFMEMORY;
	v->kind = V_STRING;
	v->s = stub_utf16_to_utf8(s);
	return S_OK;
}

static HRESULT Coll_SetBool(collection *c, int32_t key, int32_t b) { return coll_set_int(c, key, b != 0); }
static HRESULT Coll_SetInt32(collection *c, int32_t key, int32_t i) { return coll_set_int(c, key, i); }

static HRESULT Coll_SetPointer(collection *c, int32_t key, void *p)
{
	value *v = coll_slot(c, key);
	if (!v)
		return E_OUTOFMEMORY;
	v->kind = V_POINTER;
	v->p = p;
	return S_OK;
}

static HRESULT Coll_SetObject(collection *c, int32_t key, obj *o)
{
	value *v = coll_slot(c, key);
	if (!v)
		return E_OUTOFMEMORY;
	v->kind = V_OBJECT;
	v->p = o;
	if (o)
		AddRef(o);
	return S_OK;
}

static HRESULT Coll_GetInt32(collection *c, int32_t key, int32_t *out)
{
	value *v = coll_find(c, key);
	*out = (v && v->kind == V_INT) ? (int32_t)v->i : 0;
	return (v && v->kind == V_INT) ? S_OK : S_FALSE;
}

static HRESULT Coll_GetInt64(collection *c, int32_t key, int64_t *out)
{
	value *v = coll_find(c, key);
	*out = (v && v->kind == V_INT) ? v->i : 0;
	return (v && v->kind == V_INT) ? S_OK : S_FALSE;
}

static HRESULT Coll_GetBool(collection *c, int32_t key, int32_t *out)
{
	int64_t i;
	HRESULT hr = Coll_GetInt64(c, key, &i);
	*out = i != 0;
	return hr;
}

static void *collection_vtbl[] = VTBL((void *)Coll_SetString, (void *)Coll_SetBool, (void *)Coll_SetInt32,
	(void *)Coll_SetPointer, (void *)Coll_SetObject, (void *)Coll_GetInt32, (void *)Coll_GetInt64, (void *)Coll_GetBool);

static collection *new_collection(void) { return new_obj(sizeof(collection), collection_vtbl, collection_free); }

/* ---- hashing (DigestAlgorithm: MD5 0, SHA1 1, SHA256 2, CRC32 3, x65599 4) ---- */

enum { ALG_MD5, ALG_SHA1, ALG_SHA256, ALG_CRC32, ALG_X65599 };

/* Hashes n bytes into out (32 bytes room); returns the size of the hash, 0 for an unknown algorithm. */
static int hash_bytes(int alg, const unsigned char *data, size_t n, unsigned char *out)
{
	const EVP_MD *md = alg == ALG_MD5 ? EVP_md5() : alg == ALG_SHA1 ? EVP_sha1() : alg == ALG_SHA256 ? EVP_sha256() : NULL;
	if (md) {
		unsigned int len = 0;
		return EVP_Digest(data, n, out, &len, md, NULL) ? (int)len : 0;
	}
	uint32_t h = 0;
	if (alg == ALG_CRC32) {
		h = 0xFFFFFFFFu;
		for (size_t i = 0; i < n; i++) {
			h ^= data[i];
			for (int k = 0; k < 8; k++)
				h = (h >> 1) ^ (0xEDB88320u & (0u - (h & 1)));
		}
		h = ~h;
	} else if (alg == ALG_X65599) {
		for (size_t i = 0; i < n; i++)
			h = h * 65599u + data[i];
	} else {
		return 0;
	}
	for (int k = 0; k < 4; k++)
		out[k] = (unsigned char)(h >> (24 - 8 * k));
	return 4;
}

static void to_hex(const unsigned char *h, int n, char *out)
{
	for (int i = 0; i < n; i++)
		sprintf(out + 2 * i, "%02X", h[i]);
	out[2 * n] = 0;
}

/* Reads a whole file (Windows or Linux path); returns 0 or a Windows error. */
static int read_file(const char *win_path, unsigned char **data, size_t *n)
{
	char path[PATH_MAX];
	int err = stub_unix_path(win_path, path, 1);
	if (err)
		return err;
	FILE *f = fopen(path, "rb");
	if (!f)
		return stub_win_error(errno);
	size_t cap = 65536, len = 0, r;
	unsigned char *buf = malloc(cap);
	while (buf && (r = fread(buf + len, 1, cap - len, f)) > 0) {
		len += r;
		if (len == cap) {
			unsigned char *b = realloc(buf, cap *= 2);
			if (!b) {
				free(buf);
				buf = NULL;
			}
			buf = b;
		}
	}
	fclose(f);
	if (!buf)
		return ERROR_NOT_ENOUGH_MEMORY;
	*data = buf;
	*n = len;
	return 0;
}

static int hash_file(const char *win_path, int alg, unsigned char *out)
{
	unsigned char *data;
	size_t n;
	int err = read_file(win_path, &data, &n);
	if (err)
		return -err;
	int len = hash_bytes(alg, data, n, out);
	free(data);
	return len;
}

/* ---- the data file of the test machine (STUBS_SMR) ---- */

/* Splits a line at tabs in place; returns the number of fields. */
static int split(char *line, char **f, int max)
{
	int n = 0;
	line[strcspn(line, "\r\n")] = 0;
	if (!*line || *line == '#')
		return 0;
	while (n < max) {
		f[n++] = line;
		char *t = strchr(line, '\t');
		if (!t)
			break;
		*t = 0;
		line = t + 1;
	}
	return n;
}

static FILE *open_data(void)
{
	const char *file = getenv("STUBS_SMR");
	return (file && *file) ? fopen(file, "r") : NULL;
}

/* A date YYYY-MM-DD as a FILETIME. */
static int64_t date_filetime(const char *s)
{
	struct tm tm = { 0 };
	if (!s || sscanf(s, "%d-%d-%d", &tm.tm_year, &tm.tm_mon, &tm.tm_mday) != 3)
		return 0;
	tm.tm_year -= 1900;
	tm.tm_mon -= 1;
	return (int64_t)stub_filetime(timegm(&tm), 0);
}

/*
 * The reputation of a SHA-256 (hex, any case) as the reputation service gives it:
 * "reputation <sha256> <score> <first seen YYYY-MM-DD> <prevalence band> <trusted 0/1> <community 0/1>".
 * A hash the data does not name gets an empty collection (zero values).
 */
static collection *reputation_of(const char *sha256_hex)
{
	collection *c = new_collection();
	FILE *f = open_data();
	char line[4096], *fl[8];
	while (c && f && fgets(line, sizeof line, f)) {
		if (split(line, fl, 8) == 7 && strcmp(fl[0], "reputation") == 0 && strcasecmp(fl[1], sha256_hex) == 0) {
			coll_set_int(c, 0, atoi(fl[2]));
			coll_set_int(c, 1, date_filetime(fl[3]));
			coll_set_int(c, 2, atoi(fl[4]));
			coll_set_int(c, 3, atoi(fl[5]) != 0);
			coll_set_int(c, 4, atoi(fl[6]) != 0);
			break;
		}
	}
	if (f)
		fclose(f);
	return c;
}

/* ---- file targets ---- */

typedef struct { obj o; char *path; } file_target;

static void file_target_free(obj *o) { free(((file_target *)o)->path); }

static HRESULT FT_GetFileSystemPath(file_target *t, obj **out) { return out_string(t->path, out); }

/* HashAlgorithm: MD5 0, SHA256 1. With a null buffer only the size is given. */
static HRESULT FT_GetFileHash(file_target *t, int32_t alg, unsigned char *hash, int32_t *size)
{
	unsigned char h[EVP_MAX_MD_SIZE];
	if (alg != 0 && alg != 1)
		return E_INVALIDARG;
	int len = hash_file(t->path, alg == 0 ? ALG_MD5 : ALG_SHA256, h);
	if (len < 0)
		return HR_WIN32(-len);
	if (hash && *size >= len)
		memcpy(hash, h, len);
	*size = len;
	return S_OK;
}

static HRESULT FT_GetReputationInformation(file_target *t, obj **out)
{
	unsigned char h[EVP_MAX_MD_SIZE];
	char hex[2 * EVP_MAX_MD_SIZE + 1];
	int len = hash_file(t->path, ALG_SHA256, h);
	if (len < 0)
		return HR_WIN32(-len);
	to_hex(h, len, hex);
	*out = (obj *)reputation_of(hex);
	return *out ? S_OK : E_OUTOFMEMORY;
}

static void *file_target_vtbl[] = VTBL((void *)FT_GetFileSystemPath, (void *)FT_GetFileHash, (void *)FT_GetReputationInformation);

/* ---- lists, programs, side effects ---- */

typedef struct { obj o; obj **items; int n; } list_obj;

static void list_free(obj *o)
{
	list_obj *l = (list_obj *)o;
	for (int i = 0; i < l->n; i++)
		Release(l->items[i]);
	free(l->items);
}

static HRESULT List_GetCount(list_obj *l, int32_t *n) { *n = l->n; return S_OK; }

static HRESULT List_GetItem(list_obj *l, int32_t i, obj **out)
{
	if (i < 0 || i >= l->n)
		return E_INVALIDARG;
	AddRef(*out = l->items[i]);
	return S_OK;
}

static void *list_vtbl[] = VTBL((void *)List_GetCount, (void *)List_GetItem);

static list_obj *new_list(void) { return new_obj(sizeof(list_obj), list_vtbl, list_free); }

static int list_add(list_obj *l, obj *o)
{
	obj **items = realloc(l->items, (l->n + 1) * sizeof *items);
	if (!items || !o)
		return 0;
	l->items = items;
	l->items[l->n++] = o;
	return 1;
}

typedef struct { obj o; int32_t type; char *target; } side_effect;

static void side_effect_free(obj *o) { free(((side_effect *)o)->target); }
static HRESULT SE_GetType(side_effect *s, int32_t *v) { *v = s->type; return S_OK; }
static HRESULT SE_GetTarget(side_effect *s, obj **out) { return out_string(s->target, out); }
static void *side_effect_vtbl[] = VTBL((void *)SE_GetType, (void *)SE_GetTarget);

typedef struct {
	obj o;
	int32_t type, disposition, reason, recommended, action;
	char *target;
	list_obj *side_effects;
	unsigned char *saved;	/* the file's bytes, kept for a restore */
	size_t saved_len;
	int has_saved;
} program;

enum { ACTION_NONE, ACTION_REMOVE, ACTION_REPAIR, ACTION_RESTORE };

static void program_free(obj *o)
{
	program *p = (program *)o;
	free(p->target);
	free(p->saved);
	Release(&p->side_effects->o);
}

static HRESULT P_GetType(program *p, int32_t *v) { *v = p->type; return S_OK; }
static HRESULT P_GetTarget(program *p, obj **out) { return out_string(p->target, out); }
static HRESULT P_GetDisposition(program *p, int32_t *v) { *v = p->disposition; return S_OK; }
static HRESULT P_GetReason(program *p, int32_t *v) { *v = p->reason; return S_OK; }
static HRESULT P_GetRecommended(program *p, int32_t *v) { *v = p->recommended; return S_OK; }
static HRESULT P_GetAction(program *p, int32_t *v) { *v = p->action; return S_OK; }
static HRESULT P_SetAction(program *p, int32_t v) { p->action = v; return S_OK; }

/* A program whose target is a path (a drive letter or a UNC name) is a file. */
static int is_file(program *p)
{
	const char *t = p->target;
	return t && ((isalpha((unsigned char)t[0]) && t[1] == ':') || (t[0] == '\\' && t[1] == '\\'));
}

static HRESULT P_AsFileTarget(program *p, obj **out)
{
	if (!is_file(p))
		return E_NOINTERFACE;
	file_target *t = new_obj(sizeof *t, file_target_vtbl, file_target_free);
	if (!t || !(t->path = strdup(p->target))) {
		free(t);
		return E_OUTOFMEMORY;
	}
	*out = &t->o;
	return S_OK;
}

static HRESULT P_GetSideEffects(program *p, obj **out)
{
	AddRef(*out = &p->side_effects->o);
	return S_OK;
}

static void *program_vtbl[] = VTBL((void *)P_GetType, (void *)P_GetTarget, (void *)P_GetDisposition, (void *)P_GetReason,
	(void *)P_GetRecommended, (void *)P_GetAction, (void *)P_SetAction, (void *)P_AsFileTarget, (void *)P_GetSideEffects);

static program *new_program(char **f)
{
	program *p = new_obj(sizeof *p, program_vtbl, program_free);
	if (!p)
		return NULL;
	p->type = atoi(f[0]);
	p->disposition = atoi(f[1]);
	p->reason = atoi(f[2]);
	p->recommended = atoi(f[3]);
	p->target = strdup(f[4]);
	p->side_effects = new_list();
	if (!p->target || !p->side_effects) {
		Release(&p->o);
		return NULL;
	}
	return p;
}

static void add_side_effect(program *p, int32_t type, const char *target)
{
	side_effect *s = new_obj(sizeof *s, side_effect_vtbl, side_effect_free);
	if (s && (s->type = type, s->target = strdup(target)) && list_add(p->side_effects, &s->o))
		return;
	if (s)
		Release(&s->o);
}

/* ---- the engine ---- */

typedef void (*progress_fn)(void *cookie, int32_t code, const WCHAR *text, const WCHAR *param, HRESULT result);

typedef struct { obj o; collection *settings; } engine;

enum { KEY_PROGRESS = 4, KEY_ROOTKIT_MODE = 19 };

static void engine_free(obj *o)
{
	engine *e = (engine *)o;
	if (e->settings)
		Release(&e->settings->o);
}

static void report(engine *e, int32_t code, const char *text, const char *param)
{
	value *v = coll_find(e->settings, KEY_PROGRESS);
	if (!v || v->kind != V_POINTER || !v->p)
		return;
	string_obj *t = text ? new_string(text) : NULL, *p = param ? new_string(param) : NULL;
	((progress_fn)v->p)(NULL, code, t ? t->text : NULL, p ? p->text : NULL, S_OK);
	if (t)
		Release(&t->o);
	if (p)
		Release(&p->o);
}

static HRESULT Smr_Initialize(engine *e, collection *settings)
{
	if (!settings)
		return E_POINTER;
	AddRef(&settings->o);
	if (e->settings)
		Release(&e->settings->o);
	e->settings = settings;
	return S_OK;
}

/* A boot-time rootkit scan asked for by the settings needs a reboot first. */
static HRESULT Smr_IsRebootRequired(engine *e, int32_t *v)
{
	*v = coll_find(e->settings, KEY_ROOTKIT_MODE) != NULL;
	return S_OK;
}

/*
 * The programs of one scan ("loadpoint" or "suspicious") from the data file:
 * "<scan> <ProgramType> <ProgramDisposition> <SmrReason> <recommended SmrAction> <target>",
 * each followed by its "sideeffect <SideEffectType> <target>" lines; "message <scan> <SmrStatusCode>
 * <text> <param>" lines are reported through the progress callback as the scan meets them.
 */
static HRESULT find_programs(engine *e, const char *scan, list_obj **out)
{
	list_obj *l = new_list();
	program *last = NULL;
	FILE *f = open_data();
	char line[4096], *fl[8];
	if (!l)
		return E_OUTOFMEMORY;
	report(e, 1, scan, NULL);
	while (f && fgets(line, sizeof line, f)) {
		int n = split(line, fl, 8);
		if (n == 6 && strcmp(fl[0], scan) == 0) {
			last = new_program(fl + 1);
			if (last && !list_add(l, &last->o)) {
				Release(&last->o);
				last = NULL;
			}
		} else if (n == 3 && strcmp(fl[0], "sideeffect") == 0 && last) {
			add_side_effect(last, atoi(fl[1]), fl[2]);
		} else if (n == 5 && strcmp(fl[0], "message") == 0 && strcmp(fl[1], scan) == 0) {
			report(e, atoi(fl[2]), fl[3], fl[4]);
		} else if (n > 0 && strcmp(fl[0], "sideeffect") != 0) {
			last = NULL;
		}
	}
	if (f)
		fclose(f);
	*out = l;
	return S_OK;
}

static HRESULT Smr_FindLoadpoints(engine *e, list_obj **out) { return find_programs(e, "loadpoint", out); }
static HRESULT Smr_FindSuspiciousPrograms(engine *e, list_obj **out) { return find_programs(e, "suspicious", out); }

/* Keeps the bytes of a program's file, once, for a restore. */
static int keep_bytes(program *p)
{
	if (!p->has_saved && is_file(p) && read_file(p->target, &p->saved, &p->saved_len) == 0)
		p->has_saved = 1;
	return p->has_saved;
}

static HRESULT Smr_RemovePrograms(engine *e, list_obj *l)
{
	char path[PATH_MAX];
	for (int i = 0; l && i < l->n; i++) {
		program *p = (program *)l->items[i];
		if ((p->action != ACTION_REMOVE && p->action != ACTION_REPAIR) || !keep_bytes(p))
			continue;
		if (stub_unix_path(p->target, path, 1) == 0 && unlink(path) == 0)
			report(e, 4, "removed", p->target);
	}
	return S_OK;
}

static HRESULT Smr_RestorePrograms(engine *e, list_obj *l)
{
	char path[PATH_MAX];
	for (int i = 0; l && i < l->n; i++) {
		program *p = (program *)l->items[i];
		if (p->action != ACTION_RESTORE || !p->has_saved || stub_unix_path(p->target, path, 0))
			continue;
		stub_resolve_parent_ci(path);
		FILE *f = fopen(path, "wb");
		if (!f)
			return HR_WIN32(stub_win_error(errno));
		size_t w = fwrite(p->saved, 1, p->saved_len, f);
		if (fclose(f) != 0 || w != p->saved_len)
			return HR_WIN32(ERROR_WRITE_PROTECT);
		report(e, 4, "restored", p->target);
	}
	return S_OK;
}

/*
 * The undo file: per program with an action, a line "program <type> <disposition> <reason>
 * <recommended> <target> <byte count>" and the file's bytes, then its "sideeffect" lines.
 */
static HRESULT Smr_SaveUndoInfo(engine *e, list_obj *l, const WCHAR *file)
{
	char path[PATH_MAX];
	(void)e;
	if (!l || stub_unix_path16(file, path, 0))
		return E_INVALIDARG;
	stub_resolve_parent_ci(path);
	FILE *f = fopen(path, "wb");
	if (!f)
		return HR_WIN32(stub_win_error(errno));
	for (int i = 0; i < l->n; i++) {
		program *p = (program *)l->items[i];
		if (p->action == ACTION_NONE)
			continue;
		keep_bytes(p);
		fprintf(f, "program\t%d\t%d\t%d\t%d\t%s\t%zu\n", p->type, p->disposition, p->reason, p->recommended, p->target, p->saved_len);
		fwrite(p->saved, 1, p->saved_len, f);
		fputc('\n', f);
		for (int k = 0; k < p->side_effects->n; k++) {
			side_effect *s = (side_effect *)p->side_effects->items[k];
			fprintf(f, "sideeffect\t%d\t%s\n", s->type, s->target);
		}
	}
	return fclose(f) == 0 ? S_OK : HR_WIN32(ERROR_WRITE_PROTECT);
}

static HRESULT Smr_DeserializePrograms(engine *e, const WCHAR *file, list_obj **out)
{
	char path[PATH_MAX], line[4096], *fl[8];
	program *last = NULL;
	(void)e;
	if (stub_unix_path16(file, path, 1))
		return E_INVALIDARG;
	FILE *f = fopen(path, "rb");
	if (!f)
		return HR_WIN32(stub_win_error(errno));
	list_obj *l = new_list();
	while (l && fgets(line, sizeof line, f)) {
		int n = split(line, fl, 8);
		if (n == 7 && strcmp(fl[0], "program") == 0 && (last = new_program(fl + 1))) {
			last->saved_len = strtoull(fl[6], NULL, 10);
			last->saved = malloc(last->saved_len + 1);
			last->has_saved = last->saved && fread(last->saved, 1, last->saved_len, f) == last->saved_len;
			fgetc(f);
			if (!last->has_saved || !list_add(l, &last->o)) {
				Release(&last->o);
				fclose(f);
				Release(&l->o);
				return HR_WIN32(ERROR_FILE_CORRUPT);
			}
		} else if (n == 3 && strcmp(fl[0], "sideeffect") == 0 && last) {
			add_side_effect(last, atoi(fl[1]), fl[2]);
		}
	}
	fclose(f);
	if (!l)
		return E_OUTOFMEMORY;
	*out = l;
	return S_OK;
}

/* Definitions updates come from the maker's servers: not available here. */
static HRESULT Smr_CheckForUpdates(engine *e)
{
	report(e, 7, "definitions update not available", NULL);
	return S_FALSE;
}

/* The definitions it shipped with (Default): updates never arrive. */
static HRESULT Smr_GetDefStatus(engine *e, int32_t *v) { (void)e; *v = 0; return S_OK; }

/* "definitions <build date YYYY-MM-DD> <sequence number>" of the data file; none: an empty collection. */
static HRESULT Smr_GetDefinitions(engine *e, const WCHAR *name, obj **out)
{
	collection *c = new_collection();
	FILE *f = open_data();
	char line[4096], *fl[4];
	(void)e;
	(void)name;
	while (c && f && fgets(line, sizeof line, f))
		if (split(line, fl, 4) == 3 && strcmp(fl[0], "definitions") == 0) {
			coll_set_int(c, 0, date_filetime(fl[1]));
			coll_set_int(c, 1, atoi(fl[2]));
		}
	if (f)
		fclose(f);
	*out = (obj *)c;
	return c ? S_OK : E_OUTOFMEMORY;
}

static void *engine_vtbl[] = VTBL((void *)Smr_Initialize, (void *)Smr_IsRebootRequired, (void *)Smr_FindLoadpoints,
	(void *)Smr_FindSuspiciousPrograms, (void *)Smr_RemovePrograms, (void *)Smr_RestorePrograms, (void *)Smr_SaveUndoInfo,
	(void *)Smr_DeserializePrograms, (void *)Smr_CheckForUpdates, (void *)Smr_GetDefStatus, (void *)Smr_GetDefinitions);

/* ---- reputation queries ---- */

typedef struct { obj o; char (*hashes)[2 * 32 + 1]; int n; } rep_query;

static void rep_query_free(obj *o) { free(((rep_query *)o)->hashes); }

static HRESULT RQ_BeginQuery(rep_query *q, const WCHAR *cat, const WCHAR *server, const WCHAR *agent, obj *proxy)
{
	(void)cat; (void)server; (void)agent; (void)proxy;
	q->n = 0;
	return S_OK;
}

static HRESULT rq_add(rep_query *q, const char *hex)
{
	if (!hex || strlen(hex) != 64)
		return E_INVALIDARG;
	void *h = realloc(q->hashes, (q->n + 1) * sizeof *q->hashes);
	if (!h)
		return E_OUTOFMEMORY;
	q->hashes = h;
	strcpy(q->hashes[q->n++], hex);
	return S_OK;
}

/* A file described by a collection (SmrFileInfo: key 2 is the SHA-256 in hex). */
static HRESULT RQ_AddToQueryCollection(rep_query *q, collection *info)
{
	value *v = coll_find(info, 2);
	return rq_add(q, v && v->kind == V_STRING ? v->s : NULL);
}

static HRESULT RQ_AddToQueryFileTarget(rep_query *q, file_target *t)
{
	unsigned char h[EVP_MAX_MD_SIZE];
	char hex[2 * EVP_MAX_MD_SIZE + 1];
	int len = hash_file(t->path, ALG_SHA256, h);
	if (len < 0)
		return HR_WIN32(-len);
	to_hex(h, len, hex);
	return rq_add(q, hex);
}

static HRESULT RQ_SubmitQuery(rep_query *q) { (void)q; return S_OK; }
static HRESULT RQ_WaitForResults(rep_query *q, uint32_t ms) { (void)q; (void)ms; return S_OK; }

/* The result of a file put to the query; a file not put to it has none. */
static HRESULT RQ_GetResult(rep_query *q, const unsigned char *sha256, int32_t size, uint32_t ms, obj **out)
{
	char hex[2 * 32 + 1];
	(void)ms;
	if (!sha256 || size != 32)
		return E_INVALIDARG;
	to_hex(sha256, 32, hex);
	for (int i = 0; i < q->n; i++)
		if (strcasecmp(q->hashes[i], hex) == 0) {
			*out = (obj *)reputation_of(hex);
			return *out ? S_OK : E_OUTOFMEMORY;
		}
	return HR_WIN32(ERROR_FILE_NOT_FOUND);
}

static void *rep_query_vtbl[] = VTBL((void *)RQ_BeginQuery, (void *)RQ_AddToQueryCollection, (void *)RQ_AddToQueryFileTarget,
	(void *)RQ_SubmitQuery, (void *)RQ_WaitForResults, (void *)RQ_GetResult);

/* ---- streams: memory, or a file descriptor once SetFile gave one ---- */

typedef struct { obj o; unsigned char *data; int64_t size, cap, pos; int fd; } stream;

static void stream_free(obj *o)
{
	stream *s = (stream *)o;
	free(s->data);
	if (s->fd >= 0)
		close(s->fd);
}

static HRESULT St_GetSize(stream *s, int64_t *v)
{
	struct stat st;
	if (s->fd >= 0 && fstat(s->fd, &st) == 0)
		s->size = st.st_size;
	*v = s->size;
	return S_OK;
}

static HRESULT St_SetSize(stream *s, int64_t size)
{
	if (size < 0)
		return E_INVALIDARG;
	if (s->fd >= 0)
		return ftruncate(s->fd, size) == 0 ? S_OK : HR_WIN32(stub_win_error(errno));
	if (size > s->cap) {
		unsigned char *d = realloc(s->data, size);
		if (!d)
			return E_OUTOFMEMORY;
		memset(d + s->cap, 0, size - s->cap);
		s->data = d;
		s->cap = size;
	}
	s->size = size;
	return S_OK;
}

static HRESULT St_GetPosition(stream *s, int64_t *v) { *v = s->pos; return S_OK; }

static HRESULT St_SetPosition(stream *s, int64_t pos)
{
	if (pos < 0)
		return HR_WIN32(ERROR_NEGATIVE_SEEK);
	s->pos = pos;
	return S_OK;
}

static HRESULT St_Write(stream *s, const unsigned char *data, int32_t n)
{
	if (n < 0 || (!data && n))
		return E_INVALIDARG;
	if (s->fd >= 0) {
		ssize_t w = pwrite(s->fd, data, n, s->pos);
		if (w < 0)
			return HR_WIN32(stub_win_error(errno));
		s->pos += w;
		return S_OK;
	}
	if (s->pos + n > s->size) {
		HRESULT hr = St_SetSize(s, s->pos + n);
		if (hr < 0)
			return hr;
	}
	memcpy(s->data + s->pos, data, n);
	s->pos += n;
	return S_OK;
}

static HRESULT St_Read(stream *s, unsigned char *data, int32_t n, int32_t *n_read)
{
	if (n < 0 || (!data && n))
		return E_INVALIDARG;
	if (s->fd >= 0) {
		ssize_t r = pread(s->fd, data, n, s->pos);
		if (r < 0)
			return HR_WIN32(stub_win_error(errno));
		*n_read = (int32_t)r;
	} else {
		int64_t left = s->size - s->pos;
		*n_read = left <= 0 ? 0 : (int32_t)(left < n ? left : n);
		if (*n_read)
			memcpy(data, s->data + s->pos, *n_read);
	}
	s->pos += *n_read;
	return S_OK;
}

/* The handle of a file opened by the caller (under Mono, its file descriptor). */
static HRESULT St_SetFile(stream *s, intptr_t handle)
{
	int fd = dup((int)handle);
	if (fd < 0)
		return HR_WIN32(ERROR_INVALID_HANDLE);
	if (s->fd >= 0)
		close(s->fd);
	s->fd = fd;
	s->pos = 0;
	return S_OK;
}

static void *stream_vtbl[] = VTBL((void *)St_GetSize, (void *)St_SetSize, (void *)St_GetPosition, (void *)St_SetPosition,
	(void *)St_Write, (void *)St_Read, (void *)St_SetFile);

/* ---- digest ---- */

static HRESULT Dg_GetHash(obj *d, int32_t alg, const unsigned char *buf, int32_t n, unsigned char *hash, int32_t *size)
{
	unsigned char h[EVP_MAX_MD_SIZE];
	(void)d;
	if (n < 0 || (!buf && n))
		return E_INVALIDARG;
	int len = hash_bytes(alg, buf, n, h);
	if (!len)
		return E_INVALIDARG;
	if (hash && *size >= len)
		memcpy(hash, h, len);
	*size = len;
	return S_OK;
}

static HRESULT Dg_GetHashString(obj *d, int32_t alg, const unsigned char *buf, int32_t n, obj **out)
{
	unsigned char h[EVP_MAX_MD_SIZE];
	char hex[2 * EVP_MAX_MD_SIZE + 1];
	int32_t len = sizeof h;
	HRESULT hr = Dg_GetHash(d, alg, buf, n, h, &len);
	if (hr < 0)
		return hr;
	to_hex(h, len, hex);
	return out_string(hex, out);
}

static void *digest_vtbl[] = VTBL((void *)Dg_GetHash, (void *)Dg_GetHashString);

/* ---- proxy configuration, HTTP, submissions: settings are taken; the network is not there ---- */

/* Each stands for methods of any arguments: the caller passes them, these read none. */
static HRESULT Take(obj *o) { (void)o; return S_OK; }
static HRESULT Unreachable(obj *o) { (void)o; return E_UNREACHABLE; }

static void *proxy_vtbl[] = VTBL((void *)Take, (void *)Take, (void *)Take);
static void *http_vtbl[] = VTBL((void *)Take, (void *)Take, (void *)Unreachable, (void *)Unreachable);

typedef struct { obj o; char **types; int n; } submission_control;

static void submission_control_free(obj *o)
{
	submission_control *c = (submission_control *)o;
	for (int i = 0; i < c->n; i++)
		free(c->types[i]);
	free(c->types);
}

/* S_FALSE for a type added before. */
static HRESULT SC_AddSubmissionType(submission_control *c, const WCHAR *type)
{
	char *t = stub_utf16_to_utf8(type);
	if (!t)
		return E_INVALIDARG;
	for (int i = 0; i < c->n; i++)
		if (strcmp(c->types[i], t) == 0) {
			free(t);
			return S_FALSE;
		}
	char **types = realloc(c->types, (c->n + 1) * sizeof *types);
	if (!types) {
		free(t);
		return E_OUTOFMEMORY;
	}
	c->types = types;
	c->types[c->n++] = t;
	return S_OK;
}

/* The submission control data (SCD) would come from the maker's servers: none is loaded. */
static HRESULT SC_GetSCDSequence(obj *c, obj **out) { (void)c; *out = NULL; return S_FALSE; }
static HRESULT SC_GetBoolOfType(obj *c, const WCHAR *type, int32_t *v) { (void)c; (void)type; *v = 0; return S_OK; }
static HRESULT SC_GetUInt32OfType(obj *c, const WCHAR *type, uint32_t *v) { (void)c; (void)type; *v = 0; return S_OK; }
static HRESULT SC_GetStringOfType(obj *c, const WCHAR *type, obj **out) { (void)c; (void)type; *out = NULL; return S_FALSE; }

static void *submission_control_vtbl[] = VTBL((void *)Take, (void *)Take, (void *)Take, (void *)Take, (void *)Take,
	(void *)SC_AddSubmissionType, (void *)Take, (void *)SC_GetSCDSequence, (void *)SC_GetBoolOfType, (void *)SC_GetBoolOfType,
	(void *)SC_GetUInt32OfType, (void *)SC_GetUInt32OfType, (void *)SC_GetStringOfType);

static void *submission_info_vtbl[] = VTBL((void *)Take, (void *)Take);

/* Obfuscating needs the maker's key scheme: not available. */
static HRESULT SD_CreateSubmission(obj *d, const WCHAR *type, obj **out)
{
	(void)d; (void)type;
	*out = new_obj(sizeof(obj), submission_info_vtbl, NULL);
	return *out ? S_OK : E_OUTOFMEMORY;
}

/* Submit: S_FALSE, not sent. */
static HRESULT NotSent(obj *o) { (void)o; return S_FALSE; }

static void *submit_data_vtbl[] = VTBL((void *)Unreachable, (void *)Take, (void *)SD_CreateSubmission, (void *)NotSent,
	(void *)Unreachable, (void *)Take);

/* ---- SmrCreateObject ---- */

typedef struct { uint32_t d1; uint16_t d2, d3; uint8_t d4[8]; } GUID;

static int guid_is(const GUID *g, const char *s)
{
	char buf[37];
	snprintf(buf, sizeof buf, "%08X-%04X-%04X-%02X%02X-%02X%02X%02X%02X%02X%02X", g->d1, g->d2, g->d3,
		g->d4[0], g->d4[1], g->d4[2], g->d4[3], g->d4[4], g->d4[5], g->d4[6], g->d4[7]);
	return strcasecmp(buf, s) == 0;
}

HRESULT SmrCreateObject(const GUID *objid, const GUID *iid, obj **instance)
{
	obj *o = NULL;
	(void)iid;
	if (!objid || !instance)
		return E_POINTER;
	*instance = NULL;
	if (guid_is(objid, "97275F4E-D2D4-4B25-BF61-C95B5188555B") || guid_is(objid, "C4638574-CBE1-4221-A422-997DA8D51B66")) {
		stream *s = new_obj(sizeof *s, stream_vtbl, stream_free);
		if (s)
			s->fd = -1;
		o = (obj *)s;
	} else if (guid_is(objid, "C71A51A6-6E68-4091-AC7A-70690C9AB6E9")) {
		o = new_obj(sizeof(obj), digest_vtbl, NULL);
	} else if (guid_is(objid, "5350EF61-0323-49B7-991E-41180A3F3817")) {
		o = new_obj(sizeof(obj), proxy_vtbl, NULL);
	} else if (guid_is(objid, "7180FF48-96FA-4F7B-83F8-1B11277081E6")) {
		o = new_obj(sizeof(obj), http_vtbl, NULL);
	} else if (guid_is(objid, "259C7027-8D86-489E-9A66-7F8537DD8DC8")) {
		o = new_obj(sizeof(rep_query), rep_query_vtbl, rep_query_free);
	} else if (guid_is(objid, "93BCF182-5398-4BA3-82AF-7ED6103FF19D")) {
		o = new_obj(sizeof(submission_control), submission_control_vtbl, submission_control_free);
	} else if (guid_is(objid, "063910C6-D343-4C41-98D1-4727DE0E554C")) {
		o = new_obj(sizeof(obj), submit_data_vtbl, NULL);
	} else if (guid_is(objid, "C14B4D3A-FD15-4785-9023-2451A1B5A1AD")) {
		o = (obj *)new_collection();
	} else if (guid_is(objid, "D9F1A83E-CBE7-47AA-882B-0E34A7C8F230")) {
		o = new_obj(sizeof(engine), engine_vtbl, engine_free);
	} else {
		return ((HRESULT)0x80040154);	/* REGDB_E_CLASSNOTREG */
	}
	if (!o)
		return E_OUTOFMEMORY;
	*instance = o;
	return S_OK;
}
