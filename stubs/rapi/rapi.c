/*
 * Stand-in for the phone link rapi.dll (see README): built as librapi.so, which Mono loads for
 * "rapi.dll". The phone is a folder of this machine, named by the environment variable
 * RAPI_PHONE_DIR; the device paths that the program passes (/My Documents/MyDiary/...) are taken
 * inside that folder. Without the variable, or when the folder is missing, no phone is connected.
 * Names cross in UTF-16, as the program declares them.
 */
#include <dirent.h>
#include <fcntl.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

#define GENERIC_WRITE 0x40000000u
#define CREATE_ALWAYS 2

typedef struct {
    int32_t cbsize;
    void *heRapiInit;
    uint32_t hrRapiInit;
} RAPIINIT;

/* One open search: the folder being listed and its path, for stat. */
typedef struct {
    DIR *dir;
    char path[4096];
} Search;

static Search searches[64];

static const char *phone(void)
{
    const char *dir = getenv("RAPI_PHONE_DIR");
    struct stat st;
    return dir != NULL && stat(dir, &st) == 0 && S_ISDIR(st.st_mode) ? dir : NULL;
}

/* The phone folder followed by the UTF-16 device path, as UTF-8 with '/' separators. */
static int device_path(const uint16_t *name, char *out, size_t size)
{
    const char *root = phone();
    size_t n;
    if (root == NULL) return 0;
    n = snprintf(out, size, "%s", root);
    for (; *name != 0 && n + 5 < size; name++) {
        uint32_t c = *name;
        if (c >= 0xD800 && c < 0xDC00 && name[1] >= 0xDC00 && name[1] < 0xE000) {
            c = 0x10000 + ((c - 0xD800) << 10) + (*++name - 0xDC00);
        }
        if (c == '\\') c = '/';
        if (c < 0x80) {
            out[n++] = (char)c;
        } else if (c < 0x800) {
            out[n++] = (char)(0xC0 | c >> 6);
            out[n++] = (char)(0x80 | (c & 0x3F));
        } else if (c < 0x10000) {
            out[n++] = (char)(0xE0 | c >> 12);
            out[n++] = (char)(0x80 | (c >> 6 & 0x3F));
            out[n++] = (char)(0x80 | (c & 0x3F));
        } else {
            out[n++] = (char)(0xF0 | c >> 18);
            out[n++] = (char)(0x80 | (c >> 12 & 0x3F));
            out[n++] = (char)(0x80 | (c >> 6 & 0x3F));
            out[n++] = (char)(0x80 | (c & 0x3F));
        }
    }
    out[n] = 0;
    return 1;
}

/* UTF-8 to UTF-16 into at most max units, the last one 0. */
static void utf16(const char *s, uint16_t *out, size_t max)
{
    const unsigned char *p = (const unsigned char *)s;
    size_t n = 0;
    while (*p != 0 && n + 2 < max) {
        uint32_t c = *p++;
        if (c >= 0xF0) { c = (c & 0x07) << 18 | (p[0] & 0x3F) << 12 | (p[1] & 0x3F) << 6 | (p[2] & 0x3F); p += 3; }
        else if (c >= 0xE0) { c = (c & 0x0F) << 12 | (p[0] & 0x3F) << 6 | (p[1] & 0x3F); p += 2; }
        else if (c >= 0xC0) { c = (c & 0x1F) << 6 | (p[0] & 0x3F); p += 1; }
        if (c >= 0x10000) {
            out[n++] = (uint16_t)(0xD800 + ((c - 0x10000) >> 10));
            out[n++] = (uint16_t)(0xDC00 + ((c - 0x10000) & 0x3FF));
        } else {
            out[n++] = (uint16_t)c;
        }
    }
    out[n] = 0;
}

static void put32(unsigned char *data, int offset, uint32_t value)
{
    memcpy(data + offset, &value, 4);
}

/* A FILETIME: 100-nanosecond ticks since 1601, low half first. */
static void put_time(unsigned char *data, int offset, struct timespec t)
{
    uint64_t ticks = ((uint64_t)t.tv_sec + 11644473600ull) * 10000000ull + (uint64_t)t.tv_nsec / 100;
    put32(data, offset, (uint32_t)ticks);
    put32(data, offset + 4, (uint32_t)(ticks >> 32));
}

/* Fills CE_FIND_DATA (attributes, three times, size, name at 40) with the next file, not folder. */
static int next_file(Search *s, unsigned char *data)
{
    struct dirent *e;
    while ((e = readdir(s->dir)) != NULL) {
        char path[8192];
        struct stat st;
        snprintf(path, sizeof path, "%s/%s", s->path, e->d_name);
        if (stat(path, &st) != 0 || !S_ISREG(st.st_mode)) continue;
        memset(data, 0, 560);
        put32(data, 0, 128);
        put_time(data, 4, st.st_ctim);
        put_time(data, 12, st.st_atim);
        put_time(data, 20, st.st_mtim);
        put32(data, 28, (uint32_t)((uint64_t)st.st_size >> 32));
        put32(data, 32, (uint32_t)st.st_size);
        utf16(e->d_name, (uint16_t *)(data + 40), 260);
        return 1;
    }
    closedir(s->dir);
    s->dir = NULL;
    return 0;
}

void CeRapiInitEx(RAPIINIT *init)
{
    init->hrRapiInit = phone() != NULL ? 0 : 0x80004005u;
}

int CeRapiUninit(void)
{
    return 0;
}

int CeFindFirstFile(const uint16_t *pattern, unsigned char *data)
{
    char path[4096];
    char *star;
    int i;
    if (!device_path(pattern, path, sizeof path)) return -1;
    star = strrchr(path, '/');
    if (star != NULL) *star = 0;
    for (i = 0; i < 64 && searches[i].dir != NULL; i++) {}
    if (i == 64 || (searches[i].dir = opendir(path)) == NULL) return -1;
    snprintf(searches[i].path, sizeof searches[i].path, "%s", path);
    return next_file(&searches[i], data) ? i : -1;
}

int CeFindNextFile(int handle, unsigned char *data)
{
    if (handle < 0 || handle >= 64 || searches[handle].dir == NULL) return 0;
    return next_file(&searches[handle], data);
}

int CeFindClose(int handle)
{
    if (handle < 0 || handle >= 64) return 0;
    if (searches[handle].dir != NULL) closedir(searches[handle].dir);
    searches[handle].dir = NULL;
    return 1;
}

int CeCreateFile(const uint16_t *name, uint32_t access, int32_t share, int32_t security,
                 int32_t disposition, int32_t flags, int32_t template_file)
{
    char path[4096];
    if (!device_path(name, path, sizeof path)) return -1;
    if (disposition == CREATE_ALWAYS || (access & GENERIC_WRITE) != 0) {
        return open(path, O_WRONLY | O_CREAT | O_TRUNC, 0644);
    }
    return open(path, O_RDONLY);
}

int CeReadFile(int32_t file, unsigned char *buffer, int32_t size, int32_t *read_count, int32_t overlapped)
{
    ssize_t n = read(file, buffer, (size_t)size);
    *read_count = n < 0 ? 0 : (int32_t)n;
    return n >= 0;
}

int CeWriteFile(int32_t file, const unsigned char *buffer, int32_t size, int32_t *written, int32_t overlapped)
{
    ssize_t n = write(file, buffer, (size_t)size);
    *written = n < 0 ? 0 : (int32_t)n;
    return n >= 0;
}

int CeCloseHandle(int32_t handle)
{
    return close(handle) == 0;
}
