// Stand-in of the engine's UnityEngine.Rendering and Unity.Collections namespaces, written for this
// project from its callers: AutoMobileShaderSwitch names the rendering namespace and uses none of
// its members; QR reads a texture's raw bytes as a NativeArray<byte> (Length, CopyTo).
using System;
using System.Runtime.InteropServices;
using Unity.Collections;

namespace UnityEngine.Rendering
{
    // The namespace holds no member that the scripts call; this type only makes it exist.
    static class RenderingNamespace { }
}

namespace Unity.Collections
{
    /// <summary>A block of values handed out by the engine; here a plain managed array.</summary>
    public struct NativeArray<T> where T : struct
    {
        readonly T[] items;
        internal NativeArray(T[] items) { this.items = items; }
        public int Length { get { return items.Length; } }
        public void CopyTo(T[] array) { Array.Copy(items, array, items.Length); }
    }
}

namespace UnityEngine
{
    public partial class Texture2D
    {
        /// <summary>The bytes of GetRawTextureData(), read as values of T.</summary>
        public NativeArray<T> GetRawTextureData<T>() where T : struct
        {
            return new NativeArray<T>(MemoryMarshal.Cast<byte, T>(GetRawTextureData()).ToArray());
        }
    }
}
