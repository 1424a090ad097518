/*
 * Stand-in for the sign-in and access checks of the vendor's native MMClient.dll (its SecurityClient_*
 * functions, the ones 044 calls). The server speaks IIOP over .NET Remoting, which C cannot, so each call
 * goes through Mono's embedding API (this library is loaded inside a Mono process; the functions are found
 * with dlsym) to the managed half, MMClientBridge.dll beside this library (stubs/MMClient/Bridge), which asks
 * the server. A session is a handle holding the bridge's session id and the strings handed out for it.
 * Layouts are 64-bit; strings in and out are UTF-8 (char*) unless named utf16.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <limits.h>
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define EXPORT __attribute__((visibility("default")))

const char *root_endpoints(void *root);    /* MMClient.c */

/* ---- Mono's embedding API ---------------------------------------------------------------- */

typedef void *(*get_root_domain_fn)(void);
typedef void *(*thread_attach_fn)(void *domain);
typedef void *(*domain_get_fn)(void);
typedef void *(*domain_assembly_open_fn)(void *domain, const char *path);
typedef void *(*assembly_get_image_fn)(void *assembly);
typedef void *(*class_from_name_fn)(void *image, const char *ns, const char *name);
typedef void *(*class_get_method_from_name_fn)(void *klass, const char *name, int argc);
typedef void *(*runtime_invoke_fn)(void *method, void *obj, void **params, void **exc);
typedef void *(*string_new_fn)(void *domain, const char *text);
typedef void *(*string_new_utf16_fn)(void *domain, const uint16_t *text, int32_t len);
typedef char *(*string_to_utf8_fn)(void *string);
typedef void *(*object_unbox_fn)(void *obj);
typedef void (*free_fn)(void *p);

static struct {
    get_root_domain_fn get_root_domain;
    thread_attach_fn thread_attach;
    domain_get_fn domain_get;
    domain_assembly_open_fn domain_assembly_open;
    assembly_get_image_fn assembly_get_image;
    class_from_name_fn class_from_name;
    class_get_method_from_name_fn class_get_method_from_name;
    runtime_invoke_fn runtime_invoke;
    string_new_fn string_new;
    string_new_utf16_fn string_new_utf16;
    string_to_utf8_fn string_to_utf8;
    object_unbox_fn object_unbox;
    free_fn free;
    const char *bridge;    /* the path of MMClientBridge.dll */
} mono;

static pthread_once_t mono_once = PTHREAD_ONCE_INIT;

#define RESOLVE(field, name) (mono.field = (void *)dlsym(RTLD_DEFAULT, name))

static void load_bridge(void)
{
    if (!RESOLVE(get_root_domain, "mono_get_root_domain") || !RESOLVE(thread_attach, "mono_thread_attach")
        || !RESOLVE(domain_get, "mono_domain_get")
        || !RESOLVE(domain_assembly_open, "mono_domain_assembly_open") || !RESOLVE(assembly_get_image, "mono_assembly_get_image")
        || !RESOLVE(class_from_name, "mono_class_from_name") || !RESOLVE(class_get_method_from_name, "mono_class_get_method_from_name")
        || !RESOLVE(runtime_invoke, "mono_runtime_invoke") || !RESOLVE(string_new, "mono_string_new")
        || !RESOLVE(string_new_utf16, "mono_string_new_utf16") || !RESOLVE(string_to_utf8, "mono_string_to_utf8")
        || !RESOLVE(object_unbox, "mono_object_unbox") || !RESOLVE(free, "mono_free"))
        return;
    /* The bridge lies beside this library. */
    Dl_info info;
    static char path[PATH_MAX];
    if (!dladdr((void *)load_bridge, &info) || strlen(info.dli_fname) + 32 > sizeof path)
        return;
    strcpy(path, info.dli_fname);
    char *slash = strrchr(path, '/');
    strcpy(slash ? slash + 1 : path, "MMClientBridge.dll");
    mono.bridge = path;
}

/* The calling thread's application domain (a test runner's, or the root one), in which the bridge runs: a
 * thread called through P/Invoke is attached already (attaching it again takes a runtime lock such a
 * thread may not take: Mono aborts); one the runtime has not seen is attached to the root domain. */
