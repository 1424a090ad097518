/*
 * Stand-in for the vendor's native client library MMClient.dll (built here as libMMClient.so).
 * It exports only the functions the code calls that need no media or server of their own: the
 * root container (a handle holding the endpoints and the gRPC connections added to it), the
 * process-wide CORBA reactor, the hardware-decoding switch, the monitor container (a handle; with
 * no video monitor of its own it selects the code's built-in fake monitor and renders the overlay
 * samples of MonitorSamples.c),
 * and the list of this machine's audio capture devices (read from /proc/asound/pcm).
 * The sign-in and access checks (SecurityClient_*) are in SecurityClient.c.
 * Strings arrive as UTF-8 (char*) or UTF-16 (uint16_t*), as Mono marshals them; layouts are 64-bit.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define EXPORT __attribute__((visibility("default")))

static char *dup_str(const char *s) { return strdup(s ? s : ""); }

/* ---- Root container ---------------------------------------------------------------------- */

typedef struct GrpcConnection {
    char *domain, *url, *realm, *certificate;
    int tunnelledOnly;
    unsigned int tokenCount;
    char **tokenKeys, **tokenValues;
    struct GrpcConnection *next;
} GrpcConnection;

typedef struct RootContainer {
    char *endpoints;                /* empty for a root that only holds gRPC connections */
    GrpcConnection *connections;
} RootContainer;

static void free_connection(GrpcConnection *c)
{
    for (unsigned int i = 0; i < c->tokenCount; i++) {
        free(c->tokenKeys[i]);
        free(c->tokenValues[i]);
    }
    free(c->tokenKeys);
    free(c->tokenValues);
    free(c->domain); free(c->url); free(c->realm); free(c->certificate);
    free(c);
}

static GrpcConnection **find_connection(RootContainer *root, const char *domain)
{
    GrpcConnection **p = &root->connections;
    while (*p && strcmp((*p)->domain, domain ? domain : "") != 0)
        p = &(*p)->next;
    return p;
}

static void set_token(GrpcConnection *c, const char *key, const char *value)
{
    for (unsigned int i = 0; i < c->tokenCount; i++) {
        if (strcmp(c->tokenKeys[i], key ? key : "") == 0) {
            free(c->tokenValues[i]);
            c->tokenValues[i] = dup_str(value);
            return;
        }
    }
    c->tokenKeys = realloc(c->tokenKeys, (c->tokenCount + 1) * sizeof(char *));
    c->tokenValues = realloc(c->tokenValues, (c->tokenCount + 1) * sizeof(char *));
    c->tokenKeys[c->tokenCount] = dup_str(key);
    c->tokenValues[c->tokenCount] = dup_str(value);
    c->tokenCount++;
}

/* The endpoints of a root (for SecurityClient.c). */
const char *root_endpoints(void *root)
{
    return root ? ((RootContainer *)root)->endpoints : NULL;
}

/* A root needs the endpoints of the node it talks to; without them there is none. */
EXPORT void *RootContainer_Create(const char *endpoints, const uint16_t *logfilePathUtf16, int logLevel)
{
    if (!endpoints || !*endpoints)
        return NULL;
    RootContainer *root = calloc(1, sizeof(RootContainer));
    root->endpoints = dup_str(endpoints);
    return root;
}

EXPORT void *RootContainer_CreateForGrpc(const uint16_t *logfilePathUtf16, int logLevel)
{
    RootContainer *root = calloc(1, sizeof(RootContainer));
    root->endpoints = dup_str("");
    return root;
}

EXPORT void RootContainer_RemoveGrpcConnection(RootContainer *root, const char *domain);

/* A connection to a domain replaces the one the root had to that domain. */
EXPORT void RootContainer_AddGrpcConnection(RootContainer *root, const char *domain, const char *grpcUrl,
    const char **tokenKeys, const char **tokenValues, unsigned int tokensLength,
    const char *authenticationRealm, const char *certificate, unsigned char tunelledMMTransportOnly)
{
    if (!root)
        return;
    RootContainer_RemoveGrpcConnection(root, domain);
    GrpcConnection *c = calloc(1, sizeof(GrpcConnection));
    c->domain = dup_str(domain);
    c->url = dup_str(grpcUrl);
    c->realm = dup_str(authenticationRealm);
    c->certificate = dup_str(certificate);
    c->tunnelledOnly = tunelledMMTransportOnly != 0;
    for (unsigned int i = 0; i < tokensLength; i++)
        set_token(c, tokenKeys[i], tokenValues[i]);
    c->next = root->connections;
    root->connections = c;
}

EXPORT void RootContainer_RemoveGrpcConnection(RootContainer *root, const char *domain)
{
    if (!root)
        return;
    GrpcConnection **p = find_connection(root, domain);
    if (*p) {
        GrpcConnection *old = *p;
        *p = old->next;
        free_connection(old);
    }
}

