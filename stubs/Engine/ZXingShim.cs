// Stand-in of the engine-only forms of the ZXing barcode reader (the form made for the engine's
// textures), written for this project: BarcodeReader and Decode(Color32[], width, height) hand on
// to the ZXing.Net package's generic reader, which does the decoding.
using UnityEngine;

namespace ZXing
{
    public partial class BarcodeReader : BarcodeReaderGeneric, IBarcodeReader { }

    public static partial class BarcodeReaderExtensions
    {
        /// <summary>Decodes the engine's pixels (rows from the bottom up) as the upright picture they are.</summary>
        public static Result Decode(this IBarcodeReader reader, Color32[] rawColor32, int width, int height)
        {
            var bytes = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Color32 c = rawColor32[(height - 1 - y) * width + x];
                    int i = (y * width + x) * 4;
                    bytes[i] = c.r; bytes[i + 1] = c.g; bytes[i + 2] = c.b; bytes[i + 3] = c.a;
                }
            return reader.Decode(bytes, width, height, RGBLuminanceSource.BitmapFormat.RGBA32);
        }
    }
}
