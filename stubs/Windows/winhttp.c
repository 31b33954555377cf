/* Stand-in for winhttp.dll on Linux, under Mono: the members that run here, computed from what
   Linux has. Utilities.dll.config maps winhttp.dll to this library; Windows uses the real one. */
#include <stdint.h>
#include <string.h>

typedef struct
{
    int fAutoDetect;
    uint16_t *lpszAutoConfigUrl, *lpszProxy, *lpszProxyBypass;
} WINHTTP_CURRENT_USER_IE_PROXY_CONFIG;

/* Linux has no Internet Options, so the user has none of its proxy settings: no auto-detection,
   no PAC URL, no proxy. The proxy environment (http_proxy) is what Mono's system proxy reads. */
int WinHttpGetIEProxyConfigForCurrentUser(WINHTTP_CURRENT_USER_IE_PROXY_CONFIG *config)
{
    memset(config, 0, sizeof *config);
    return 1;
}
