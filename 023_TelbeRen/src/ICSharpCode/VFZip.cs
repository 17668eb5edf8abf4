using System.IO;
using System.IO.Compression;

namespace ICSharpCode
{
    /// <summary>
    /// Compresses table data and images for the database (deflate format). Callers hand in streams
    /// that were written but not rewound and read the results with GetBuffer, so the whole content
    /// is taken whatever the position, and bytes after the compressed data's end are ignored.
    /// </summary>
    public static class VFZip
    {
        public static MemoryStream CompressStream(MemoryStream input)
        {
            byte[] data = input.ToArray();
            MemoryStream output = new MemoryStream();
            using (DeflateStream zip = new DeflateStream(output, CompressionMode.Compress, true))
            {
                zip.Write(data, 0, data.Length);
            }
            output.Seek(0, SeekOrigin.Begin);
            return output;
        }

        public static MemoryStream DecompressStream(MemoryStream input)
        {
            MemoryStream output = new MemoryStream();
            using (DeflateStream zip = new DeflateStream(new MemoryStream(input.ToArray()), CompressionMode.Decompress))
            {
                zip.CopyTo(output);
            }
            output.Seek(0, SeekOrigin.Begin);
            return output;
        }
    }
}
