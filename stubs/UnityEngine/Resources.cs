// Stand-in for Unity's Resources: an asset is the file Resources/<name>.json beside the built
// library, read into a new ScriptableObject by field name. Art and sound named in it become blank
// placeholders of that name.
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Assets come from Resources/&lt;path&gt;.json beside the built library rather than from
    /// packed game assets. Only serialized fields of a new ScriptableObject are filled, so asking
    /// for any type that is not a ScriptableObject fails the cast, where Unity can load textures,
    /// prefabs and other assets.
    /// </summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        /// <summary>Null when there is no such asset.</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            string file = Path.Combine(Path.GetDirectoryName(typeof(Resources).Assembly.Location), "Resources", path + ".json");
            if (!File.Exists(file)) return null;
            ScriptableObject asset = ScriptableObject.CreateInstance(systemTypeInstance);
            asset.name = path;
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
            {
                Fill(asset, doc.RootElement);
            }
            return asset;
        }

        static void Fill(object target, JsonElement json)
        {
            for (Type t = target.GetType(); t != null && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    JsonElement value;
                    if (Engine.IsSerialized(f) && json.TryGetProperty(f.Name, out value)) f.SetValue(target, Read(f.FieldType, value));
                }
            }
        }

        static object Read(Type t, JsonElement e)
        {
            if (e.ValueKind == JsonValueKind.Null) return null;
            if (t == typeof(string)) return e.GetString();
            if (t == typeof(int)) return e.GetInt32();
            if (t == typeof(float)) return e.GetSingle();
            if (t == typeof(bool)) return e.GetBoolean();
            if (t.IsEnum) return Enum.Parse(t, e.GetString());
            if (t == typeof(GameObject))
            {
                GameObject placeholder = new GameObject(e.GetString());
                placeholder.transform.SetParent(Engine.Prefabs.transform, false);
                return placeholder;
            }
            if (t == typeof(Sprite)) return new Sprite { name = e.GetString() };
            if (t == typeof(Texture2D)) return new Texture2D(1, 1) { name = e.GetString() };
            if (t == typeof(AudioClip)) return AudioClip.Create(e.GetString(), 22050, 1, 44100, false);
            if (t.IsArray || t.IsGenericType)
            {
                Type item = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                ArrayList items = new ArrayList();
                foreach (JsonElement element in e.EnumerateArray()) items.Add(Read(item, element));
                if (t.IsArray) return items.ToArray(item);
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object o in items) list.Add(o);
                return list;
            }
            object result = Activator.CreateInstance(t, true);
            Fill(result, e);
            return result;
        }
    }
}
