/*
 * Decodes a QR code on a background thread with ZXing. Each StartReadQR overload stores the pixels
 * and dimensions in static fields, then starts a new thread that runs ReadQR. Callers poll
 * GetIsWorking until it turns false and then call GetResult. The result stays empty if nothing was
 * found or decoding threw. All state is static, so a new start replaces the inputs and result of
 * any earlier read.
 */
using Unity.Collections;
using System.Threading;
using UnityEngine;
using ZXing;
 
namespace TALLELOR
{
    public static class QR
    {
        private static IBarcodeReader reader = null;
        private static string result = string.Empty;
        private static bool bIsWorking = false;

        private static byte[] bytePixels;
        private static int width, height;

        private static bool bUseColor32 = false;
        private static Color32[] color32Pixels;

        public static void StartReadQR(Texture2D inputTexture)
        {
            result = string.Empty;
            bIsWorking = true;

            bUseColor32 = false;
            // ReadQR later decodes these raw bytes as RGB24. The buffer is reused as long as the
            // byte length stays the same.
            NativeArray<byte> rawTextureData = inputTexture.GetRawTextureData<byte>();
            if (bytePixels == null || rawTextureData.Length != bytePixels.Length)
            {
                bytePixels = new byte[rawTextureData.Length];
            }
            // Copied into a managed array, so the worker thread reads no texture data.
            rawTextureData.CopyTo(bytePixels);

            width = inputTexture.width;
            height = inputTexture.height;

            Thread thread = new Thread(ReadQR);
            thread.Start();
        }

        public static void StartReadQR(Color32[] pixels, int width, int height)
        {
            result = string.Empty;
            bIsWorking = true;
            QR.width = width;
            QR.height = height;

            // The array is kept by reference, not copied, so the caller must leave it unchanged
            // until GetIsWorking returns false.
            QR.color32Pixels = pixels;
            bUseColor32 = true;

            Thread thread = new Thread(ReadQR);
            thread.Start();
        }

        public static bool GetIsWorking()
        {
            return bIsWorking;
        }

        public static string GetResult()
        {
            return result;
        }

        private static void ReadQR()
        {
            // The reader is created on the worker thread the first time it is needed, then reused
            // for later reads until Cleanup drops it.
            if (reader == null)
            {
                reader = new BarcodeReader();
            }

            try
            {
                Result decodeResult = null;

                if (bUseColor32)
                {
                    decodeResult = reader.Decode(color32Pixels, width, height);
                }
                else
                {
                    decodeResult = reader.Decode(bytePixels, width, height, RGBLuminanceSource.BitmapFormat.RGB24);
                }

                if (decodeResult != null)
                {
                    result = decodeResult.Text;
                }
            }
            catch (System.Exception e)
            {
                Debug.LogWarning("Failed! " + e.Message);
            }

            // Set after the try block, so it turns false whether decoding succeeded, found nothing
            // or threw.
            bIsWorking = false;
        }

        public static void Cleanup()
        {
            // Drops the byte buffer and the reader, then forces a garbage collection; the next
            // StartReadQR creates both again. A read still running keeps them, and clears
            // bIsWorking itself when it ends, so no second read starts beside it.
            if (bIsWorking)
            {
                return;
            }

            bytePixels = null;
            reader = null;
            result = string.Empty;
            bIsWorking = false;
            width = 0;
            height = 0;

            System.GC.Collect();
        }
    }
}
