// PNG reading and writing for Texture2D.LoadImage / EncodeToPNG: 8-bit grey, grey+alpha, RGB,
// RGBA and palette images, non-interlaced; written as RGBA.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    internal static class Png
    {
        private static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        /// <summary>Rows bottom-up, as Texture2D keeps them.</summary>
        public static Color32[] Decode(byte[] data, out int width, out int height)
        {
            for (int i = 0; i < 8; i++)
                if (data.Length < 8 || data[i] != Signature[i]) throw new ArgumentException("Not a PNG image");
            width = height = 0;
            int depth = 0, colorType = 0, interlace = 0;
            byte[] palette = null, alpha = null;
            var idat = new MemoryStream();
            int pos = 8;
            while (pos + 8 <= data.Length)
            {
                int len = ReadInt(data, pos);
                string type = Encoding.ASCII.GetString(data, pos + 4, 4);
                int body = pos + 8;
                switch (type)
                {
                    case "IHDR":
                        width = ReadInt(data, body);
                        height = ReadInt(data, body + 4);
                        depth = data[body + 8];
                        colorType = data[body + 9];
                        interlace = data[body + 12];
                        break;
                    case "PLTE": palette = data.AsSpan(body, len).ToArray(); break;
                    case "tRNS": alpha = data.AsSpan(body, len).ToArray(); break;
                    case "IDAT": idat.Write(data, body, len); break;
                }
                pos = body + len + 4;
                if (type == "IEND") break;
            }
            // Unity also reads 16-bit, interlaced and below-8-bit PNG images; this stub throws
            // NotSupportedException for all of them.
            if (depth != 8 || interlace != 0) throw new NotSupportedException("Only 8-bit, non-interlaced PNG images are read");
            int channels = colorType switch { 0 => 1, 2 => 3, 3 => 1, 4 => 2, 6 => 4, _ => throw new NotSupportedException("PNG color type") };
            int stride = width * channels;
            byte[] raw;
            idat.Position = 0;
            using (var z = new ZLibStream(idat, CompressionMode.Decompress))
            using (var o = new MemoryStream())
            {
                z.CopyTo(o);
                raw = o.ToArray();
            }
            byte[] prev = new byte[stride], cur = new byte[stride];
            var pixels = new Color32[width * height];
            for (int y = 0; y < height; y++)
            {
                int filter = raw[y * (stride + 1)];
                Array.Copy(raw, y * (stride + 1) + 1, cur, 0, stride);
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= channels ? cur[i - channels] : 0, b = prev[i], c = i >= channels ? prev[i - channels] : 0;
                    int add = filter switch { 1 => a, 2 => b, 3 => (a + b) / 2, 4 => Paeth(a, b, c), _ => 0 };
                    cur[i] = (byte)(cur[i] + add);
                }
                int row = (height - 1 - y) * width;
                for (int x = 0; x < width; x++)
                {
                    int i = x * channels;
                    pixels[row + x] = colorType switch
                    {
                        0 => new Color32(cur[i], cur[i], cur[i], 255),
                        2 => new Color32(cur[i], cur[i + 1], cur[i + 2], 255),
                        3 => new Color32(palette[cur[i] * 3], palette[cur[i] * 3 + 1], palette[cur[i] * 3 + 2],
                            alpha != null && cur[i] < alpha.Length ? alpha[cur[i]] : (byte)255),
                        4 => new Color32(cur[i], cur[i], cur[i], cur[i + 1]),
                        _ => new Color32(cur[i], cur[i + 1], cur[i + 2], cur[i + 3]),
                    };
                }
                (prev, cur) = (cur, prev);
            }
            return pixels;
        }

        public static byte[] Encode(Color32[] pixels, int width, int height)
        {
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    Color32 p = pixels[y * width + x];
                    raw.WriteByte(p.r); raw.WriteByte(p.g); raw.WriteByte(p.b); raw.WriteByte(p.a);
                }
            }
            var packed = new MemoryStream();
            using (var z = new ZLibStream(packed, CompressionLevel.Optimal, true)) raw.WriteTo(z);
            var png = new MemoryStream();
            png.Write(Signature);
            var ihdr = new byte[13];
            WriteInt(ihdr, 0, width);
            WriteInt(ihdr, 4, height);
            ihdr[8] = 8;
            ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", packed.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static int Paeth(int a, int b, int c)
        {
            int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
        }

        private static int ReadInt(byte[] d, int i) => d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3];

        private static void WriteInt(byte[] d, int i, int v)
        {
            d[i] = (byte)(v >> 24); d[i + 1] = (byte)(v >> 16); d[i + 2] = (byte)(v >> 8); d[i + 3] = (byte)v;
        }

        private static void Chunk(Stream s, string type, byte[] body)
        {
            var head = new byte[8];
            WriteInt(head, 0, body.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            s.Write(head);
            s.Write(body);
            var crc = new byte[4];
            WriteInt(crc, 0, (int)Crc(head.AsSpan(4, 4).ToArray(), body));
            s.Write(crc);
        }

        private static uint Crc(byte[] type, byte[] body)
        {
            uint c = 0xffffffff;
            foreach (byte[] part in new[] { type, body })
            foreach (byte b in part)
            {
                c ^= b;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xedb88320 ^ (c >> 1) : c >> 1;
            }
            return c ^ 0xffffffff;
        }
    }
}
