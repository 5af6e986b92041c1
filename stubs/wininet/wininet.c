/* Stand-in for Windows' wininet.dll URL cache, for Mono on Linux (loaded as libwininet.so).
 * The cache is a folder, $WININET_CACHE_DIR or else $HOME/.wininet-cache: each file in it is
 * one entry, and the file's first line is the entry's URL. An entry whose URL starts with
 * "Cookie:" is a cookie entry. Only the calls of WinINETCacheHelper are provided. */
#include <dirent.h>
#include <errno.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_NO_MORE_ITEMS 259
#define COOKIE_CACHE_ENTRY 0x00100000
#define NORMAL_CACHE_ENTRY 0x00000001

typedef struct {
    unsigned int dwStructSize;
    char *lpszSourceUrlName;
    char *lpszLocalFileName;
    unsigned int CacheEntryType;
} INTERNET_CACHE_ENTRY_INFOA;

typedef struct {
    DIR *dir;
    char folder[4096];
    char pending[4096]; /* URL read but not yet handed out, when the caller's buffer was short */
    char path[4096];
} FIND_HANDLE;

static const char *cache_folder(void)
{
    static char folder[4096];
    const char *dir = getenv("WININET_CACHE_DIR");
    if (dir && *dir)
        return dir;
    snprintf(folder, sizeof folder, "%s/.wininet-cache", getenv("HOME") ? getenv("HOME") : ".");
    return folder;
}

/* Reads the URL of the entry file into url; 0 when the file is not an entry. */
static int read_url(const char *path, char *url, size_t size)
{
    FILE *file = fopen(path, "r");
    if (!file)
        return 0;
    int ok = fgets(url, (int)size, file) != NULL;
    fclose(file);
    if (ok)
        url[strcspn(url, "\r\n")] = 0;
    return ok && *url;
}

/* Hands out the next entry of the folder; sets errno and returns 0 when there is none or the
 * buffer is short (then the entry stays pending). */
static int next_entry(FIND_HANDLE *find, INTERNET_CACHE_ENTRY_INFOA *info, unsigned int *size)
{
    struct dirent *item;
    while (!*find->pending && (item = readdir(find->dir)) != NULL) {
        if (item->d_name[0] == '.')
            continue;
        snprintf(find->path, sizeof find->path, "%s/%s", find->folder, item->d_name);
        read_url(find->path, find->pending, sizeof find->pending);
    }
    if (!*find->pending) {
        errno = ERROR_NO_MORE_ITEMS;
        return 0;
    }
    unsigned int needed = sizeof(INTERNET_CACHE_ENTRY_INFOA) + strlen(find->pending) + strlen(find->path) + 2;
    if (!info || *size < needed) {
        *size = needed;
        errno = ERROR_INSUFFICIENT_BUFFER;
        return 0;
    }
    memset(info, 0, sizeof *info);
    info->dwStructSize = sizeof *info;
    info->lpszSourceUrlName = (char *)(info + 1);
    strcpy(info->lpszSourceUrlName, find->pending);
    info->lpszLocalFileName = info->lpszSourceUrlName + strlen(find->pending) + 1;
    strcpy(info->lpszLocalFileName, find->path);
    info->CacheEntryType = strncmp(find->pending, "Cookie:", 7) == 0 ? COOKIE_CACHE_ENTRY : NORMAL_CACHE_ENTRY;
    *find->pending = 0;
    return 1;
}

int FindCloseUrlCache(void *handle)
{
    FIND_HANDLE *find = handle;
    if (!find)
        return 0;
    closedir(find->dir);
    free(find);
    return 1;
}

void *FindFirstUrlCacheEntryA(const char *pattern, INTERNET_CACHE_ENTRY_INFOA *info, unsigned int *size)
{
    (void)pattern;
    FIND_HANDLE *find = calloc(1, sizeof *find);
    snprintf(find->folder, sizeof find->folder, "%s", cache_folder());
    find->dir = opendir(find->folder);
    if (!find->dir) {
        free(find);
        errno = ERROR_NO_MORE_ITEMS;
        return NULL;
    }
    if (next_entry(find, info, size))
        return find;
    int error = errno;
    FindCloseUrlCache(find);
    errno = error;
    return NULL;
}

int FindNextUrlCacheEntryA(void *handle, INTERNET_CACHE_ENTRY_INFOA *info, unsigned int *size)
{
    return next_entry(handle, info, size);
}

int DeleteUrlCacheEntryA(const char *url)
{
    char path[4096], entry[4096];
    struct dirent *item;
    int deleted = 0;
    const char *folder = cache_folder();
    DIR *dir = opendir(folder);
    if (!dir)
        return 0;
    while ((item = readdir(dir)) != NULL) {
        if (item->d_name[0] == '.')
            continue;
        snprintf(path, sizeof path, "%s/%s", folder, item->d_name);
        if (read_url(path, entry, sizeof entry) && strcmp(entry, url) == 0 && unlink(path) == 0)
            deleted = 1;
    }
    closedir(dir);
    if (!deleted)
        errno = ERROR_FILE_NOT_FOUND;
    return deleted;
}