static void *domain(void)
{
    void *d = mono.domain_get();
    if (!d)
        mono.thread_attach(d = mono.get_root_domain());
    return d;
}

/* Calls Bridge.name(args); the boxed result, or NULL when the bridge is missing or the call threw. */
static void *call(const char *name, int argc, void **args)
{
    pthread_once(&mono_once, load_bridge);
    if (!mono.bridge)
        return NULL;
    void *assembly = mono.domain_assembly_open(domain(), mono.bridge);
    void *bridge = assembly ? mono.class_from_name(mono.assembly_get_image(assembly), "MMClientBridge", "Bridge") : NULL;
    void *method = bridge ? mono.class_get_method_from_name(bridge, name, argc) : NULL;
    void *exc = NULL;
    void *result = method ? mono.runtime_invoke(method, NULL, args, &exc) : NULL;
    return exc ? NULL : result;
}

static void *str(const char *s) { return mono.string_new(domain(), s ? s : ""); }

static void *str16(const uint16_t *s)
{
    int32_t n = 0;
    while (s && s[n])
        n++;
    return mono.string_new_utf16(domain(), s, n);
}

static int call_int(const char *name, int argc, void **args, int failed)
{
    void *r = call(name, argc, args);
    return r ? *(int32_t *)mono.object_unbox(r) : failed;
}

static int call_bool(const char *name, int argc, void **args)
{
    void *r = call(name, argc, args);
    return r ? *(uint8_t *)mono.object_unbox(r) != 0 : 0;
}

/* ---- Sessions ------------------------------------------------------------------------------ */

typedef struct {
    int32_t id;
    char *userId, *roleId, *token;
} Session;

typedef struct { const char *s; } StringWrapper;

typedef struct {
    StringWrapper userId, roleId;
    int64_t passwordTimeLeft;
    StringWrapper token;
    uint64_t tokenExpirationTime;
} SessionInfoPlainC;

/* 044's SecurityInfoProvider.AuthAccessCode */
enum { AUTH_OK = 0, AUTH_WRONG_CREDENTIALS = 1, AUTH_GENERAL_ERROR = 2 };

typedef struct {
    int32_t code;
    void *session;
} AuthenticateResultPlainC;

/* 043's AuthAccessCode */
enum { ACCESS_GRANTED = 0, ACCESS_FORBIDDEN = 1, ACCESS_INVALID_PARAMS = 2, ACCESS_UNKNOWN_ERROR = 3 };

/* The administrators' role of the server stand-in (stubs/Server/Security.cs), which always holds the
   super user permission. */
EXPORT StringWrapper SecurityClient_GetSystemRoleId(void)
{
    StringWrapper w = { "0c3c3a46-0e2b-4b1b-9a38-3b0d6f2f8d10" };
    return w;
}

/* Signs in at the node the root container names; a refused login or password gives WrongCredentials. */
EXPORT AuthenticateResultPlainC SecurityClient_Authenticate_utf16(void *root, const uint16_t *login, const uint16_t *password)
{
    AuthenticateResultPlainC result = { AUTH_GENERAL_ERROR, NULL };
    const char *endpoints = root_endpoints(root);
    pthread_once(&mono_once, load_bridge);
    if (!endpoints || !*endpoints || !mono.bridge)
        return result;
    void *args[] = { str(endpoints), str16(login), str16(password) };
    int32_t id = call_int("Authenticate", 3, args, -2);
    if (id <= 0) {
        result.code = id == -1 ? AUTH_WRONG_CREDENTIALS : AUTH_GENERAL_ERROR;
        return result;
    }
    void *idArg[] = { &id };
    void *info = call("Info", 1, idArg);
    char *text = info ? mono.string_to_utf8(info) : NULL;
    if (!text)
        return result;
    Session *s = calloc(1, sizeof(Session));
    s->id = id;
    char *roleId = strchr(text, '\n'), *token = roleId ? strchr(roleId + 1, '\n') : NULL;
    if (token) {
        *roleId++ = 0;
        *token++ = 0;
    }
    s->userId = strdup(text);
    s->roleId = strdup(roleId ? roleId : "");
    s->token = strdup(token ? token : "");
    mono.free(text);
    result.code = AUTH_OK;
    result.session = s;
    return result;
}

