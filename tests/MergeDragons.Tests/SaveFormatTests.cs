using System.Collections.Generic;
using System.IO;
using BrataRen.Framework.Services.Database;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    public class SaveFormatTests
    {
        [Fact]
        public void BinaryWriterOutputReadsBackThroughBinaryReader()
        {
            var stream = new MemoryStream();
            var writer = new GGBinaryWriter(new BinaryWriter(stream));
            writer.Write(42);
            writer.Write(123456789012L);
            writer.Write(1.5f);
            writer.Write("dragon");
            writer.Write(true);
            writer.Write(new Vector3(1f, 2f, 3f));
            writer.Write(new List<string> { "a", "b" });
            writer.Save(true);

            var reader = new GGBinaryReader(stream.ToArray());
            Assert.Equal(42, reader.Read<int>());
            Assert.Equal(123456789012L, reader.Read<long>());
            Assert.Equal(1.5f, reader.Read<float>());
            Assert.Equal("dragon", reader.Read<string>());
            Assert.True(reader.Read<bool>());
            Assert.Equal(new Vector3(1f, 2f, 3f), reader.Read<Vector3>());
            Assert.Equal(new List<string> { "a", "b" }, reader.ReadList<string>());
        }

        [Fact]
        public void BinaryReaderRefusesATypeItCannotRead()
        {
            var reader = new GGBinaryReader(new byte[8]);
            Assert.Throws<System.NotImplementedException>(() => reader.Read<double>());
        }

        [Fact]
        public void EncryptedFileIsUnreadableAsTextAndReadsBackWithTheKey()
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            const string key = "000102030405060708090a0b0c0d0e0f";
            byte[] iv = new byte[16];

            var writer = new EncryptedLocalWriter(path, key, iv);
            writer.WriteLine("{\"coins\":100}");
            writer.WriteLine("second line");
            writer.Close();

            Assert.DoesNotContain("coins", File.ReadAllText(path));

            var reader = new EncryptedLocalReader(path, key, iv);
            Assert.Equal("{\"coins\":100}", reader.ReadLine());
            Assert.Equal("second line", reader.ReadLine());
            Assert.Null(reader.ReadLine());
            reader.Close();
            File.Delete(path);
        }

        [Fact]
        public void CrypterLeavesBlankValuesUnencrypted()
        {
            var crypter = new Crypter("000102030405060708090a0b0c0d0e0f", new byte[16]);
            Assert.Equal(string.Empty, crypter.encrypt("   "));
            Assert.Equal(string.Empty, crypter.decrypt(null));
        }
    }
}
