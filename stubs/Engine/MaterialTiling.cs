// Stand-in of the engine's material texture tiling (Material.mainTextureOffset and
// mainTextureScale), written for this project: kept with the material's other properties, so a
// copied material keeps them too.
namespace UnityEngine
{
    public partial class Material
    {
        public Vector2 mainTextureOffset
        {
            get { return props.TryGetValue("_MainTex_Offset", out object v) ? (Vector2)v : Vector2.zero; }
            set { props["_MainTex_Offset"] = value; }
        }
        public Vector2 mainTextureScale
        {
            get { return props.TryGetValue("_MainTex_Scale", out object v) ? (Vector2)v : Vector2.one; }
            set { props["_MainTex_Scale"] = value; }
        }
    }
}