EXPORT void RootContainer_UpdateGrpcCredentials(RootContainer *root, const char *domain, const char *tokenKey,
    const char *tokenValue)
{
    if (!root)
        return;
    GrpcConnection **p = find_connection(root, domain);
    if (*p)
        set_token(*p, tokenKey, tokenValue);
}

EXPORT void RootContainer_Release(RootContainer *root)
{
    if (!root)
        return;
    while (root->connections) {
        GrpcConnection *c = root->connections;
        root->connections = c->next;
        free_connection(c);
    }
    free(root->endpoints);
    free(root);
}

/* ---- CORBA reactor and decoding ---------------------------------------------------------- */

typedef struct CorbaReactor { int running; } CorbaReactor;
static CorbaReactor *g_reactor;
static int g_hwDecoding = 1;

EXPORT void *CorbaReactor_GetInstance(void)
{
    if (!g_reactor) {
        g_reactor = calloc(1, sizeof(CorbaReactor));
        g_reactor->running = 1;
    }
    return g_reactor;
}

EXPORT void CorbaReactor_StopAndRelease(CorbaReactor *reactor)
{
    if (!reactor || reactor != g_reactor)
        return;
    reactor->running = 0;
    free(reactor);
    g_reactor = NULL;
}

EXPORT void Monitor_Enable_HWDecoding(unsigned char enable)
{
    g_hwDecoding = enable != 0;
}

/* ---- Monitor container ------------------------------------------------------------------- */

typedef struct MonitorContainer {
    RootContainer *root;
    void *window;
    int hwDecoding;
} MonitorContainer;

/* Returns "fake" (the code's built-in monitor) or "ERROR:<reason>"; Mono frees the string. */
EXPORT char *Monitor_CreateContainer(RootContainer *root, void *display, void *hwnd, const char *logfilePath,
    int logLevel, MonitorContainer **container)
{
    if (!root)
        return strdup("ERROR:no root container");
    MonitorContainer *m = calloc(1, sizeof(MonitorContainer));
    m->root = root;
    m->window = hwnd;
    m->hwDecoding = g_hwDecoding;
    *container = m;
    return strdup("fake");
}

void MonitorSamples_Fill(int *countAppData, void *appData, int *countText, void *text); /* MonitorSamples.c */

/* The stand-in has no video to draw; the overlay samples come from MonitorSamples.c. */
EXPORT void Monitor_Render_QueryResults(MonitorContainer *container, int *countVideo, void *video,
    int *countAppData, void *appData, int *countText, void *text)
{
    *countVideo = 0;
    MonitorSamples_Fill(countAppData, appData, countText, text);
}

EXPORT void Monitor_DestroyContainer(MonitorContainer *container)
{
    free(container);
}

EXPORT void Monitor_Shutdown(void)
{
}

/* ---- Audio input devices ----------------------------------------------------------------- */

typedef struct DeviceInfo {
    int32_t deviceId;
    uint8_t defaultInputDevice;
    uint16_t *name;                 /* UTF-16, owned by the list */
} DeviceInfo;

typedef struct DeviceList {
    int count;
    DeviceInfo *devices;
} DeviceList;

static uint16_t *utf16_from_latin(const char *s)
{
    size_t n = strlen(s);
    uint16_t *w = calloc(n + 1, sizeof(uint16_t));
    for (size_t i = 0; i < n; i++)
        w[i] = (unsigned char)s[i];
    return w;
}

/* Lines of /proc/asound/pcm read "CC-DD: id : name : playback N : capture N"; the first device
   that captures is the default input. */
EXPORT DeviceList *InputDevices_CreateList(RootContainer *root)
{
    if (!root)
        return NULL;
    DeviceList *list = calloc(1, sizeof(DeviceList));
    FILE *f = fopen("/proc/asound/pcm", "r");
    char line[512];
    while (f && fgets(line, sizeof line, f)) {
        if (!strstr(line, "capture"))
            continue;
        char *name = strchr(line, ':');
        name = name ? strchr(name + 1, ':') : NULL;
        if (!name)
            continue;
        name++;
        while (*name == ' ')
            name++;
        char *end = strstr(name, " :");
        if (end)
            *end = '\0';
        list->devices = realloc(list->devices, (list->count + 1) * sizeof(DeviceInfo));
        list->devices[list->count].deviceId = list->count;
        list->devices[list->count].defaultInputDevice = list->count == 0;
        list->devices[list->count].name = utf16_from_latin(name);
        list->count++;
    }
    if (f)
        fclose(f);
    return list;
}

EXPORT int InputDevices_GetCount(DeviceList *list)
{
    return list ? list->count : 0;
}

EXPORT DeviceInfo InputDevices_GetDeviceInfo(DeviceList *list, int index)
{
    DeviceInfo none = { -1, 0, NULL };
    if (!list || index < 0 || index >= list->count)
        return none;
    return list->devices[index];
}

EXPORT void InputDevices_DesctroyList(DeviceList *list)
{
    if (!list)
        return;
    for (int i = 0; i < list->count; i++)
        free(list->devices[i].name);
    free(list->devices);
    free(list);
}
