// Stand-in for Unity's Texture2D: a blank (white) RGB image; EncodeToJPG gives real JPEG bytes,
// handed on to the BitMiracle.LibJpeg.NET package.
using System.IO;
using BitMiracle.LibJpeg;

namespace UnityEngine
{
    public class Texture2D : Object
    {
        private readonly byte[] _pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            // Three bytes per pixel with no alpha channel or mipmaps, unlike Unity's default new
            // Texture2D, which is RGBA32 with mipmaps.
            _pixels = new byte[width * height * 3];
            for (int i = 0; i < _pixels.Length; i++)
            {
                _pixels[i] = 255;
            }
        }

        public int width { get; }
        public int height { get; }

        public byte[] EncodeToJPG(int quality = 75)
        {
            var rows = new SampleRow[height];
            for (int y = 0; y < height; y++)
            {
                var row = new byte[width * 3];
                System.Array.Copy(_pixels, y * width * 3, row, 0, row.Length);
                rows[y] = new SampleRow(row, width, 8, 3);
            }
            using (var image = new JpegImage(rows, Colorspace.RGB))
            using (var output = new MemoryStream())
            {
                image.WriteJpeg(output, new CompressionParameters { Quality = quality });
                return output.ToArray();
            }
        }
    }
}
