/* Stand-in for wtsapi32.dll on Linux, under Mono: the members that run here, computed from what
   Linux has. Utilities.dll.config maps wtsapi32.dll to this library; Windows uses the real one. */
#include <errno.h>
#include <signal.h>
#include <stdint.h>
#include <stdlib.h>
#include <utmpx.h>

typedef struct
{
    uint32_t ExecEnvId;
    int32_t State; /* WTS_CONNECTSTATE_CLASS */
    uint32_t SessionId;
    void *pSessionName, *pHostName, *pUserName, *pDomainName, *pFarmName;
} WTS_SESSION_INFO_1W;

/* The sessions with a logged-on user: utmp's live login entries, each an active session. */
int WTSEnumerateSessionsExW(void *server, uint32_t *level, uint32_t filter, WTS_SESSION_INFO_1W **info, uint32_t *count)
{
    WTS_SESSION_INFO_1W *list = NULL;
    uint32_t n = 0;
    struct utmpx *e;
    setutxent();
    while ((e = getutxent()))
    {
        if (e->ut_type != USER_PROCESS || (kill(e->ut_pid, 0) != 0 && errno != EPERM))
            continue;
        uint32_t i = 0;
        while (i < n && list[i].SessionId != (uint32_t)e->ut_session)
            i++;
        if (i < n)
            continue;
        WTS_SESSION_INFO_1W *grown = realloc(list, (n + 1) * sizeof *list);
        if (!grown)
            break;
        list = grown;
        list[n] = (WTS_SESSION_INFO_1W){ .State = 0 /* WTSActive */, .SessionId = (uint32_t)e->ut_session };
        n++;
    }
    endutxent();
    *info = list;
    *count = n;
    return 1;
}

int WTSFreeMemoryExW(int type, void *memory, uint32_t count)
{
    free(memory);
    return 1;
}

/* Linux has no Windows access tokens, so no session gives one: ERROR_NO_TOKEN. */
int WTSQueryUserToken(uint32_t sessionId, void **token)
{
    *token = NULL;
    errno = 1008;
    return 0;
}
