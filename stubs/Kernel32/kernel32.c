/*
 * Stand-in for kernel32.dll (Windows only) under Mono: the three calls 046's SetupOSInfo makes,
 * filled from this machine (uname, sysconf). setup.exe.config maps kernel32.dll to this library.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include <sys/utsname.h>

typedef struct {
    uint16_t wProcessorArchitecture, wReserved;
    uint32_t dwPageSize;
    void *lpMinimumApplicationAddress, *lpMaximumApplicationAddress;
    uintptr_t dwActiveProcessorMask;
    uint32_t dwNumberOfProcessors, dwProcessorType, dwAllocationGranularity;
    uint16_t wProcessorLevel, wProcessorRevision;
} SYSTEM_INFO;

typedef struct {
    int32_t dwOSVersionInfoSize, dwMajorVersion, dwMinorVersion, dwBuildNumber, dwPlatformId;
    char szCSDVersion[128];
    int16_t wServicePackMajor, wServicePackMinor, wSuiteMask;
    uint8_t wProductType, wReserved;
} OSVERSIONINFOEX;

void GetNativeSystemInfo(SYSTEM_INFO *info)
{
    struct utsname u;
    uname(&u);
    memset(info, 0, sizeof *info);
    /* PROCESSOR_ARCHITECTURE_AMD64 9, _IA64 6, _INTEL 0, _UNKNOWN 0xffff */
    if (strcmp(u.machine, "x86_64") == 0)
        info->wProcessorArchitecture = 9;
    else if (strcmp(u.machine, "ia64") == 0)
        info->wProcessorArchitecture = 6;
    else if (u.machine[0] == 'i' && strcmp(u.machine + 2, "86") == 0)
        info->wProcessorArchitecture = 0;
    else
        info->wProcessorArchitecture = 0xffff;
    info->dwPageSize = (uint32_t)sysconf(_SC_PAGESIZE);
    info->dwNumberOfProcessors = (uint32_t)sysconf(_SC_NPROCESSORS_ONLN);
    info->dwAllocationGranularity = 65536;
}

void GetSystemInfo(SYSTEM_INFO *info)
{
    GetNativeSystemInfo(info);
}

/* The kernel's version; product type 1 (VER_NT_WORKSTATION). */
int GetVersionEx(OSVERSIONINFOEX *info)
{
    struct utsname u;
    char *end;
    uname(&u);
    info->dwMajorVersion = (int32_t)strtol(u.release, &end, 10);
    info->dwMinorVersion = *end == '.' ? (int32_t)strtol(end + 1, &end, 10) : 0;
    info->dwBuildNumber = *end == '.' ? (int32_t)strtol(end + 1, &end, 10) : 0;
    info->dwPlatformId = 2;
    info->szCSDVersion[0] = 0;
    info->wServicePackMajor = info->wServicePackMinor = info->wSuiteMask = 0;
    info->wProductType = 1;
    return 1;
}
