// Stand-in for Unity's API: Resources, TextAsset, placeholder assets and a JSON prefab loader.
//
// Prefabs are files "<Resources.RootPath>/<path>.prefab.json" (comments and trailing commas allowed):
// { "name": "Loader", "active": true, "layer": 5, "tag": "Untagged",          (all optional; name defaults to the file name)
//   "position": [0,0,0], "rotation": [0,90,0], "scale": [1,1,1],             (local; rotation in Euler degrees)
//   "components": [ { "type": "LoaderScreen", "enabled": true, "fields": { ... } } ],
//   "children": [ { "name": "Panel", "components": [ ... ], "children": [ ... ] } ] }
// "type" is a simple or full type name. "fields" sets fields (any visibility, base classes too) or else writable
// properties by name. Values: numbers, strings, bools, enums (name or number), arrays for Vector2/3/4, Quaternion
// (Euler), Color ([r,g,b(,a)] or "#RRGGBB"); {"ref": "Panel/Title", "component": "Type"} for an object in this
// prefab (path from the root, "" = root); {"prefab": "Ui/Item"} for another prefab; {"asset": "Materials/Wall"} for a
// placeholder asset; arrays / List<T> of these; a JSON object for a [Serializable] class or struct.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly string _text;

        /// <summary>
        /// Unity's TextAsset can also be built from a string and gives its raw bytes. This one is
        /// made only here, keeps just the text decoded as UTF-8, and drops a leading byte-order
        /// mark.
        /// </summary>
        internal TextAsset(byte[] bytes, string assetName)
        {
            _text = new UTF8Encoding(false).GetString(bytes).TrimStart('\uFEFF');
            name = assetName;
        }

        public string text => _text;

        public override string ToString() => _text;
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

        /// <summary>
        /// Unity's Material has no parameterless constructor: it needs a shader or a source
        /// material. Here a new material has no shader and holds no properties, so color reads as
        /// white and GetFloat reads as zero until they are set.
        /// </summary>
        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            foreach (KeyValuePair<string, object> pair in source._properties)
            {
                _properties[pair.Key] = pair.Value;
            }
        }

        public Color color
        {
            get => _properties.TryGetValue("_Color", out object v) ? (Color)v : Color.white;
            set => SetColor("_Color", value);
        }

        public Texture mainTexture
        {
            get => GetTexture("_MainTex");
            set => SetTexture("_MainTex", value);
        }

        public void SetFloat(string name, float value) => _properties[name] = value;

        public float GetFloat(string name) => _properties.TryGetValue(name, out object v) ? (float)v : 0f;

        public void SetColor(string name, Color value) => _properties[name] = value;

        public void SetTexture(string name, Texture value) => _properties[name] = value;

        public Texture GetTexture(string name) => _properties.TryGetValue(name, out object v) ? v as Texture : null;

        internal override Object CloneAsset()
        {
            return new Material(this) { name = name + "(Clone)" };
        }
    }

    public class Texture : Object
    {
    }

    public static class Resources
    {
        private static readonly string[] TextExtensions = { ".json", ".txt", ".bytes", ".xml", ".csv" };
        private const string PrefabSuffix = ".prefab.json";
        private static readonly Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();
        private static readonly Dictionary<string, TextAsset> _texts = new Dictionary<string, TextAsset>();
        private static string _rootPath;

        public static string RootPath
        {
            get => _rootPath ?? Path.Combine(AppContext.BaseDirectory, "Resources");
            set => _rootPath = value;
        }

        internal static void ClearCache()
        {
            _prefabs.Clear();
            _texts.Clear();
        }

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            path = Normalize(path);
            Type t = systemTypeInstance ?? typeof(Object);
            if (t == typeof(GameObject))
            {
                return LoadPrefab(path);
            }
            if (typeof(Component).IsAssignableFrom(t) || t.IsInterface)
            {
                GameObject prefab = LoadPrefab(path);
                return prefab is null ? null : prefab.GetComponent(t);
            }
            if (t == typeof(TextAsset))
            {
                return LoadText(path);
            }
            if (t == typeof(Object))
            {
                return (Object)LoadPrefab(path) ?? LoadText(path);
            }
            // Any other type reads no file. Material gives a new empty material named after the
            // last part of the path, even when no such asset exists, and every other type, Texture
            // for one, gives null. Unity instead loads the asset from its Resources folders and
            // gives null only when it is missing.
            return CreatePlaceholder(t, path);
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> result = new List<T>();
            foreach (Object o in LoadAll(path, typeof(T)))
            {
                if (o is T t)
                {
                    result.Add(t);
                }
            }
            return result.ToArray();
        }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            path = Normalize(path);
            string dir = Path.Combine(RootPath, path);
            List<Object> result = new List<Object>();
            if (!Directory.Exists(dir))
            {
                return result.ToArray();
            }
            string[] files = Directory.GetFiles(dir);
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
            {
                string fileName = Path.GetFileName(file);
                string prefix = path.Length > 0 ? path + "/" : "";
                if (fileName.EndsWith(PrefabSuffix, StringComparison.OrdinalIgnoreCase))
                {
                    string assetPath = prefix + fileName.Substring(0, fileName.Length - PrefabSuffix.Length);
                    if (systemTypeInstance.IsAssignableFrom(typeof(GameObject)) || typeof(Component).IsAssignableFrom(systemTypeInstance))
                    {
                        Object o = Load(assetPath, systemTypeInstance);
                        if (o is not null)
                        {
                            result.Add(o);
                        }
                    }
                }
                else if (Array.IndexOf(TextExtensions, Path.GetExtension(fileName).ToLowerInvariant()) >= 0
                    && systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
                {
                    result.Add(LoadTextFile(file, prefix + Path.GetFileNameWithoutExtension(fileName)));
                }
            }
            return result.ToArray();
        }

        private static string Normalize(string path) => (path ?? "").Replace('\\', '/').Trim('/');

        private static string LastPart(string path)
        {
            int slash = path.LastIndexOf('/');
            return slash >= 0 ? path.Substring(slash + 1) : path;
        }

        internal static GameObject LoadPrefab(string path)
        {
            path = Normalize(path);
            if (_prefabs.TryGetValue(path, out GameObject cached))
            {
                return cached;
            }
            string file = Path.Combine(RootPath, path + PrefabSuffix);
            if (!File.Exists(file))
            {
                return null;
            }
            return PrefabLoader.Load(file, path, _prefabs);
        }

        private static TextAsset LoadText(string path)
        {
            foreach (string ext in TextExtensions)
            {
                string file = Path.Combine(RootPath, path + ext);
                if (File.Exists(file) && !file.EndsWith(PrefabSuffix, StringComparison.OrdinalIgnoreCase))
                {
                    return LoadTextFile(file, path);
                }
            }
            return null;
        }

        private static TextAsset LoadTextFile(string file, string path)
        {
            if (!_texts.TryGetValue(path, out TextAsset asset))
            {
                asset = new TextAsset(File.ReadAllBytes(file), LastPart(path));
                _texts[path] = asset;
            }
            return asset;
        }

        internal static Object CreatePlaceholder(Type t, string path)
        {
            Object asset = t == typeof(Material) ? new Material()
                : (Object)null;
            if (asset is null)
            {
                return null;
            }
            asset.name = LastPart(Normalize(path));
            return asset;
        }
    }

    internal static class PrefabLoader
    {
        private sealed class Context
        {
            public string File;
            public GameObject Root;
            public readonly List<(Component component, JsonElement fields)> Pending = new List<(Component, JsonElement)>();
        }

        private static readonly Dictionary<string, Type> _typeCache = new Dictionary<string, Type>();

        internal static GameObject Load(string file, string path, Dictionary<string, GameObject> cache)
        {
            JsonDocumentOptions options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
            JsonDocument doc;
            try
            {
                doc = JsonDocument.Parse(File.ReadAllText(file), options);
            }
            catch (JsonException e)
            {
                throw new Exception("Prefab '" + file + "': invalid JSON: " + e.Message, e);
            }
            using (doc)
            {
                Context ctx = new Context { File = file };
                int slash = path.LastIndexOf('/');
                GameObject root = BuildNode(doc.RootElement, slash >= 0 ? path.Substring(slash + 1) : path, ctx, null);
                cache[path] = root;
                try
                {
                    foreach ((Component component, JsonElement fields) in ctx.Pending)
                    {
                        ApplyFields(component, fields, ctx);
                    }
                }
                catch
                {
                    cache.Remove(path);
                    throw;
                }
                return root;
            }
        }

        private static GameObject BuildNode(JsonElement e, string defaultName, Context ctx, Transform parent)
        {
            string name = e.TryGetProperty("name", out JsonElement n) ? n.GetString() : defaultName;
            GameObject go = GameObject.CreateDetached(name, true);
            if (parent is null)
            {
                ctx.Root = go;
            }
            else
            {
                go.transform.AttachRaw(parent);
            }
            if (e.TryGetProperty("active", out JsonElement active))
            {
                go._activeSelf = active.GetBoolean();
            }
            if (e.TryGetProperty("layer", out JsonElement layer))
            {
                go.layer = layer.GetInt32();
            }
            if (e.TryGetProperty("tag", out JsonElement tag))
            {
                go.tag = tag.GetString();
            }
            if (e.TryGetProperty("position", out JsonElement pos))
            {
                go.transform.localPosition = (Vector3)Convert(pos, typeof(Vector3), ctx, "position");
            }
            if (e.TryGetProperty("rotation", out JsonElement rot))
            {
                go.transform.localRotation = Quaternion.Euler((Vector3)Convert(rot, typeof(Vector3), ctx, "rotation"));
            }
            if (e.TryGetProperty("scale", out JsonElement scale))
            {
                go.transform.localScale = (Vector3)Convert(scale, typeof(Vector3), ctx, "scale");
            }
            if (e.TryGetProperty("components", out JsonElement components))
            {
                List<Type> added = new List<Type>();
                foreach (JsonElement c in components.EnumerateArray())
                {
                    Type type = ResolveComponentType(c.GetProperty("type").GetString(), ctx);
                    if (typeof(Transform).IsAssignableFrom(type))
                    {
                        continue;
                    }
                    Component component = go.AddComponentRaw(type);
                    added.Add(type);
                    if (c.TryGetProperty("enabled", out JsonElement enabled))
                    {
                        if (component is Behaviour b)
                        {
                            b._enabled = enabled.GetBoolean();
                        }
                        else if (component is Renderer r)
                        {
                            r.enabled = enabled.GetBoolean();
                        }
                    }
                    if (c.TryGetProperty("fields", out JsonElement fields))
                    {
                        ctx.Pending.Add((component, fields));
                    }
                }
                foreach (Type type in added)
                {
                    go.AddRequiredComponents(type);
                }
            }
            if (e.TryGetProperty("children", out JsonElement children))
            {
                foreach (JsonElement child in children.EnumerateArray())
                {
                    BuildNode(child, "GameObject", ctx, go.transform);
                }
            }
            return go;
        }

        private static Type ResolveComponentType(string typeName, Context ctx)
        {
            lock (_typeCache)
            {
                if (_typeCache.TryGetValue(typeName, out Type cached))
                {
                    return cached;
                }
                Type bySimpleName = null;
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try
                    {
                        types = assembly.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        types = e.Types;
                    }
                    foreach (Type t in types)
                    {
                        if (t == null || !typeof(Component).IsAssignableFrom(t))
                        {
                            continue;
                        }
                        if (t.FullName == typeName)
                        {
                            _typeCache[typeName] = t;
                            return t;
                        }
                        if (bySimpleName == null && t.Name == typeName)
                        {
                            bySimpleName = t;
                        }
                    }
                }
                if (bySimpleName == null)
                {
                    throw new Exception("Prefab '" + ctx.File + "': unknown component type '" + typeName + "'");
                }
                _typeCache[typeName] = bySimpleName;
                return bySimpleName;
            }
        }

        private static void ApplyFields(object target, JsonElement fields, Context ctx)
        {
            Type type = target.GetType();
            foreach (JsonProperty prop in fields.EnumerateObject())
            {
                MemberInfo member = FindMember(type, prop.Name);
                if (member == null)
                {
                    throw new Exception("Prefab '" + ctx.File + "': type '" + type.Name + "' has no field '" + prop.Name + "'");
                }
                if (member is FieldInfo f)
                {
                    f.SetValue(target, Convert(prop.Value, f.FieldType, ctx, prop.Name));
                }
                else
                {
                    PropertyInfo p = (PropertyInfo)member;
                    p.SetValue(target, Convert(prop.Value, p.PropertyType, ctx, prop.Name));
                }
            }
        }

        /// <summary>
        /// Unity's serializer fills only public or [SerializeField] fields and never properties.
        /// This lookup takes any instance field of any visibility, readonly ones too, declared on
        /// the type or a base class below Object, Component, Behaviour and MonoBehaviour. Only when
        /// no such field exists does it fall back to a property with a setter and no index.
        /// </summary>
        private static MemberInfo FindMember(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, flags);
                if (f != null && !f.IsLiteral)
                {
                    return f;
                }
            }
            for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
            {
                PropertyInfo p = t.GetProperty(name, flags);
                if (p != null && p.GetSetMethod(true) != null && p.GetIndexParameters().Length == 0)
                {
                    return p;
                }
            }
            return null;
        }

        private static bool IsEngineBase(Type t)
        {
            return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour);
        }

        private static Exception Error(Context ctx, string what, string message)
        {
            return new Exception("Prefab '" + ctx.File + "': field '" + what + "': " + message);
        }

        private static float[] Floats(JsonElement v, Context ctx, string what)
        {
            if (v.ValueKind != JsonValueKind.Array)
            {
                throw Error(ctx, what, "expected an array of numbers");
            }
            List<float> list = new List<float>();
            foreach (JsonElement item in v.EnumerateArray())
            {
                list.Add(item.GetSingle());
            }
            return list.ToArray();
        }

        private static float At(float[] values, int index, float fallback) => index < values.Length ? values[index] : fallback;

        private static object Convert(JsonElement v, Type t, Context ctx, string what)
        {
            if (v.ValueKind == JsonValueKind.Null)
            {
                return t.IsValueType ? Activator.CreateInstance(t) : null;
            }
            Type underlying = Nullable.GetUnderlyingType(t);
            if (underlying != null)
            {
                t = underlying;
            }
            if (t == typeof(string))
            {
                return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            }
            if (t == typeof(bool))
            {
                return v.ValueKind == JsonValueKind.String ? bool.Parse(v.GetString()) : v.GetBoolean();
            }
            if (t.IsEnum)
            {
                return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString(), true) : Enum.ToObject(t, v.GetInt64());
            }
            if (t.IsPrimitive || t == typeof(decimal))
            {
                object number;
                if (v.ValueKind == JsonValueKind.String)
                {
                    number = double.Parse(v.GetString(), CultureInfo.InvariantCulture);
                }
                else if (v.TryGetInt64(out long l))
                {
                    number = l;
                }
                else
                {
                    number = v.GetDouble();
                }
                bool integral = t != typeof(float) && t != typeof(double) && t != typeof(decimal);
                if (integral && number is double d)
                {
                    number = (long)Math.Round(d);
                }
                return System.Convert.ChangeType(number, t, CultureInfo.InvariantCulture);
            }
            if (t == typeof(Vector2) && v.ValueKind == JsonValueKind.Array)
            {
                float[] f = Floats(v, ctx, what);
                return new Vector2(At(f, 0, 0f), At(f, 1, 0f));
            }
            if (t == typeof(Vector3) && v.ValueKind == JsonValueKind.Array)
            {
                float[] f = Floats(v, ctx, what);
                return new Vector3(At(f, 0, 0f), At(f, 1, 0f), At(f, 2, 0f));
            }
            if (t == typeof(Vector4) && v.ValueKind == JsonValueKind.Array)
            {
                float[] f = Floats(v, ctx, what);
                return new Vector4(At(f, 0, 0f), At(f, 1, 0f), At(f, 2, 0f), At(f, 3, 0f));
            }
            if (t == typeof(Quaternion) && v.ValueKind == JsonValueKind.Array)
            {
                float[] f = Floats(v, ctx, what);
                return f.Length == 4 ? new Quaternion(f[0], f[1], f[2], f[3]) : Quaternion.Euler(At(f, 0, 0f), At(f, 1, 0f), At(f, 2, 0f));
            }
            if (t == typeof(Color) && (v.ValueKind == JsonValueKind.Array || v.ValueKind == JsonValueKind.String))
            {
                Color color;
                if (v.ValueKind == JsonValueKind.String)
                {
                    if (!ColorUtility.TryParseHtmlString(v.GetString(), out color))
                    {
                        throw Error(ctx, what, "invalid color '" + v.GetString() + "'");
                    }
                }
                else
                {
                    float[] f = Floats(v, ctx, what);
                    color = new Color(At(f, 0, 0f), At(f, 1, 0f), At(f, 2, 0f), At(f, 3, 1f));
                }
                return color;
            }
            if (typeof(Object).IsAssignableFrom(t) || (t.IsInterface && v.ValueKind == JsonValueKind.Object))
            {
                return ResolveObject(v, t, ctx, what);
            }
            if (t.IsArray && v.ValueKind == JsonValueKind.Array)
            {
                Type elementType = t.GetElementType();
                Array array = Array.CreateInstance(elementType, v.GetArrayLength());
                int i = 0;
                foreach (JsonElement item in v.EnumerateArray())
                {
                    array.SetValue(Convert(item, elementType, ctx, what), i++);
                }
                return array;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && v.ValueKind == JsonValueKind.Array)
            {
                Type elementType = t.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(t);
                foreach (JsonElement item in v.EnumerateArray())
                {
                    list.Add(Convert(item, elementType, ctx, what));
                }
                return list;
            }
            // Any concrete class or struct is built from a JSON object, whether or not it is
            // marked [Serializable], and so is a type without a parameterless constructor, through
            // Activator. Unity serializes only [Serializable] types.
            if (v.ValueKind == JsonValueKind.Object && !t.IsAbstract && !t.IsInterface)
            {
                object instance = Activator.CreateInstance(t, true);
                ApplyFields(instance, v, ctx);
                return instance;
            }
            throw Error(ctx, what, "cannot convert " + v.ValueKind + " to " + t.Name);
        }

        private static object ResolveObject(JsonElement v, Type t, Context ctx, string what)
        {
            if (v.ValueKind != JsonValueKind.Object)
            {
                throw Error(ctx, what, "expected {\"ref\"}, {\"prefab\"} or {\"asset\"}");
            }
            if (v.TryGetProperty("ref", out JsonElement refPath))
            {
                string path = refPath.GetString() ?? "";
                Transform target = path.Length == 0 ? ctx.Root.transform : ctx.Root.transform.Find(path);
                if (target is null)
                {
                    throw Error(ctx, what, "ref '" + path + "' not found");
                }
                Type wanted = t;
                if (v.TryGetProperty("component", out JsonElement componentName))
                {
                    wanted = ResolveComponentType(componentName.GetString(), ctx);
                }
                object found = PickFrom(target.gameObject, wanted);
                if (found == null || !t.IsInstanceOfType(found))
                {
                    throw Error(ctx, what, "ref '" + path + "' has no " + wanted.Name);
                }
                return found;
            }
            if (v.TryGetProperty("prefab", out JsonElement prefabPath))
            {
                GameObject prefab = Resources.LoadPrefab(prefabPath.GetString());
                if (prefab is null)
                {
                    throw Error(ctx, what, "prefab '" + prefabPath.GetString() + "' not found");
                }
                object found = PickFrom(prefab, t);
                if (found == null)
                {
                    throw Error(ctx, what, "prefab '" + prefabPath.GetString() + "' has no " + t.Name + " on its root");
                }
                return found;
            }
            if (v.TryGetProperty("asset", out JsonElement assetPath))
            {
                string path = assetPath.GetString();
                Object asset = t == typeof(TextAsset) || t == typeof(Object) ? Resources.Load(path, t) : Resources.CreatePlaceholder(t, path);
                if (asset is null && !t.IsAbstract && typeof(Object).IsAssignableFrom(t) && !typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject))
                {
                    asset = (Object)Activator.CreateInstance(t, true);
                    int slash = path.LastIndexOf('/');
                    asset.name = slash >= 0 ? path.Substring(slash + 1) : path;
                }
                if (asset is null)
                {
                    throw Error(ctx, what, "asset '" + path + "' could not be loaded as " + t.Name);
                }
                return asset;
            }
            throw Error(ctx, what, "expected {\"ref\"}, {\"prefab\"} or {\"asset\"}");
        }

        private static object PickFrom(GameObject go, Type t)
        {
            if (t.IsAssignableFrom(typeof(GameObject)))
            {
                return go;
            }
            if (t == typeof(Transform))
            {
                return go.transform;
            }
            Component c = go.GetComponent(t);
            return c is null ? null : c;
        }
    }
}
