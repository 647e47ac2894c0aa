/*
 * STAND-IN: a small native replacement of Windows' shlwapi.dll SHCreateStreamOnFileW, built into
 * libshlwapi.so beside EZBurner.exe. It gives a COM IStream over a file opened read-only. Read, Seek,
 * Stat and IUnknown's methods work; the others answer E_NOTIMPL. Backslashes in the path are read
 * as '/'.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

typedef int32_t HRESULT;
typedef struct { uint32_t d1; uint16_t d2, d3; uint8_t d4[8]; } GUID;
typedef struct { uint32_t low, high; } FILETIME;
typedef struct {
    uint16_t *pwcsName;
    uint32_t type;
    uint64_t cbSize;
    FILETIME mtime, ctime, atime;
    uint32_t grfMode, grfLocksSupported;
    GUID clsid;
    uint32_t grfStateBits, reserved;
} STATSTG;

#define S_OK 0
#define E_NOTIMPL ((HRESULT)0x80004001)
#define E_NOINTERFACE ((HRESULT)0x80004002)
#define E_POINTER ((HRESULT)0x80004003)
#define E_FAIL ((HRESULT)0x80004005)
#define STG_E_FILENOTFOUND ((HRESULT)0x80030002)
#define STG_E_INVALIDFUNCTION ((HRESULT)0x80030001)

typedef struct Stream Stream;
typedef struct {
    HRESULT (*QueryInterface)(Stream *, const GUID *, void **);
    uint32_t (*AddRef)(Stream *);
    uint32_t (*Release)(Stream *);
    HRESULT (*Read)(Stream *, void *, uint32_t, uint32_t *);
    HRESULT (*Write)(Stream *, const void *, uint32_t, uint32_t *);
    HRESULT (*Seek)(Stream *, int64_t, uint32_t, uint64_t *);
    HRESULT (*SetSize)(Stream *, uint64_t);
    HRESULT (*CopyTo)(Stream *, Stream *, uint64_t, uint64_t *, uint64_t *);
    HRESULT (*Commit)(Stream *, uint32_t);
    HRESULT (*Revert)(Stream *);
    HRESULT (*LockRegion)(Stream *, uint64_t, uint64_t, uint32_t);
    HRESULT (*UnlockRegion)(Stream *, uint64_t, uint64_t, uint32_t);
    HRESULT (*Stat)(Stream *, STATSTG *, uint32_t);
    HRESULT (*Clone)(Stream *, Stream **);
} StreamVtbl;

struct Stream {
    const StreamVtbl *vtbl;
    uint32_t refs;
    FILE *file;
};

static HRESULT query_interface(Stream *self, const GUID *iid, void **out)
{
    static const uint8_t com_tail[8] = { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 };
    if (!out)
        return E_POINTER;
    /* IUnknown is {00000000-0000-0000-C000-000000000046}, IStream {0000000C-...}. */
    if ((iid->d1 == 0 || iid->d1 == 0x0C) && !iid->d2 && !iid->d3 && !memcmp(iid->d4, com_tail, 8)) {
        *out = self;
        self->refs++;
        return S_OK;
    }
    *out = NULL;
    return E_NOINTERFACE;
}

static uint32_t add_ref(Stream *self)
{
    return ++self->refs;
}

static uint32_t release(Stream *self)
{
    uint32_t refs = --self->refs;
    if (refs == 0) {
        fclose(self->file);
        free(self);
    }
    return refs;
}

static HRESULT read_stream(Stream *self, void *buffer, uint32_t count, uint32_t *done)
{
    size_t n = fread(buffer, 1, count, self->file);
    if (done)
        *done = (uint32_t)n;
    return ferror(self->file) ? E_FAIL : S_OK;
}

