/*
 * Stand-in for the vendor's native VideoFileSystem.dll (not in the repo), of which 037's storage
 * monitor calls DumpVolume and the server stand-in's volumes (stubs/Server/Storage.cs) call it for
 * Volume.Dump. Built with gcc into libVideoFileSystem.so; Mono maps VideoFileSystem.dll to it.
 *
 *   int DumpVolume(const char16 *volumeFile, const char16 *dumpFile, char16 *buf, unsigned bufLen)
 *
 * Reads a volume file and writes its dump, the XML that 037's VolumeDump reads: the volume's
 * contexts with their sources and, for every block, its type, context and sources. Strings are
 * UTF-16 (CharSet.Unicode). On failure it returns 0 with the reason in buf.
 *
 * The volume layout (this stand-in's own; the header is the one 036's StorageUtils reads), all
 * little-endian:
 *   offset 0: u32 0xFFFF0005, u32 flags, u32 block size, u32 pack header offset, u32 pack header size
 *   block i (i * block size): an 8 KiB head whose bytes 4096.. hold the block's record:
 *             u32 type (0 = free), i32 context id, u32 sources (bit n-1 = the context's n-th source)
 *   pack header: UTF-8 lines "context\t<id>\t<name>" and "source\t<uuid>\t<name>", a source
 *             belonging to the context line before it.
 * The volume holds (file length / block size) blocks.
 */
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/types.h>

#define VFS_FOURCC 0xFFFF0005u
#define RECORD_OFFSET 4096

static char *utf8_of(const uint16_t *s)
{
	size_t n = 0, i = 0;
	while (s[n]) n++;
	char *out = malloc(n * 3 + 1); /* a surrogate pair (two units) takes four bytes */
	for (size_t k = 0; k < n; k++) {
		uint32_t c = s[k];
		if (c >= 0xD800 && c < 0xDC00 && k + 1 < n && s[k + 1] >= 0xDC00 && s[k + 1] < 0xE000)
			c = 0x10000 + ((c - 0xD800) << 10) + (s[++k] - 0xDC00);
		if (c < 0x80) out[i++] = (char)c;
		else if (c < 0x800) { out[i++] = 0xC0 | (c >> 6); out[i++] = 0x80 | (c & 0x3F); }
		else if (c < 0x10000) { out[i++] = 0xE0 | (c >> 12); out[i++] = 0x80 | ((c >> 6) & 0x3F); out[i++] = 0x80 | (c & 0x3F); }
		else { out[i++] = 0xF0 | (c >> 18); out[i++] = 0x80 | ((c >> 12) & 0x3F); out[i++] = 0x80 | ((c >> 6) & 0x3F); out[i++] = 0x80 | (c & 0x3F); }
	}
	out[i] = 0;
	return out;
}

/* The message in buf as UTF-16 (ASCII and the file names' bytes as they are). */
static int fail(uint16_t *buf, unsigned len, const char *what, const char *file, const char *why)
{
	char msg[1024];
	snprintf(msg, sizeof msg, "%s %s%s%s", what, file, why ? ": " : "", why ? why : "");
	unsigned i = 0;
	if (buf && len) {
		for (; msg[i] && i + 1 < len; i++) buf[i] = (unsigned char)msg[i];
		buf[i] = 0;
	}
	return 0;
}

static uint32_t u32(const unsigned char *p) { return p[0] | p[1] << 8 | p[2] << 16 | (uint32_t)p[3] << 24; }

static void xml_text(FILE *f, const char *s)
{
	for (; *s; s++) {
		switch (*s) {
		case '&': fputs("&amp;", f); break;
		case '<': fputs("&lt;", f); break;
		case '>': fputs("&gt;", f); break;
		case '"': fputs("&quot;", f); break;
		default: if ((unsigned char)*s >= 0x20 || *s == '\t') fputc(*s, f);
		}
	}
}

/* The pack header's lines as contexts and their sources. */
static void write_contexts(FILE *out, char *pack)
{
	int open = 0;
	fputs("  <contexts>\n", out);
	for (char *line = strtok(pack, "\n"); line; line = strtok(NULL, "\n")) {
		char *kind = line, *a = strchr(kind, '\t'), *b;
		if (!a || !(b = strchr(a + 1, '\t'))) continue;
		*a++ = 0; *b++ = 0;
		char *cr = strchr(b, '\r');
		if (cr) *cr = 0;
		if (!strcmp(kind, "context")) {
			if (open) fputs("    </context>\n", out);
			fprintf(out, "    <context id=\"%d\" name=\"", atoi(a));
			xml_text(out, b);
			fputs("\">\n", out);
			open = 1;
		} else if (!strcmp(kind, "source") && open) {
			fputs("      <source uuid=\"", out);
			xml_text(out, a);
			fputs("\" name=\"", out);
			xml_text(out, b);
			fputs("\" />\n", out);
		}
	}
	if (open) fputs("    </context>\n", out);
	fputs("  </contexts>\n", out);
}

int DumpVolume(const uint16_t *volumeFile, const uint16_t *dumpFile, uint16_t *buf, unsigned bufLen)
{
	char *volume = utf8_of(volumeFile), *dump = utf8_of(dumpFile), *pack = NULL;
	unsigned char header[20], record[12];
	FILE *in = NULL, *out = NULL;
	int ok = 0;

	if (!(in = fopen(volume, "rb"))) { fail(buf, bufLen, "Cannot open volume", volume, strerror(errno)); goto done; }
	if (fread(header, 1, sizeof header, in) != sizeof header || u32(header) != VFS_FOURCC) { fail(buf, bufLen, "Not a volume:", volume, NULL); goto done; }
	uint32_t blockSize = u32(header + 8), packOffset = u32(header + 12), packSize = u32(header + 16);
	fseeko(in, 0, SEEK_END);
	off_t length = ftello(in);
	if (blockSize < RECORD_OFFSET + sizeof record || (off_t)packOffset + packSize > length) { fail(buf, bufLen, "Bad volume header:", volume, NULL); goto done; }
	pack = calloc(packSize + 1, 1);
	fseeko(in, packOffset, SEEK_SET);
	if (fread(pack, 1, packSize, in) != packSize) { fail(buf, bufLen, "Cannot read volume", volume, strerror(errno)); goto done; }

	if (!(out = fopen(dump, "w"))) { fail(buf, bufLen, "Cannot write dump", dump, strerror(errno)); goto done; }
	fputs("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<VolumeDump volume=\"", out);
	xml_text(out, volume);
	fputs("\">\n", out);
	write_contexts(out, pack);
	fputs("  <blocks>\n", out);
	long long blocks = length / blockSize;
	for (long long i = 0; i < blocks; i++) {
		fseeko(in, (off_t)i * blockSize + RECORD_OFFSET, SEEK_SET);
		if (fread(record, 1, sizeof record, in) != sizeof record) { fail(buf, bufLen, "Cannot read volume", volume, "short block"); goto done; }
		fprintf(out, "    <block id=\"%lld\" type=\"%u\" context=\"%d\" sources=\"%u\" />\n",
			i, u32(record), (int32_t)u32(record + 4), u32(record + 8));
	}
	fputs("  </blocks>\n</VolumeDump>\n", out);
	if (fclose(out) != 0) { out = NULL; fail(buf, bufLen, "Cannot write dump", dump, strerror(errno)); goto done; }
	out = NULL;
	ok = 1;
done:
	if (in) fclose(in);
	if (out) fclose(out);
	free(pack);
	free(volume);
	free(dump);
	return ok;
}
