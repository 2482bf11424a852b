using System;
using System.Security.Cryptography;
using System.Text;
using Utilities.Security;

namespace Example
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("Aufruf: Example.exe <Schlüssel> <Datei> [MD5|SHA1|SHA256|SHA384|SHA512]");
                return 1;
            }

            // Schlüssel in ganze 16-Byte-Blöcke schreiben und im Speicher schützen
            byte[] key = new byte[(args[0].Length / 16 + 1) * 16];
            Encoding.ASCII.GetBytes(args[0], 0, args[0].Length, key, 0);
            // ProtectedMemory.Protect needs a multiple of 16 bytes, hence the buffer size above,
            // which always adds a spare block: 5 characters give 16 bytes, 16 give 32.
            ProtectedMemory.Protect(key, MemoryProtectionScope.SameProcess);
            // Passing the real length keeps the zero padding out of the hash.
            Console.WriteLine(EnergieHash.HashKeyValue(ref key, args[0].Length));

            // Hash-Wert der Datei, ohne Angabe SHA256
            OSHash.HashAlgorithm algo = args.Length > 2
                ? (OSHash.HashAlgorithm)Enum.Parse(typeof(OSHash.HashAlgorithm), args[2], true)
                : OSHash.HashAlgorithm.SHA256;
            string sHash = string.Empty;
            OSHash.OSComputeHashFromFile(args[1], algo, ref sHash);
            Console.WriteLine(sHash);
            return 0;
        }
    }
}
