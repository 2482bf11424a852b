using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Utilities.Security;
using Xunit;

namespace Utilities.Security.Tests
{
    public class EnergieHashTests
    {
        [Fact]
        public void HashKeyValue_HashesProtectedKeyWithoutPaddingOnEveryCall()
        {
            byte[] key = new byte[16];
            Encoding.ASCII.GetBytes("abc", 0, 3, key, 0);
            ProtectedMemory.Protect(key, MemoryProtectionScope.SameProcess);

            // This is the SHA-256 digest of "abc". Passing length 3 leaves the 13 zero padding
            // bytes out.
            const string sha256OfAbc = "BA7816BF8F01CFEA414140DE5DAE2223B00361A396177A9CB410FF61F20015AD";
            Assert.Equal(sha256OfAbc, EnergieHash.HashKeyValue(ref key, 3));
            // A second call on the same buffer must give the same digest, so the key must stay
            // usable between calls.
            Assert.Equal(sha256OfAbc, EnergieHash.HashKeyValue(ref key, 3));
        }

        [Fact]
        public void HashKeyValue_NullArray_ReturnsEmpty()
        {
            byte[] key = null;
            // A null key yields an empty string rather than an exception.
            Assert.Equal(string.Empty, EnergieHash.HashKeyValue(ref key, 3));
        }
    }

    public class OSHashTests
    {
        [Theory]
        [InlineData(OSHash.HashAlgorithm.MD5, "90-01-50-98-3C-D2-4F-B0-D6-96-3F-7D-28-E1-7F-72")]
        [InlineData(OSHash.HashAlgorithm.SHA1, "A9-99-3E-36-47-06-81-6A-BA-3E-25-71-78-50-C2-6C-9C-D0-D8-9D")]
        [InlineData(OSHash.HashAlgorithm.SHA256, "BA-78-16-BF-8F-01-CF-EA-41-41-40-DE-5D-AE-22-23-B0-03-61-A3-96-17-7A-9C-B4-10-FF-61-F2-00-15-AD")]
        [InlineData(OSHash.HashAlgorithm.SHA384, "CB-00-75-3F-45-A3-5E-8B-B5-A0-3D-69-9A-C6-50-07-27-2C-32-AB-0E-DE-D1-63-1A-8B-60-5A-43-FF-5B-ED-80-86-07-2B-A1-E7-CC-23-58-BA-EC-A1-34-C8-25-A7")]
        [InlineData(OSHash.HashAlgorithm.SHA512, "DD-AF-35-A1-93-61-7A-BA-CC-41-73-49-AE-20-41-31-12-E6-FA-4E-89-A9-7E-A2-0A-9E-EE-E6-4B-55-D3-9A-21-92-99-2A-27-4F-C1-A8-36-BA-3C-23-A3-FE-EB-BD-45-4D-44-23-64-3C-E8-0E-2A-9A-C9-4F-A5-4C-A4-9F")]
        public void OSComputeHashFromFile_GivesDigestOfFile(OSHash.HashAlgorithm algo, string expected)
        {
            string file = Path.GetTempFileName();
            try
            {
                // With no encoding given, the file holds just the three bytes of "abc" without a
                // BOM. So the expected values are the standard "abc" digests, in BitConverter's
                // dashed uppercase form.
                File.WriteAllText(file, "abc");
                string sHash = string.Empty;
                OSHash.OSComputeHashFromFile(file, algo, ref sHash);
                Assert.Equal(expected, sHash);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void OSComputeHashFromFile_MissingFile_ThrowsAndLeavesHashEmpty()
        {
            // A non-empty start value proves the output is cleared when the file is missing.
            string sHash = "alter Wert";
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            IOException exc = Assert.Throws<IOException>(() => OSHash.OSComputeHashFromFile(file, OSHash.HashAlgorithm.SHA256, ref sHash));
            // The message must name the missing path.
            Assert.Contains(file, exc.Message);
            Assert.Equal(string.Empty, sHash);
        }

        [Fact]
        public void OSComputeHashFromFile_None_Throws()
        {
            string sHash = string.Empty;
            // None selects no algorithm, so the call must throw instead of returning a hash.
            Assert.Throws<NotImplementedException>(() => OSHash.OSComputeHashFromFile("egal", OSHash.HashAlgorithm.None, ref sHash));
        }
    }
}
