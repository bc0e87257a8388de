/*
 * Turns byte arrays into raw Deflate data and back, with no gzip or zlib header, entirely in
 * memory. Decompression wraps the input in a stream and drains it through ReadAllBytesFromStream.
 */
using System.IO;
using System.IO.Compression;

namespace Privolix.Framework
{
    public static class PrivolixCompression
    {
        /// <summary>
        /// Chunk size for each read while draining a decompressing stream.
        /// </summary>
        private const int INT_MaxBuffer = 1024;

        public static byte[] DecompressBytes(byte[] bytesIn)
        {
            using (MemoryStream msIn = new MemoryStream(bytesIn))
            {
                using (DeflateStream ds = new DeflateStream(msIn, CompressionMode.Decompress))
                {
                    return ReadAllBytesFromStream(ds);
                }
            }
        }

        public static byte[] CompressBytes(byte[] bytesIn)
        {
            using (MemoryStream msIn = new MemoryStream())
            {
                // The true argument leaves msIn open when the Deflate stream is closed, so its
                // bytes can still be read afterwards.
                DeflateStream ds = new DeflateStream(msIn, CompressionMode.Compress, true);

                ds.Write(bytesIn, 0, bytesIn.Length);
                // Closing writes out the final compressed block; calling ToArray before this would
                // return truncated data.
                ds.Close();

                return msIn.ToArray();
            }
        }

        private static byte[] ReadAllBytesFromStream(Stream stream)
        {
            int intReadTotal;

            using (MemoryStream ms = new MemoryStream())
            {
                intReadTotal = 0;
                int intRead = 0;
                byte[] bFromStream = new byte[INT_MaxBuffer];
                while (true)
                {
                    // Read may return fewer bytes than asked, so only intRead bytes are copied;
                    // zero marks end of stream.
                    intRead = stream.Read(bFromStream, 0, INT_MaxBuffer);
                    if (intRead == 0)
                    {
                        return ms.ToArray();
                    }
                    ms.Write(bFromStream, 0, intRead);
                    intReadTotal += intRead;
                }
            }
        }
    }

}
