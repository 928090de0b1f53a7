// Stand-in additions for the Part scene, written for this project (see README):
// 1. Prefab files. A placeholder prefab makes children by name and components on request, but it
//    cannot know what the prefab's inspector holds: a renderer's materials, a script's references.
//    Where the project ships Resources/PATH.prefab.json beside a prefab's PATH, Resources.Load
//    applies it to the placeholder: { "child/path": { "ComponentType": { "member": value } } }.
//    A value is a number, a bool, a string, a material name (for a Material), an object path in
//    the prefab (for a GameObject, Transform or component; "" is the prefab's root) or a list.
// 2. Render-texture views. A camera that draws into a texture that a RawImage shows sees the
//    objects of its own prefab: a tapped object that such a camera sees is under the finger for the
//    rays from that camera, while the rays from every other camera meet the RawImage on the screen.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static partial class Resources
    {
        static void ApplyPrefabFile(GameObject prefab, string file)
        {
            if (!File.Exists(file)) return;
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
                foreach (JsonProperty obj in doc.RootElement.EnumerateObject())
                {
                    GameObject go = PrefabObject(prefab, obj.Name);
                    foreach (JsonProperty comp in obj.Value.EnumerateObject())
                    {
                        Type type = typeof(Engine).Assembly.GetTypes().Concat(Engine.ScriptTypes())
                            .First(t => (t.Name == comp.Name || t.FullName == comp.Name) && typeof(Component).IsAssignableFrom(t));
                        Component c = go.GetComponent(type);
                        foreach (JsonProperty member in comp.Value.EnumerateObject())
                            SetMember(c, member.Name, member.Value, prefab);
                    }
                }
        }

        static GameObject PrefabObject(GameObject prefab, string path)
        {
            return path.Length == 0 ? prefab : prefab.transform.Find(path).gameObject;
        }

        static void SetMember(object target, string name, JsonElement value, GameObject prefab)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                FieldInfo f = t.GetField(name, flags);
                if (f != null) { f.SetValue(target, PrefabValue(f.FieldType, value, prefab)); return; }
                PropertyInfo p = t.GetProperty(name, flags);
                if (p != null && p.CanWrite) { p.SetValue(target, PrefabValue(p.PropertyType, value, prefab)); return; }
            }
            throw new ArgumentException(target.GetType().Name + " has no member " + name);
        }

        static object PrefabValue(Type type, JsonElement value, GameObject prefab)
        {
            switch (value.ValueKind)
            {
                case JsonValueKind.Number: return Convert.ChangeType(value.GetDouble(), type);
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                case JsonValueKind.Array:
                    Type element = type.GetElementType();
                    JsonElement[] items = value.EnumerateArray().ToArray();
                    Array array = Array.CreateInstance(element, items.Length);
                    for (int i = 0; i < items.Length; i++) array.SetValue(PrefabValue(element, items[i], prefab), i);
                    return array;
            }
            string s = value.GetString();
            if (type == typeof(Material)) return new Material { name = s };
            if (type == typeof(GameObject)) return PrefabObject(prefab, s);
            if (typeof(Component).IsAssignableFrom(type)) return PrefabObject(prefab, s).GetComponent(type);
            return s;
        }
    }

    public partial class Camera
    {
        /// <summary>What a ray meets of the object under the finger (see 2. above).</summary>
        internal static GameObject UnderFinger(Ray ray, GameObject underFinger)
        {
            if (underFinger == null) return null;
            foreach (Camera cam in allCameras)
            {
                if (cam.targetTexture == null || cam.transform.root != underFinger.transform.root) continue;
                var view = Object.FindObjectsOfType<UI.RawImage>().FirstOrDefault(r => r.texture == cam.targetTexture);
                if (view == null || (ray.origin - cam.transform.position).sqrMagnitude < 1e-6f) return underFinger;
                return view.gameObject;
            }
            return underFinger;
        }
    }
}
