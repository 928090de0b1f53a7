// Stand-in of the engine's camera texture, written for this project: the one camera films the
// picture file that the setting ENGINE_WEBCAM_IMAGE names (a PNG, decoded with StbImageSharp when
// Play starts the camera). With no setting, or a file that is not a picture, the camera has no
// picture: it plays, 16 x 16 and black, as the engine's does before its first frame. Pixels are
// kept as the engine keeps a texture's, rows from the bottom up.
using System;
using System.IO;
using StbImageSharp;

namespace UnityEngine
{
    public struct WebCamDevice
    {
        public string name { get; internal set; }
        public bool isFrontFacing { get; internal set; }
    }

    public partial class WebCamTexture : Texture
    {
        Color32[] pixels = new Color32[16 * 16];
        bool playing;

        public static WebCamDevice[] devices { get { return new[] { new WebCamDevice { name = "Camera" } }; } }

        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight) { width = 16; height = 16; }

        public bool isPlaying { get { return playing; } }
        public bool videoVerticallyMirrored { get { return false; } }
        public int videoRotationAngle { get { return 0; } }

        public void Play()
        {
            playing = true;
            string file = Environment.GetEnvironmentVariable("ENGINE_WEBCAM_IMAGE");
            if (string.IsNullOrEmpty(file)) return;
            ImageResult image;
            try { image = ImageResult.FromMemory(File.ReadAllBytes(file), ColorComponents.RedGreenBlueAlpha); }
            catch (Exception e)
            {
                // As the engine does with a camera it cannot open: one error, and the blank picture.
                Debug.LogError("Could not start the camera: " + file + ": " + e.Message);
                return;
            }
            width = image.Width;
            height = image.Height;
            pixels = new Color32[width * height];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int i = ((height - 1 - y) * width + x) * 4;
                    pixels[y * width + x] = new Color32 { r = image.Data[i], g = image.Data[i + 1], b = image.Data[i + 2], a = image.Data[i + 3] };
                }
        }

        public void Stop() { playing = false; }

        public Color32[] GetPixels32(Color32[] colors)
        {
            Array.Copy(pixels, colors, Math.Min(pixels.Length, colors.Length));
            return colors;
        }
    }
}
