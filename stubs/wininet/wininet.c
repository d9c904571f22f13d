/* Stand-in for wininet.dll's InternetGetConnectedState (Windows only), called by
 * 002 MemoCommonUpdater's NetConnectionChecker. Built by MemoCommonUpdater.csproj into
 * libwininet.so beside the exe, where Mono finds it for the name "wininet.dll".
 * Connected means: this machine has a network interface other than loopback that is up. */
#include <stddef.h>
#include <ifaddrs.h>
#include <net/if.h>

#define INTERNET_CONNECTION_LAN 0x02

int InternetGetConnectedState(int *lpdwFlags, int dwReserved)
{
    struct ifaddrs *list, *ifa;
    int connected = 0;

    (void)dwReserved;
    if (getifaddrs(&list) == 0) {
        for (ifa = list; ifa != NULL; ifa = ifa->ifa_next) {
            if ((ifa->ifa_flags & IFF_UP) && !(ifa->ifa_flags & IFF_LOOPBACK)) {
                connected = 1;
                break;
            }
        }
        freeifaddrs(list);
    }
    if (lpdwFlags != NULL)
        *lpdwFlags = connected ? INTERNET_CONNECTION_LAN : 0;
    return connected;
}
