// Stand-in for the game's REST server (in-memory, loopback only): the blank picture served for
// story images, built in code (1x1 transparent RGBA PNG with its CRCs computed here).
using System.IO.Compression;
using System.Text;

namespace StandIn.Server;

internal static class Png
{
    private static readonly uint[] CrcTable = BuildCrcTable();

    /// <summary>A valid 1x1 fully transparent PNG.</summary>
    public static readonly byte[] Blank = Build(1, 1);

    private static uint[] BuildCrcTable()
    {
        var table = new uint[256];
        for (uint n = 0; n < 256; n++)
        {
            uint c = n;
            for (int k = 0; k < 8; k++)
                c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
            table[n] = c;
        }
        return table;
    }

    private static uint Crc32(byte[] data, int offset, int count)
    {
        uint c = 0xFFFFFFFFu;
        for (int i = offset; i < offset + count; i++)
            c = CrcTable[(c ^ data[i]) & 0xFF] ^ (c >> 8);
        return c ^ 0xFFFFFFFFu;
    }

    private static void WriteBigEndian(Stream s, uint v)
    {
        s.WriteByte((byte)(v >> 24));
        s.WriteByte((byte)(v >> 16));
        s.WriteByte((byte)(v >> 8));
        s.WriteByte((byte)v);
    }

    private static void WriteChunk(Stream s, string type, byte[] data)
    {
        WriteBigEndian(s, (uint)data.Length);
        var typeAndData = new byte[4 + data.Length];
        Encoding.ASCII.GetBytes(type, 0, 4, typeAndData, 0);
        Buffer.BlockCopy(data, 0, typeAndData, 4, data.Length);
        s.Write(typeAndData, 0, typeAndData.Length);
        WriteBigEndian(s, Crc32(typeAndData, 0, typeAndData.Length));
    }

    private static byte[] Build(int width, int height)
    {
        using var png = new MemoryStream();
        png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });

        using (var ihdr = new MemoryStream())
        {
            WriteBigEndian(ihdr, (uint)width);
            WriteBigEndian(ihdr, (uint)height);
            ihdr.WriteByte(8); // bit depth
            ihdr.WriteByte(6); // colour type RGBA
            ihdr.WriteByte(0); // compression
            ihdr.WriteByte(0); // filter
            ihdr.WriteByte(0); // interlace
            WriteChunk(png, "IHDR", ihdr.ToArray());
        }

        // Each scanline: filter byte 0 then width RGBA pixels, all zero (transparent black).
        var raw = new byte[height * (1 + width * 4)];
        using (var compressed = new MemoryStream())
        {
            using (var z = new ZLibStream(compressed, CompressionLevel.Optimal, leaveOpen: true))
                z.Write(raw, 0, raw.Length);
            WriteChunk(png, "IDAT", compressed.ToArray());
        }

        WriteChunk(png, "IEND", Array.Empty<byte>());
        return png.ToArray();
    }
}
