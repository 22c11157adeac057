// Stand-in for UnityEngine.Resources: text files, prefab descriptions and blank placeholder art from EngineLoop.ResourcesRoot.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        private static readonly string[] s_TextExtensions = { ".json", ".txt", ".lua", ".bytes" };

        /// <summary>
        /// A TextAsset from the file with the path plus .json, .txt, .lua or .bytes (null when missing); a
        /// GameObject from the path's .prefab description or else a placeholder prefab; any other asset
        /// type as a blank object named after the path. Assets are cached per path.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = systemTypeInstance.FullName + ":" + path;
            if (!s_Cache.TryGetValue(key, out Object asset) || asset == null)
            {
                string name = path.Substring(path.LastIndexOf('/') + 1);
                if (systemTypeInstance == typeof(TextAsset))
                {
                    asset = LoadText(path, name);
                }
                else if (systemTypeInstance == typeof(GameObject) || systemTypeInstance == typeof(Object))
                {
                    asset = (Object)LoadText(path, name) ?? LoadPrefab(path, name);
                }
                else
                {
                    asset = (Object)Activator.CreateInstance(systemTypeInstance, true);
                    asset.name = name;
                }
                s_Cache[key] = asset;
            }
            return asset;
        }

        public static ResourceRequest LoadAsync(string path, Type type) { return new ResourceRequest(path, type); }

        /// <summary>Drops the cached assets (on the next frame), so later loads read the files again.</summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { m_Finish = s_Cache.Clear }; }

        private static TextAsset LoadText(string path, string name)
        {
            List<string> files = new List<string>();
            if (path.EndsWith(".lua", StringComparison.Ordinal))
            {
                files.Add(path);
            }
            foreach (string extension in s_TextExtensions)
            {
                files.Add(path + extension);
            }
            foreach (string file in files)
            {
                string full = Path.Combine(EngineLoop.ResourcesRoot, file);
                if (File.Exists(full))
                {
                    return new TextAsset(name, File.ReadAllBytes(full));
                }
            }
            return null;
        }

        /// <summary>The prefab built from its description file, kept out of the scene; without one, a placeholder prefab.</summary>
        private static GameObject LoadPrefab(string path, string name)
        {
            string file = Path.Combine(EngineLoop.ResourcesRoot, path + ".prefab");
            if (!File.Exists(file))
            {
                GameObject placeholder = new GameObject(name, true);
                placeholder.isPlaceholder = true;
                return placeholder;
            }
            using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(file)))
            {
                return Build(document.RootElement, null);
            }
        }

        /// <summary>
        /// Builds a described node: {"name", "active", "placeholder", "components":[{"type", members...}], "children":[...]}.
        /// </summary>
        private static GameObject Build(JsonElement node, Transform parent)
        {
            GameObject go = new GameObject(node.TryGetProperty("name", out JsonElement n) ? n.GetString() : "GameObject", true);
            go.isPlaceholder = node.TryGetProperty("placeholder", out JsonElement p) ? p.GetBoolean() : parent != null && parent.gameObject.isPlaceholder;
            go.m_ActiveSelf = !node.TryGetProperty("active", out JsonElement a) || a.GetBoolean();
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            if (node.TryGetProperty("components", out JsonElement components))
            {
                foreach (JsonElement description in components.EnumerateArray())
                {
                    Type type = EngineLoop.FindType(description.GetProperty("type").GetString());
                    Component c = type == go.transform.GetType() ? go.transform : go.AddComponent(type);
                    foreach (JsonProperty member in description.EnumerateObject())
                    {
                        if (member.Name != "type")
                        {
                            SetMember(c, member.Name, member.Value);
                        }
                    }
                }
            }
            if (node.TryGetProperty("children", out JsonElement children))
            {
                foreach (JsonElement child in children.EnumerateArray())
                {
                    Build(child, go.transform);
                }
            }
            return go;
        }

        /// <summary>Sets a public field or property from a string, number, bool or [x,y,z] value; a component from a path.</summary>
        private static void SetMember(Component c, string name, JsonElement value)
        {
            FieldInfo field = c.GetType().GetField(name);
            PropertyInfo property = field == null ? c.GetType().GetProperty(name) : null;
            Type type = field?.FieldType ?? property.PropertyType;
            object converted;
            if (value.ValueKind == JsonValueKind.Array)
            {
                float[] v = Array.ConvertAll(new List<JsonElement>(value.EnumerateArray()).ToArray(), e => e.GetSingle());
                converted = type == typeof(Vector2) ? (object)new Vector2(v[0], v[1]) : new Vector3(v[0], v[1], v[2]);
            }
            else if (value.ValueKind == JsonValueKind.String && typeof(Component).IsAssignableFrom(type))
            {
                // A component member names the described object holding it by its path from the prefab's root.
                Transform root = c.transform;
                while (root.parent != null)
                {
                    root = root.parent;
                }
                converted = root.Find(value.GetString()).GetComponent(type);
            }
            else if (value.ValueKind == JsonValueKind.String)
            {
                converted = type.IsEnum ? Enum.Parse(type, value.GetString()) : value.GetString();
            }
            else if (value.ValueKind == JsonValueKind.Number)
            {
                converted = type.IsEnum ? Enum.ToObject(type, value.GetInt32()) : Convert.ChangeType(value.GetDouble(), type);
            }
            else
            {
                converted = value.GetBoolean();
            }
            if (field != null)
            {
                field.SetValue(c, converted);
            }
            else
            {
                property.SetValue(c, converted);
            }
        }
    }
}
