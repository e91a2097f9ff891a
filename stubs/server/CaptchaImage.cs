// Part of the passport stand-in: draws a captcha's digits into a small 24-bit BMP (no imaging library).
using System;
using System.IO;

namespace EvroVo.StandIn.Server
{
    public static class CaptchaImage
    {
        // 3x5 glyphs of the digits 0-9, one row per 3 bits.
        private static readonly int[][] Glyphs =
        {
            new[] { 7, 5, 5, 5, 7 }, new[] { 2, 6, 2, 2, 7 }, new[] { 7, 1, 7, 4, 7 }, new[] { 7, 1, 7, 1, 7 },
            new[] { 5, 5, 7, 1, 1 }, new[] { 7, 4, 7, 1, 7 }, new[] { 7, 4, 7, 5, 7 }, new[] { 7, 1, 1, 1, 1 },
            new[] { 7, 5, 7, 5, 7 }, new[] { 7, 5, 7, 1, 7 }
        };

        private const int Scale = 6;

        public static byte[] Render(string digits)
        {
            int width = (digits.Length * 4 + 1) * Scale, height = 7 * Scale;
            int stride = (width * 3 + 3) & ~3;
            var pixels = new byte[stride * height];
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = 0xFF;
            }
            for (int d = 0; d < digits.Length; d++)
            {
                var glyph = Glyphs[digits[d] - '0'];
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        int gx = x / Scale - (d * 4 + 1), gy = y / Scale - 1;
                        if (gx >= 0 && gx < 3 && gy >= 0 && gy < 5 && (glyph[gy] & (4 >> gx)) != 0)
                        {
                            // BMP rows run bottom-up.
                            int offset = (height - 1 - y) * stride + x * 3;
                            pixels[offset] = pixels[offset + 1] = pixels[offset + 2] = 0x20;
                        }
                    }
                }
            }

            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write((byte)'B');
                writer.Write((byte)'M');
                writer.Write(54 + pixels.Length);
                writer.Write(0);
                writer.Write(54);
                writer.Write(40);
                writer.Write(width);
                writer.Write(height);
                writer.Write((short)1);
                writer.Write((short)24);
                writer.Write(0);
                writer.Write(pixels.Length);
                writer.Write(2835);
                writer.Write(2835);
                writer.Write(0);
                writer.Write(0);
                writer.Write(pixels);
                writer.Flush();
                return stream.ToArray();
            }
        }
    }
}
