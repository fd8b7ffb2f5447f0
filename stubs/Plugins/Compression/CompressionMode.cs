// Stand-in for Unity.IO.Compression (the gzip port for Unity): the stream direction.
namespace Unity.IO.Compression
{
    public enum CompressionMode
    {
        Decompress,
        Compress
    }
}
