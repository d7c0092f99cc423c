/*
 * GetCeVersion reads the 32-bit value at byte offset 16 of a file and maps known values to version
 * labels; any other value gives "Unknown version".
 */
using System;
using System.IO;
using DORLANIA.Sqlce;
using Xunit;

namespace DORLANIA.Tests
{
    public class SqlceTests
    {
        [Theory]
        [InlineData(0x73616261, "2.0")]
        [InlineData(0x2DD714, "3.0")]
        [InlineData(0x357B9D, "3.5")]
        [InlineData(0x357DD9, "3.5 Sp1")]
        [InlineData(42, "Unknown version")]
        public void GetCeVersionReadsTheInt32AtOffset16(int signature, string version)
        {
            // The 32-byte header is all zeros except the signature, written at offset 16 in the
            // machine's byte order.
            byte[] header = new byte[32];
            BitConverter.GetBytes(signature).CopyTo(header, 16);
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, header);
            Assert.Equal(version, UndocumentedFunctions.GetCeVersion(path));
        }
    }
}
