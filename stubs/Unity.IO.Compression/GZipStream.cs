// Stand-in for Unity.IO.Compression (the GZip library shipped for Unity): hands on to
// System.IO.Compression, which writes and reads the same gzip format.
using System.IO;

namespace Unity.IO.Compression
{
    public enum CompressionMode { Decompress = 0, Compress = 1 }

    public class GZipStream : System.IO.Compression.GZipStream
    {
        public GZipStream(Stream stream, CompressionMode mode) : base(stream, (System.IO.Compression.CompressionMode)(int)mode) { }
        public GZipStream(Stream stream, CompressionMode mode, bool leaveOpen) : base(stream, (System.IO.Compression.CompressionMode)(int)mode, leaveOpen) { }
    }
}
