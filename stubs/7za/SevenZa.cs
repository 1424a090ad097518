/*
 * Stand-in for the 7-Zip console archiver 7za.exe (not in the repo), which 051's packing step
 * (Compress7ZResultOperation) runs from the support tool's utility folder as
 *     7za a "<archive>.7z" "<folder>" -mx1 -r
 * 'a' packs each file or folder named (a folder with everything under it, stored under its own
 * name) into a new archive of the 7z format: each file one Deflate-coded stream, packed by
 * SharpZipLib at the -mx level (0-9, default 5), with the names, sizes, CRCs, times and folder
 * attributes that 7-Zip lists and extracts. An archive of that name is replaced, not updated.
 * -r (recurse) is taken: a folder is always packed whole. No other command or switch is served;
 * they are refused as a bad command line.
 * Exit codes as 7-Zip's: 0 done, 1 an input not found (a warning: the rest is packed), 2 a fatal
 * error, 7 a bad command line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.Zip.Compression;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;

static class Program
{
    class Item
    {
        public string Name;        // the name in the archive, '/' between folders
        public string SourcePath;  // null for a folder
        public DateTime ModifiedUtc;
        public long Size;
        public uint Crc;
        public bool IsFolder { get { return SourcePath == null; } }
    }

    static readonly byte[] SIGNATURE = { (byte)'7', (byte)'z', 0xBC, 0xAF, 0x27, 0x1C };
    static readonly byte[] DEFLATE_CODER_ID = { 0x04, 0x01, 0x08 };

    static int Main(string[] args)
    {
        if (args.Length == 0 || args[0] != "a")
        {
            Console.Error.WriteLine("7za stand-in: only the command 'a' (add to a new archive) is served");
            return 7;
        }

        string archive = null;
        var inputs = new List<string>();
        int level = 5;
        foreach (var arg in args.Skip(1))
        {
            if (arg.StartsWith("-mx"))
            {
                if (!int.TryParse(arg.Substring(3), out level) || level < 0 || level > 9)
                    return badSwitch(arg);
            }
            else if (arg == "-r" || arg == "-y") { }
            else if (arg.StartsWith("-")) return badSwitch(arg);
            else if (archive == null) archive = localPath(arg);
            else inputs.Add(localPath(arg));
        }
        if (archive == null || inputs.Count == 0)
        {
            Console.Error.WriteLine("7za stand-in: an archive and at least one file or folder are needed");
            return 7;
        }

        var items = new List<Item>();
        var warnings = 0;
        foreach (var input in inputs)
        {
            var path = input.TrimEnd('/', '\\');
            if (Directory.Exists(path))
                addFolder(items, path, Path.GetFileName(path));
            else if (File.Exists(path))
                items.Add(fileItem(path, Path.GetFileName(path)));
            else
            {
                Console.Error.WriteLine("WARNING: The system cannot find the file specified: " + input);
                warnings++;
            }
        }

        try
        {
            write(archive, items, level);
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine("ERROR: " + ex.Message);
            return 2;
        }
        Console.WriteLine("Everything is Ok ({0} files, {1} folders)", items.Count(i => !i.IsFolder), items.Count(i => i.IsFolder));
        return warnings > 0 ? 1 : 0;
    }

    static int badSwitch(string arg)
    {
        Console.Error.WriteLine("7za stand-in: unsupported switch " + arg);
        return 7;
    }

    // Windows paths as the caller gives them, on a machine with '/' between folders.
    static string localPath(string path)
    {
        return Path.DirectorySeparatorChar == '/' ? path.Replace('\\', '/') : path;
    }

    static void addFolder(List<Item> items, string path, string name)
    {
        items.Add(new Item { Name = name, ModifiedUtc = Directory.GetLastWriteTimeUtc(path) });
        foreach (var dir in Directory.GetDirectories(path).OrderBy(d => d, StringComparer.Ordinal))
            addFolder(items, dir, name + "/" + Path.GetFileName(dir));
        foreach (var file in Directory.GetFiles(path).OrderBy(f => f, StringComparer.Ordinal))
            items.Add(fileItem(file, name + "/" + Path.GetFileName(file)));
    }

    static Item fileItem(string path, string name)
    {
        return new Item { Name = name, SourcePath = path, ModifiedUtc = File.GetLastWriteTimeUtc(path) };
    }

    static void write(string archive, List<Item> items, int level)
    {
        using (var output = new FileStream(archive, FileMode.Create, FileAccess.ReadWrite))
        {
            output.Write(new byte[32], 0, 32);   // the signature header, written last

            // The packed streams, one a non-empty file, in the order of the items.
            var packSizes = new List<long>();
            var streamItems = new List<Item>();
            var buffer = new byte[81920];
            foreach (var item in items.Where(i => !i.IsFolder))
            {
                var start = output.Position;
                var crc = new Crc32();
                using (var input = File.OpenRead(item.SourcePath))
                {
                    var deflater = new DeflaterOutputStream(output, new Deflater(level, true)) { IsStreamOwner = false };
                    int read;
                    while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        crc.Update(new ArraySegment<byte>(buffer, 0, read));
                        deflater.Write(buffer, 0, read);
                        item.Size += read;
                    }
                    if (item.Size == 0)
                    {
                        output.Position = start;   // an empty file has no stream
                        output.SetLength(start);
                        continue;
                    }
                    deflater.Finish();
                }
                item.Crc = (uint)crc.Value;
                packSizes.Add(output.Position - start);
                streamItems.Add(item);
            }

            var header = buildHeader(items, streamItems, packSizes);
            var nextHeaderOffset = output.Position - 32;
            output.Write(header, 0, header.Length);

            var startHeader = new MemoryStream();
            var writer = new BinaryWriter(startHeader);
            writer.Write((ulong)nextHeaderOffset);
            writer.Write((ulong)header.Length);
            writer.Write(crc32(header));
            var startHeaderBytes = startHeader.ToArray();

            output.Position = 0;
            output.Write(SIGNATURE, 0, SIGNATURE.Length);
            output.WriteByte(0);    // format version 0.4
            output.WriteByte(4);
            output.Write(BitConverter.GetBytes(crc32(startHeaderBytes)), 0, 4);
            output.Write(startHeaderBytes, 0, startHeaderBytes.Length);
        }
    }

    // The archive's header (7z property ids): the packed streams, one Deflate folder each, their
    // CRCs, then the files' names, empty streams, times and attributes.
    static byte[] buildHeader(List<Item> items, List<Item> streamItems, List<long> packSizes)
    {
        var h = new MemoryStream();
        h.WriteByte(0x01);                                      // Header
        if (streamItems.Count > 0)
        {
            h.WriteByte(0x04);                                  // MainStreamsInfo
            h.WriteByte(0x06);                                  // PackInfo
            writeNumber(h, 0);
            writeNumber(h, (ulong)packSizes.Count);
            h.WriteByte(0x09);                                  // Size
            foreach (var size in packSizes) writeNumber(h, (ulong)size);
            h.WriteByte(0x00);
            h.WriteByte(0x07);                                  // UnPackInfo
            h.WriteByte(0x0B);                                  // Folder
            writeNumber(h, (ulong)streamItems.Count);
            h.WriteByte(0x00);                                  // not external
            foreach (var item in streamItems)
            {
                writeNumber(h, 1);                              // one coder
                h.WriteByte((byte)DEFLATE_CODER_ID.Length);     // a simple coder, no properties
                h.Write(DEFLATE_CODER_ID, 0, DEFLATE_CODER_ID.Length);
            }
            h.WriteByte(0x0C);                                  // CodersUnPackSize
            foreach (var item in streamItems) writeNumber(h, (ulong)item.Size);
            h.WriteByte(0x00);
            h.WriteByte(0x08);                                  // SubStreamsInfo: one stream a folder
            h.WriteByte(0x0A);                                  // CRC
            h.WriteByte(0x01);                                  // all defined
            foreach (var item in streamItems) h.Write(BitConverter.GetBytes(item.Crc), 0, 4);
            h.WriteByte(0x00);
            h.WriteByte(0x00);
        }

        h.WriteByte(0x05);                                      // FilesInfo
        writeNumber(h, (ulong)items.Count);
        var emptyStream = items.Select(i => !streamItems.Contains(i)).ToList();
        if (emptyStream.Any(e => e))
        {
            writeProperty(h, 0x0E, bitVector(emptyStream));     // EmptyStream
            var emptyFiles = items.Where((i, n) => emptyStream[n]).Select(i => !i.IsFolder).ToList();
            if (emptyFiles.Any(e => e))
                writeProperty(h, 0x0F, bitVector(emptyFiles));  // EmptyFile
        }
        var names = new MemoryStream();
        names.WriteByte(0x00);                                  // not external
        foreach (var item in items)
        {
            var bytes = Encoding.Unicode.GetBytes(item.Name + "\0");
            names.Write(bytes, 0, bytes.Length);
        }
        writeProperty(h, 0x11, names.ToArray());                // Name
        var times = new MemoryStream();
        times.WriteByte(0x01);                                  // all defined
        times.WriteByte(0x00);                                  // not external
        foreach (var item in items) times.Write(BitConverter.GetBytes(item.ModifiedUtc.ToFileTimeUtc()), 0, 8);
        writeProperty(h, 0x14, times.ToArray());                // MTime
        var attributes = new MemoryStream();
        attributes.WriteByte(0x01);
        attributes.WriteByte(0x00);
        foreach (var item in items) attributes.Write(BitConverter.GetBytes(item.IsFolder ? 0x10u : 0x20u), 0, 4);
        writeProperty(h, 0x15, attributes.ToArray());           // WinAttributes: directory / archive
        h.WriteByte(0x00);
        h.WriteByte(0x00);
        return h.ToArray();
    }

    static void writeProperty(Stream s, byte id, byte[] data)
    {
        s.WriteByte(id);
        writeNumber(s, (ulong)data.Length);
        s.Write(data, 0, data.Length);
    }

    static byte[] bitVector(List<bool> bits)
    {
        var bytes = new byte[(bits.Count + 7) / 8];
        for (int i = 0; i < bits.Count; i++)
            if (bits[i]) bytes[i / 8] |= (byte)(0x80 >> (i % 8));
        return bytes;
    }

    // 7z's NUMBER: the count of leading one bits of the first byte is the count of bytes that
    // follow (low bytes first); the first byte's other bits are the value's highest part.
    static void writeNumber(Stream s, ulong value)
    {
        byte first = 0, mask = 0x80;
        int extra;
        for (extra = 0; extra < 8; extra++)
        {
            if (value < (1UL << (7 * (extra + 1))))
            {
                first |= (byte)(value >> (8 * extra));
                break;
            }
            first |= mask;
            mask >>= 1;
        }
        s.WriteByte(first);
        for (; extra > 0; extra--)
        {
            s.WriteByte((byte)value);
            value >>= 8;
        }
    }

    static uint crc32(byte[] data)
    {
        var crc = new Crc32();
        crc.Update(data);
        return (uint)crc.Value;
    }
}
