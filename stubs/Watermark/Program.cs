/*
 * Stand-in for the vendor's watermark utility (watermark.exe), which 004 CmdTool runs as
 * "watermark.exe -v FILE -V -S SECRET". Its own scheme: a watermarked file ends with "WMK1" and
 * the HMAC-SHA256 of the bytes before it, keyed with the secret.
 *   -s FILE -S SECRET   watermarks FILE (as the product's export would)
 *   -v FILE -S SECRET   checks FILE: exit code 0 when the mark is there and matches, 1 when not
 *   -V                  prints the result
 * Exit code 2: a bad command line or a file that can't be read.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

static class Program
{
    static readonly byte[] MAGIC = Encoding.ASCII.GetBytes("WMK1");

    static int Main(string[] args)
    {
        string sign = null, verify = null, secret = null;
        bool verbose = false;
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "-s": sign = next(args, ref i); break;
                case "-v": verify = next(args, ref i); break;
                case "-S": secret = next(args, ref i); break;
                case "-V": verbose = true; break;
                default: return usage();
            }
        }
        if (secret == null || (sign == null) == (verify == null))
            return usage();

        try
        {
            if (sign != null)
            {
                var data = File.ReadAllBytes(sign);
                File.WriteAllBytes(sign, data.Concat(MAGIC).Concat(mac(secret, data, data.Length)).ToArray());
                return 0;
            }

            var file = File.ReadAllBytes(verify);
            int length = file.Length - MAGIC.Length - 32;
            bool ok = length >= 0 && file.Skip(length).Take(MAGIC.Length).SequenceEqual(MAGIC)
                && file.Skip(length + MAGIC.Length).SequenceEqual(mac(secret, file, length));
            if (verbose)
                Console.WriteLine(ok ? "Watermark OK: " + verify : "Watermark missing or wrong: " + verify);
            return ok ? 0 : 1;
        }
        catch (IOException ex)
        {
            Console.Error.WriteLine(ex.Message);
            return 2;
        }
    }

    static byte[] mac(string secret, byte[] data, int length)
    {
        using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(secret)))
            return hmac.ComputeHash(data, 0, length);
    }

    static string next(string[] args, ref int i)
    {
        return ++i < args.Length ? args[i] : null;
    }

    static int usage()
    {
        Console.Error.WriteLine("usage: watermark (-s FILE | -v FILE [-V]) -S SECRET");
        return 2;
    }
}
