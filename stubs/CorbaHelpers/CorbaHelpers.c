/*
 * Stands in for the vendor's native CorbaHelpers.dll, of which 025's NodeDetector calls only the
 * node querier (Querier_*): a DNS-SD browse over multicast DNS. Querier_Query asks 224.0.0.251:5353
 * every 2 s for the PTR records of a service type (e.g. "_ngp._tcp.local") and keeps the TXT
 * record of each instance that answers, its strings joined by spaces ("node=N domain=D
 * endpoints=E"). Querier_GetResults returns the instances heard in the last 10 s, as malloc'd
 * strings in a malloc'd array (the caller frees them with Marshal.FreeCoTaskMem, which is free()
 * under Mono). Built by Core.csproj with gcc into libCorbaHelpers.so.
 */
#include <arpa/inet.h>
#include <netinet/in.h>
#include <pthread.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <sys/time.h>
#include <time.h>
#include <unistd.h>

#define MAX_NODES 64
#define ALIVE_SECONDS 10

typedef struct { char name[256]; char txt[1024]; time_t seen; } Node;

typedef struct {
    int sock;
    volatile int stop;
    int running;
    pthread_t thread;
    pthread_mutex_t lock;
    char domain[256];
    Node nodes[MAX_NODES];
    int count;
} Querier;

/* Reads a (possibly compressed) name at *off into out as dotted text; returns 0 on a bad packet. */
static int read_name(const unsigned char *msg, int len, int *off, char *out, int outlen)
{
    int pos = *off, jumped = 0, n = 0, hops = 0;
    out[0] = 0;
    while (pos < len) {
        int l = msg[pos];
        if (l == 0) { pos++; break; }
        if ((l & 0xC0) == 0xC0) {
            if (pos + 1 >= len || ++hops > 16) return 0;
            if (!jumped) *off = pos + 2;
            jumped = 1;
            pos = ((l & 0x3F) << 8) | msg[pos + 1];
            continue;
        }
        if (pos + 1 + l > len || n + l + 2 > outlen) return 0;
        if (n) out[n++] = '.';
        memcpy(out + n, msg + pos + 1, l);
        n += l;
        out[n] = 0;
        pos += 1 + l;
    }
    if (!jumped) *off = pos;
    return 1;
}

static void keep_txt(Querier *q, const char *owner, const unsigned char *rd, int rdlen, unsigned ttl)
{
    char txt[1024];
    int i = 0, n = 0, k;
    while (i < rdlen) {
        int l = rd[i++];
        if (i + l > rdlen || n + l + 2 > (int)sizeof(txt)) break;
        if (n) txt[n++] = ' ';
        memcpy(txt + n, rd + i, l);
        n += l;
        i += l;
    }
    txt[n] = 0;
    pthread_mutex_lock(&q->lock);
    for (k = 0; k < q->count && strcmp(q->nodes[k].name, owner) != 0; k++)
        ;
    if (ttl == 0) { /* goodbye */
        if (k < q->count) q->nodes[k] = q->nodes[--q->count];
    } else if (k < q->count || q->count < MAX_NODES) {
        if (k == q->count) q->count++;
        strncpy(q->nodes[k].name, owner, sizeof(q->nodes[k].name) - 1);
        strcpy(q->nodes[k].txt, txt);
        q->nodes[k].seen = time(NULL);
    }
    pthread_mutex_unlock(&q->lock);
}