/* The server keeps no password age or token lifetime: the password does not run out. */
EXPORT SessionInfoPlainC SecurityClient_GetSessionInfo(Session *s)
{
    SessionInfoPlainC info = { { s->userId }, { s->roleId }, INT64_MAX, { s->token }, 0 };
    return info;
}

EXPORT int SecurityClient_RenewSession(Session *s)
{
    void *args[] = { &s->id };
    return call_bool("RenewSession", 1, args);
}

EXPORT void SecurityClient_CloseSession(Session *s)
{
    void *args[] = { &s->id };
    call("CloseSession", 1, args);
}

EXPORT void SecurityClient_ReleaseSession(Session *s)
{
    if (!s)
        return;
    void *args[] = { &s->id };
    call("Release", 1, args);
    free(s->userId);
    free(s->roleId);
    free(s->token);
    free(s);
}

EXPORT int SecurityClient_IsUnrestricted(Session *s)
{
    void *args[] = { &s->id };
    return call_bool("IsUnrestricted", 1, args);
}

EXPORT int SecurityClient_IsAllowedTimezone(Session *s)
{
    void *args[] = { &s->id };
    return call_bool("IsAllowedTimezone", 1, args);
}

EXPORT int SecurityClient_IsPermissionsChanged(Session *s)
{
    void *args[] = { &s->id };
    return call_bool("IsPermissionsChanged", 1, args);
}

EXPORT int SecurityClient_IsInTimezone(void *root, const char *tzId)
{
    const char *endpoints = root_endpoints(root);
    if (!endpoints || !*endpoints)
        return 0;
    pthread_once(&mono_once, load_bridge);
    if (!mono.bridge)
        return 0;
    void *args[] = { str(endpoints), str(tzId) };
    return call_bool("IsInTimezone", 2, args);
}

EXPORT int SecurityClient_CheckAccess(Session *s, const char *objectName, const char *operationId)
{
    pthread_once(&mono_once, load_bridge);
    if (!mono.bridge)
        return ACCESS_UNKNOWN_ERROR;
    void *args[] = { &s->id, str(objectName), str(operationId) };
    return call_int("CheckAccess", 3, args, ACCESS_UNKNOWN_ERROR);
}

/* ---- Many checks at once ------------------------------------------------------------------- */

typedef struct {
    StringWrapper facility, operationId;
    int32_t accessCode;
} CheckResult;

typedef struct {
    int32_t count;
    CheckResult *items;
} CheckList;    /* a request (codes unset) or a response */

EXPORT CheckList *SecurityClient_ManyRequest_Create(void)
{
    return calloc(1, sizeof(CheckList));
}

EXPORT void SecurityClient_ManyRequest_Add(CheckList *request, const char *facility, const char *operationId)
{
    request->items = realloc(request->items, (request->count + 1) * sizeof(CheckResult));
    CheckResult *item = &request->items[request->count++];
    item->facility.s = strdup(facility ? facility : "");
    item->operationId.s = strdup(operationId ? operationId : "");
    item->accessCode = ACCESS_UNKNOWN_ERROR;
}

static void delete_list(CheckList *list)
{
    if (!list)
        return;
    for (int32_t i = 0; i < list->count; i++) {
        free((char *)list->items[i].facility.s);
        free((char *)list->items[i].operationId.s);
    }
    free(list->items);
    free(list);
}

EXPORT void SecurityClient_ManyRequest_Delete(CheckList *request) { delete_list(request); }

EXPORT void SecurityClient_ManyResponse_Delete(CheckList *response) { delete_list(response); }

/* Each item checked as SecurityClient_CheckAccess does. */
EXPORT CheckList *SecurityClient_CheckManyAccess(Session *s, CheckList *request)
{
    CheckList *response = SecurityClient_ManyRequest_Create();
    for (int32_t i = 0; i < request->count; i++) {
        SecurityClient_ManyRequest_Add(response, request->items[i].facility.s, request->items[i].operationId.s);
        response->items[i].accessCode = SecurityClient_CheckAccess(s, request->items[i].facility.s, request->items[i].operationId.s);
    }
    return response;
}

EXPORT int32_t SecurityClient_ManyResponse_GetCount(CheckList *response) { return response->count; }

EXPORT CheckResult SecurityClient_ManyResponse_GetItemAt(CheckList *response, int32_t index)
{
    return response->items[index];
}
