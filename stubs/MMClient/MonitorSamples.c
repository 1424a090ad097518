/*
 * Part of the MMClient.dll stand-in (libMMClient.so): the samples that the fake monitor container
 * hands back from Monitor_Render_QueryResults. The vendor's monitor gets application data
 * (analytics overlays) and text overlays from the media sources connected to its ports; the fake
 * monitor has none, so it reads them from the file that MMCLIENT_MONITOR_SAMPLES names, if set,
 * and gives all of them on every render, stamped with the render time (milliseconds since
 * 1900-01-01). The file holds records, little-endian: u8 kind (1 app data, 2 text), i32 viewport,
 * u32 type magic, u32 length, then length bytes.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/time.h>

#define APPDATA_BUFFER_LENGTH 1048576   /* what MonitorContainer allocates per app-data slot */
#define TEXT_BUFFER_LENGTH (64 * 1024)  /* and per text slot */

#pragma pack(push, 1)
typedef struct { int32_t length; uint32_t typeMagic; uint64_t timestamp; void *data; int32_t viewport; int32_t cookie; } AppDataResult;
typedef struct { int32_t viewport; int32_t length; uint64_t timestamp; uint64_t timestampEnd; void *data; int32_t cookie; int32_t padding; } TextResult;
#pragma pack(pop)

typedef struct { uint8_t kind; int32_t viewport; uint32_t magic; uint32_t length; unsigned char *bytes; } Sample;

static Sample *g_samples;
static int g_sampleCount = -1;

static void load_samples(void)
{
    g_sampleCount = 0;
    const char *path = getenv("MMCLIENT_MONITOR_SAMPLES");
    FILE *f = path ? fopen(path, "rb") : NULL;
    if (!f)
        return;
    Sample s;
    while (fread(&s.kind, 1, 1, f) == 1 && fread(&s.viewport, 4, 1, f) == 1 && fread(&s.magic, 4, 1, f) == 1
        && fread(&s.length, 4, 1, f) == 1)
    {
        s.bytes = malloc(s.length ? s.length : 1);
        if (fread(s.bytes, 1, s.length, f) != s.length)
        {
            free(s.bytes);
            break;
        }
        g_samples = realloc(g_samples, (g_sampleCount + 1) * sizeof(Sample));
        g_samples[g_sampleCount++] = s;
    }
    fclose(f);
}

/* Each count comes in as the capacity of its array and goes back as the number of entries filled. */
void MonitorSamples_Fill(int *countAppData, AppDataResult *appData, int *countText, TextResult *text)
{
    if (g_sampleCount < 0)
        load_samples();
    struct timeval tv;
    gettimeofday(&tv, NULL);
    uint64_t now = ((uint64_t)tv.tv_sec + 2208988800ULL) * 1000 + tv.tv_usec / 1000;
    int na = 0, nt = 0;
    for (int i = 0; i < g_sampleCount; i++)
    {
        Sample *s = &g_samples[i];
        if (s->kind == 1 && na < *countAppData)
        {
            AppDataResult *r = &appData[na++];
            r->length = s->length < APPDATA_BUFFER_LENGTH ? s->length : APPDATA_BUFFER_LENGTH;
            memcpy(r->data, s->bytes, r->length);
            r->typeMagic = s->magic;
            r->timestamp = now;
            r->viewport = s->viewport;
            r->cookie = i;
        }
        else if (s->kind == 2 && nt < *countText)
        {
            TextResult *r = &text[nt++];
            r->length = s->length < TEXT_BUFFER_LENGTH ? s->length : TEXT_BUFFER_LENGTH;
            memcpy(r->data, s->bytes, r->length);
            r->timestamp = r->timestampEnd = now;
            r->viewport = s->viewport;
            r->cookie = i;
        }
    }
    *countAppData = na;
    *countText = nt;
}