/* Keeps every TXT record of an instance of the browsed type found in a response. */
static void parse(Querier *q, const unsigned char *msg, int len)
{
    int off = 12, i, records;
    char name[256];
    size_t dl = strlen(q->domain);
    if (len < 12 || !(msg[2] & 0x80)) return; /* not a response */
    for (i = 0; i < ((msg[4] << 8) | msg[5]); i++) {
        if (!read_name(msg, len, &off, name, sizeof(name))) return;
        off += 4;
    }
    records = ((msg[6] << 8) | msg[7]) + ((msg[8] << 8) | msg[9]) + ((msg[10] << 8) | msg[11]);
    for (i = 0; i < records; i++) {
        int type, rdlen;
        unsigned ttl;
        size_t nl;
        if (!read_name(msg, len, &off, name, sizeof(name)) || off + 10 > len) return;
        type = (msg[off] << 8) | msg[off + 1];
        ttl = ((unsigned)msg[off + 4] << 24) | (msg[off + 5] << 16) | (msg[off + 6] << 8) | msg[off + 7];
        rdlen = (msg[off + 8] << 8) | msg[off + 9];
        off += 10;
        if (off + rdlen > len) return;
        nl = strlen(name);
        if (type == 16 && nl > dl + 1 && strcasecmp(name + nl - dl, q->domain) == 0 && name[nl - dl - 1] == '.')
            keep_txt(q, name, msg + off, rdlen, ttl);
        off += rdlen;
    }
}

static void *browse(void *arg)
{
    Querier *q = (Querier *)arg;
    unsigned char query[300], buf[9000];
    int n = 12, len;
    char *label = q->domain, *dot;
    struct sockaddr_in group;
    time_t sent = 0;

    memset(query, 0, sizeof(query));
    query[5] = 1; /* one question */
    while (*label) {
        dot = strchr(label, '.');
        len = dot ? (int)(dot - label) : (int)strlen(label);
        if (len > 63 || n + len + 6 > (int)sizeof(query)) return NULL;
        query[n++] = (unsigned char)len;
        memcpy(query + n, label, len);
        n += len;
        label += len + (dot ? 1 : 0);
    }
    query[n++] = 0;
    query[n++] = 0; query[n++] = 12; /* PTR */
    query[n++] = 0; query[n++] = 1;  /* IN */

    memset(&group, 0, sizeof(group));
    group.sin_family = AF_INET;
    group.sin_port = htons(5353);
    group.sin_addr.s_addr = inet_addr("224.0.0.251");

    while (!q->stop) {
        if (time(NULL) - sent >= 2) {
            sendto(q->sock, query, n, 0, (struct sockaddr *)&group, sizeof(group));
            sent = time(NULL);
        }
        len = recv(q->sock, buf, sizeof(buf), 0);
        if (len > 0) parse(q, buf, len);
    }
    return NULL;
}

void *Querier_Create(void)
{
    struct timeval tv = { 0, 200000 };
    unsigned char ttl = 255;
    Querier *q = calloc(1, sizeof(Querier));
    if (!q) return NULL;
    q->sock = socket(AF_INET, SOCK_DGRAM, 0);
    if (q->sock < 0) { free(q); return NULL; }
    setsockopt(q->sock, SOL_SOCKET, SO_RCVTIMEO, &tv, sizeof(tv));
    setsockopt(q->sock, IPPROTO_IP, IP_MULTICAST_TTL, &ttl, sizeof(ttl));
    pthread_mutex_init(&q->lock, NULL);
    return q;
}

void Querier_Query(void *querier, const char *domain)
{
    Querier *q = (Querier *)querier;
    if (!q || q->running) return;
    strncpy(q->domain, domain, sizeof(q->domain) - 1);
    q->running = pthread_create(&q->thread, NULL, browse, q) == 0;
}

char **Querier_GetResults(void *querier, int *count)
{
    Querier *q = (Querier *)querier;
    char **result;
    int i, n = 0;
    *count = 0;
    if (!q) return NULL;
    pthread_mutex_lock(&q->lock);
    result = malloc(sizeof(char *) * (q->count ? q->count : 1));
    for (i = 0; result && i < q->count; i++)
        if (time(NULL) - q->nodes[i].seen <= ALIVE_SECONDS)
            result[n++] = strdup(q->nodes[i].txt);
    pthread_mutex_unlock(&q->lock);
    *count = n;
    if (n == 0) { free(result); return NULL; } /* the caller frees nothing when there is no node */
    return result;
}

void Querier_Destroy(void *querier)
{
    Querier *q = (Querier *)querier;
    if (!q) return;
    q->stop = 1;
    if (q->running) pthread_join(q->thread, NULL);
    close(q->sock);
    pthread_mutex_destroy(&q->lock);
    free(q);
}
