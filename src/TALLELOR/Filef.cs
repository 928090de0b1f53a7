/*
 * Builds textures and JSON objects from raw bytes and reads assets from packed bundle files in the
 * data folder. Bundle readers are opened on first request and cached by name in a static
 * dictionary, so later asset reads from that bundle reuse the same Reader.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using static Lorvora.Assets.Bundle;
using Zalrarix;

using UnityEngine;
using UnityEngine.Networking;

namespace TALLELOR
{
    public class Filef
    {
        /// <summary>
        /// Cache shared by all callers. Entries leave it only through RemoveBundleIfExists.
        /// </summary>
        static Dictionary<string, Reader> bundles = new Dictionary<string, Reader>();

        public static Texture2D LoadStreamingTexture(string location, bool bTransparent = true)
        {
            return TextureFromBytes(Zalrarix.Filef.LoadFileFromStreamingAssetsAsBytes(location), bTransparent);
        }

        public static Texture2D TextureFromBytes(byte[] bytes, bool bTransparent = true, bool bAddDilation = true)
        {
            // Null or empty input yields null rather than an empty 1x1 texture.
            if (bytes == null || bytes.Length == 0)
            {
                return null;
            }

            TextureFormat format = TextureFormat.ARGB32;

            if (!bTransparent)
            {
                format = TextureFormat.RGB24;
            }

            // The 1x1 size is only a starting point: LoadImage replaces the size and pixels with
            // the decoded image. Mipmaps are requested for trilinear filtering.
            Texture2D texture = new Texture2D(1, 1, format, true);
            texture.wrapMode = TextureWrapMode.Clamp;
            texture.filterMode = FilterMode.Trilinear;
            texture.anisoLevel = 16;
            texture.LoadImage(bytes);
            texture.Apply();

            return texture;
        }

        public static T JsonFromBytes<T>(byte[] bytes)
        {
            try
            {
                // Any exception, for example from null bytes or malformed JSON, returns
                // default(T), which is null for class types.
                return JsonUtility.FromJson<T>(Encoding.UTF8.GetString(bytes));
            }
            catch
            {
                return default(T);
            }
        }

        public static Lorvora.Assets.Bundle.Reader GetBundle(string bundleName)
        {
            string localPath = Zalrarix.Filef.GetDataUrl(bundleName, false);
            Reader bundle = null;
            bundles.TryGetValue(bundleName, out bundle);

            // A bundle is opened only when it is not cached and its file exists. Otherwise the
            // result is null and nothing is cached.
            if (bundle == null && File.Exists(localPath))
            {
                bundle = new Reader(localPath);
                bundles.Add(bundleName, bundle);
            }
            return bundle;
        }

        public static byte[] GetBundleAsset(string bundleName, string assetPath)
        {           
            byte[] bytes = null;
            Reader bundle = GetBundle(bundleName);

            if (bundle != null)
            {
                bytes = bundle.GetAsset(assetPath);
            }

            return bytes;
        }

        public static bool IsBundleLoaded(string bundleName)
        {
            // Checks only the cache, not the disk. BundleExists is the one that checks the disk.
            return bundles.ContainsKey(bundleName);
        }

        public static bool BundleExists(string bundleName)
        {
            string localPath = Zalrarix.Filef.GetDataUrl(bundleName, false);
            return File.Exists(localPath);
        }

        public static void RemoveBundleIfExists(string bundleName)
        {
            // Drops the cached reader only while the bundle file is still present on disk.
            if (BundleExists(bundleName))
            {
                bundles.Remove(bundleName);
            }
        }

        public static string GetCommandLineArgument(string name) {
            // Always returns null. HasCommandLineArgument below always returns false.
            return null;
        }

        public static bool HasCommandLineArgument(string name) {
            return false;
        }
    }
}