static HRESULT seek_stream(Stream *self, int64_t move, uint32_t origin, uint64_t *position)
{
    if (origin > 2 || fseeko(self->file, move, origin == 0 ? SEEK_SET : origin == 1 ? SEEK_CUR : SEEK_END))
        return STG_E_INVALIDFUNCTION;
    if (position)
        *position = (uint64_t)ftello(self->file);
    return S_OK;
}

static HRESULT stat_stream(Stream *self, STATSTG *stat, uint32_t flag)
{
    struct stat st;
    (void)flag;
    if (fstat(fileno(self->file), &st))
        return E_FAIL;
    memset(stat, 0, sizeof *stat);
    stat->type = 2; /* STGTY_STREAM; the name is never given. */
    stat->cbSize = (uint64_t)st.st_size;
    return S_OK;
}

static HRESULT not_implemented(void)
{
    return E_NOTIMPL;
}

#define NOT_IMPLEMENTED(type) ((type)(void (*)(void))not_implemented)

static const StreamVtbl stream_vtbl = {
    query_interface, add_ref, release, read_stream,
    NOT_IMPLEMENTED(HRESULT (*)(Stream *, const void *, uint32_t, uint32_t *)),
    seek_stream,
    NOT_IMPLEMENTED(HRESULT (*)(Stream *, uint64_t)),
    NOT_IMPLEMENTED(HRESULT (*)(Stream *, Stream *, uint64_t, uint64_t *, uint64_t *)),
    NOT_IMPLEMENTED(HRESULT (*)(Stream *, uint32_t)),
    NOT_IMPLEMENTED(HRESULT (*)(Stream *)),
    NOT_IMPLEMENTED(HRESULT (*)(Stream *, uint64_t, uint64_t, uint32_t)),
    NOT_IMPLEMENTED(HRESULT (*)(Stream *, uint64_t, uint64_t, uint32_t)),
    stat_stream,
    NOT_IMPLEMENTED(HRESULT (*)(Stream *, Stream **)),
};

/* UTF-16 to UTF-8, with '\' read as '/'. */
static char *path_from_utf16(const uint16_t *in)
{
    size_t len = 0, o = 0;
    char *out;
    while (in[len])
        len++;
    out = malloc(len * 3 + 1);
    if (!out)
        return NULL;
    for (size_t i = 0; i < len; i++) {
        uint32_t c = in[i];
        if (c >= 0xD800 && c < 0xDC00 && in[i + 1] >= 0xDC00 && in[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (in[++i] - 0xDC00);
        if (c == '\\')
            c = '/';
        if (c < 0x80) {
            out[o++] = (char)c;
        } else if (c < 0x800) {
            out[o++] = (char)(0xC0 | c >> 6);
            out[o++] = (char)(0x80 | (c & 0x3F));
        } else if (c < 0x10000) {
            out[o++] = (char)(0xE0 | c >> 12);
            out[o++] = (char)(0x80 | (c >> 6 & 0x3F));
            out[o++] = (char)(0x80 | (c & 0x3F));
        } else {
            out[o++] = (char)(0xF0 | c >> 18);
            out[o++] = (char)(0x80 | (c >> 12 & 0x3F));
            out[o++] = (char)(0x80 | (c >> 6 & 0x3F));
            out[o++] = (char)(0x80 | (c & 0x3F));
        }
    }
    out[o] = 0;
    return out;
}

HRESULT SHCreateStreamOnFileW(const uint16_t *file, uint32_t mode, Stream **stream)
{
    char *path;
    Stream *self;
    (void)mode;
    if (!file || !stream)
        return E_POINTER;
    *stream = NULL;
    path = path_from_utf16(file);
    if (!path)
        return E_FAIL;
    self = malloc(sizeof *self);
    if (self)
        self->file = fopen(path, "rb");
    free(path);
    if (!self || !self->file) {
        free(self);
        return STG_E_FILENOTFOUND;
    }
    self->vtbl = &stream_vtbl;
    self->refs = 1;
    *stream = self;
    return S_OK;
}
