/* Stand-in for Windows CE's toolhelp.dll, built as libtoolhelp.so: the four calls that
   src/Process.cs makes, listing this machine's processes from /proc. */
#include <dirent.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define MAX_SNAPSHOTS 16
#define ENTRY_SIZE 564
#define MAX_PATH 260

static DIR *snapshots[MAX_SNAPSHOTS];

/* Returns a small positive handle (1..MAX_SNAPSHOTS), or 0 when none is free. */
void *CreateToolhelp32Snapshot(unsigned int flags, unsigned int processid)
{
    for (long i = 0; i < MAX_SNAPSHOTS; i++) {
        if (snapshots[i] == NULL) {
            snapshots[i] = opendir("/proc");
            return snapshots[i] ? (void *)(i + 1) : 0;
        }
    }
    return 0;
}

/* The listing behind handle, or NULL when handle is not an open snapshot. */
static DIR *snapshot(void *handle)
{
    long i = (long)handle - 1;
    return i >= 0 && i < MAX_SNAPSHOTS ? snapshots[i] : NULL;
}

int CloseToolhelp32Snapshot(void *handle)
{
    DIR *dir = snapshot(handle);
    if (dir == NULL)
        return 0;
    closedir(dir);
    snapshots[(long)handle - 1] = NULL;
    return 1;
}

static unsigned int thread_count(const char *pid)
{
    char path[64], line[256];
    unsigned int threads = 0;
    snprintf(path, sizeof path, "/proc/%s/status", pid);
    FILE *f = fopen(path, "r");
    if (f == NULL)
        return 0;
    while (fgets(line, sizeof line, f))
        if (sscanf(line, "Threads: %u", &threads) == 1)
            break;
    fclose(f);
    return threads;
}

static void put_uint(unsigned char *pe, int offset, unsigned int value)
{
    for (int i = 0; i < 4; i++)
        pe[offset + i] = (unsigned char)(value >> (8 * i));
}

/* Fills pe with the next process whose executable link can be read; 0 at the end. */
int Process32Next(void *handle, unsigned char *pe)
{
    DIR *dir = snapshot(handle);
    struct dirent *d;
    if (dir == NULL)
        return 0;
    while ((d = readdir(dir)) != NULL) {
        char path[64], exe[4096];
        char *end;
        unsigned long pid = strtoul(d->d_name, &end, 10);
        if (*end != '\0' || end == d->d_name)
            continue;
        snprintf(path, sizeof path, "/proc/%s/exe", d->d_name);
        ssize_t n = readlink(path, exe, sizeof exe - 1);
        if (n <= 0)
            continue;
        exe[n] = '\0';
        const char *slash = strrchr(exe, '/');
        const char *name = slash ? slash + 1 : exe;

        memset(pe + 4, 0, ENTRY_SIZE - 4);
        put_uint(pe, 8, (unsigned int)pid);
        put_uint(pe, 20, thread_count(d->d_name));
        for (int c = 0; name[c] != '\0' && c < MAX_PATH - 1; c++)
            pe[36 + 2 * c] = (unsigned char)name[c];
        return 1;
    }
    return 0;
}

int Process32First(void *handle, unsigned char *pe)
{
    DIR *dir = snapshot(handle);
    if (dir == NULL)
        return 0;
    rewinddir(dir);
    return Process32Next(handle, pe);
}
