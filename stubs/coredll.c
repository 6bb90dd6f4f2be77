/* Stand-in for Windows CE's coredll.dll, built as libcoredll.so: the calls that src/ makes,
   done with this machine's processes. */
#include <signal.h>
#include <stdint.h>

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
