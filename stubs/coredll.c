/* Stand-in for Windows CE's coredll.dll, built as libcoredll.so: the calls that src/ makes,
   done with this machine's processes. */
#include <signal.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>

/* A handle for a live process is its process id; 0 when there is none. */
void *OpenProcess(int flags, int fInherit, int pid)
{
    if (pid <= 0 || kill(pid, 0) != 0)
        return 0;
    return (void *)(intptr_t)pid;
}

int TerminateProcess(void *hProcess, unsigned int exitCode)
{
    intptr_t pid = (intptr_t)hProcess;
    if (pid <= 0)
        return 0;
    return kill((pid_t)pid, SIGKILL) == 0;
}

int CloseHandle(void *handle)
{
    return 1;
}

/* Writes a Windows CE shortcut, "<target length in characters>#<target>", at szShortcut with
   backslashes turned into slashes. Both strings arrive as UTF-8. */
int SHCreateShortcut(const char *szShortcut, const char *szTarget)
{
    char path[4096];
    int length = 0;
    strncpy(path, szShortcut, sizeof path - 1);
    path[sizeof path - 1] = '\0';
    for (char *c = path; *c; c++)
        if (*c == '\\')
            *c = '/';
    for (const char *c = szTarget; *c; c++)
        if ((*c & 0xC0) != 0x80)
            length++;
    FILE *f = fopen(path, "w");
    if (f == NULL)
        return 0;
    int written = fprintf(f, "%d#%s", length, szTarget) > 0;
    return fclose(f) == 0 && written;
}
