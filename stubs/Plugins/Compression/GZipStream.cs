// Stand-in for Unity.IO.Compression (the gzip port for Unity): real gzip, handed on to System.IO.Compression.
using System.IO;

namespace Unity.IO.Compression
{
    public class GZipStream : System.IO.Compression.GZipStream
    {
        public GZipStream(Stream stream, CompressionMode mode)
            : base(stream, mode == CompressionMode.Compress
                ? System.IO.Compression.CompressionMode.Compress
                : System.IO.Compression.CompressionMode.Decompress)
        {
        }
    }
}
