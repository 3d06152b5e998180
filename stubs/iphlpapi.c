/*
 * Stand-in for Windows' Iphlpapi.dll SendARP under Mono (mapped in src/IXRANOR.dll.config, built by
 * scripts/start.sh into web/bin/libiphlpapi.so): the MAC address of an IPv4 address (network byte order,
 * as inet_addr gives it) from this machine's ARP table, /proc/net/arp.
 * Returns 0 and the address's 6 bytes in mac with *length 6; an address not in the table, or a buffer
 * shorter than 6 bytes, gives no MAC, *length 0 and ERROR_BAD_NET_NAME (67), as on Windows.
 */
#include <stdint.h>
#include <stdio.h>
#include <arpa/inet.h>

uint32_t SendARP(uint32_t dest, uint32_t src, uint8_t *mac, uint32_t *length)
{
    char line[256], ip[64], hw[64];
    unsigned int flags, b[6];
    struct in_addr addr;
    FILE *table = fopen("/proc/net/arp", "r");
    if (table != NULL && fgets(line, sizeof line, table) != NULL)
    {
        while (fgets(line, sizeof line, table) != NULL)
        {
            /* IP address, HW type, Flags, HW address, Mask, Device; flags 0 is an unresolved entry */
            if (sscanf(line, "%63s %*s %x %63s", ip, &flags, hw) == 3 && flags != 0 && inet_aton(ip, &addr) && addr.s_addr == dest
                && sscanf(hw, "%x:%x:%x:%x:%x:%x", &b[0], &b[1], &b[2], &b[3], &b[4], &b[5]) == 6 && *length >= 6)
            {
                for (int i = 0; i < 6; i++)
                {
                    mac[i] = (uint8_t)b[i];
                }
                *length = 6;
                fclose(table);
                return 0;
            }
        }
    }
    if (table != NULL)
    {
        fclose(table);
    }
    *length = 0;
    return 67;
}
