/*
 * Stand-in for the kernel32.dll members that run on Linux under Mono, which has no kernel32.
 * Utilities.dll.config maps kernel32.dll here; Windows uses the real kernel32.
 * Built by Windows.targets with gcc into libkernel32.so.
 */
#include <stdint.h>
#include <sys/types.h>
#include <unistd.h>

/* The Unix session of the process stands in for its Windows session. Returns 0 when the process
   does not exist, with errno set. */
int ProcessIdToSessionId(uint32_t processId, uint32_t *sessionId)
{
    pid_t session = getsid((pid_t)processId);
    if (session < 0)
    {
        return 0;
    }
    *sessionId = (uint32_t)session;
    return 1;
}
