/* Stand-in for kernel32.dll on Linux, under Mono: the members that run here, computed from what
   Linux has. Utilities.dll.config maps kernel32.dll to this library; Windows uses the real one.
   Built by Windows.targets with gcc into libkernel32.so. */
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <sys/types.h>
#include <unistd.h>
#include <utmpx.h>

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

/* A login session (utmp, its ut_session) stands for a Windows session. The console session is the
   one logged in on the active virtual console; 0xFFFFFFFF when there is none, as Windows gives
   when no session is attached to the physical console. */
uint32_t WTSGetActiveConsoleSessionId(void)
{
    char active[sizeof(((struct utmpx *)0)->ut_line) + 1] = "";
    FILE *f = fopen("/sys/class/tty/tty0/active", "r");
    if (f)
    {
        if (!fgets(active, sizeof active, f))
            active[0] = 0;
        active[strcspn(active, "\n")] = 0;
        fclose(f);
    }

    uint32_t id = 0xFFFFFFFFu;
    struct utmpx *e;
    setutxent();
    while (active[0] && (e = getutxent()))
    {
        if (e->ut_type == USER_PROCESS && strncmp(e->ut_line, active, sizeof e->ut_line) == 0)
        {
            id = (uint32_t)e->ut_session;
            break;
        }
    }
    endutxent();
    return id;
}
