// Stand-in for Android.Graphics.Bitmap from the Android SDK: only what the screenshot share
// calls. The bitmap is blank (black): the device's screen capture is not rebuilt.
// Compress(Png, ...) writes a valid PNG: signature, IHDR (8-bit RGB), one zlib IDAT, IEND.
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace Android.Graphics
{
    public sealed class Bitmap
    {
        // The CRC-32 table of the PNG specification (polynomial 0xEDB88320).
        private static readonly uint[] crcTable = Enumerable.Range(0, 256)
            .Select(n => Enumerable.Range(0, 8).Aggregate((uint)n, (c, _) => (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1))
            .ToArray();
        private readonly int width;
        private readonly int height;

        internal Bitmap(Microsoft.Xna.Framework.Point size) => (width, height) = (size.X, size.Y);

        public sealed class CompressFormat
        {
            public static readonly CompressFormat Png = new CompressFormat();
            private CompressFormat() { }
        }

        // PNG is lossless, so quality is ignored, as on Android.
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            stream.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(header, width);
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
            header[8] = 8;
            header[9] = 2;
            WriteChunk(stream, "IHDR", header);
            var pixels = new MemoryStream();
            using (var zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true))
            {
                // Each row: filter type 0, then 3 bytes per pixel.
                var row = new byte[1 + 3 * width];
                for (int y = 0; y < height; y++)
                {
                    zlib.Write(row);
                }
            }
            WriteChunk(stream, "IDAT", pixels.ToArray());
            WriteChunk(stream, "IEND", Array.Empty<byte>());
            return true;
        }

        private static void WriteChunk(Stream stream, string type, byte[] data)
        {
            var chunk = new byte[12 + data.Length];
            BinaryPrimitives.WriteInt32BigEndian(chunk, data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
            data.CopyTo(chunk, 8);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in chunk.AsSpan(4, 4 + data.Length))
            {
                crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }
            BinaryPrimitives.WriteUInt32BigEndian(chunk.AsSpan(8 + data.Length), crc ^ 0xFFFFFFFF);
            stream.Write(chunk);
        }
    }
}
