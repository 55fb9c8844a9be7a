// Stand-in for UnityEngine.Resources: loads assets by path from JSON files in
// <AppContext.BaseDirectory>/Resources/<path>.json (src/Resources is copied to the output).
//  - A prefab: {"name":"X","active":true,"layer":0,"tag":"T","components":[{"type":"ClassName",
//    "enabled":true,"blanks":false,"fields":{...}}],"children":[{...}]}; a "Transform"/"RectTransform" entry sets the
//    transform (a RectTransform entry makes it one).
//  - Any other asset: {"type":"ClassName","name":"X","fields":{...}} ("type" optional: the asked type).
//  - Field values: JSON numbers, strings, bools, enums by name, arrays for arrays/lists, objects for
//    structs (Vector3 {"x":..}, Color {"r":..}) and plain classes; for a UnityEngine.Object field a
//    string is the Resources path of another asset, or "./Child/Path" ("./" = the root) inside the same
//    prefab, giving that object or its component of the field's type.
//  - No file: when the asked type, or the path's last part, names a component class, a blank placeholder
//    prefab holding that component (its serialized UnityEngine.Object fields get blank objects, one level
//    deep; arrays and lists empty; [HideInInspector] fields stay empty); otherwise a blank object of the
//    asked type.
// Loaded assets are not live (no Awake/Update) and are cached per path until Engine.Reset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        private static string Root
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            Type type = systemTypeInstance ?? typeof(Object);
            path = Normalize(path);

            Object cached;
            if (s_Cache.TryGetValue(path, out cached) && cached)
            {
                return Pick(cached, type);
            }

            string file = FindFile(path + ".json");
            if (file != null)
            {
                Object loaded = LoadFile(file, path, type);
                return loaded == null ? null : Pick(loaded, type);
            }

            // Placeholders: one per path and asked type; a placeholder prefab also answers other
            // requests it fits (its GameObject, its component).
            string typedKey = "?" + path + "|" + type.FullName;
            if (s_Cache.TryGetValue(typedKey, out cached) && cached) return Pick(cached, type);
            if (s_Cache.TryGetValue("?" + path, out cached) && cached)
            {
                Object fit = Pick(cached, type);
                if (fit != null) return fit;
            }
            // When no JSON file exists, the stub builds and returns a blank placeholder for the
            // path, unlike Unity, whose Resources.Load returns null when no asset lies at the
            // path.
            Object blank = Placeholder(path, type);
            if (blank == null) return null;
            s_Cache[typedKey] = blank;
            if (blank is GameObject && ((GameObject)blank).m_Components.Count > 1) s_Cache["?" + path] = blank;
            return Pick(blank, type);
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> found = new List<T>();
            foreach (Object o in LoadAll(path, typeof(T))) found.Add((T)o);
            return found.ToArray();
        }

        public static Object[] LoadAll(string path)
        {
            return LoadAll(path, typeof(Object));
        }

        // Every asset of the type in the folder and its subfolders (no placeholders).
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            List<Object> found = new List<Object>();
            string folder = Normalize(path ?? "");
            string dir = folder.Length == 0 ? Root : FindDirectory(folder);
            if (dir == null || !Directory.Exists(dir)) return found.ToArray();
            List<string> files = new List<string>(Directory.GetFiles(dir, "*.json", SearchOption.AllDirectories));
            files.Sort(StringComparer.Ordinal);
            foreach (string file in files)
            {
                string rel = Path.GetRelativePath(Root, file).Replace('\\', '/');
                rel = rel.Substring(0, rel.Length - ".json".Length);
                Object o = Load(rel, systemTypeInstance);
                if (o != null && systemTypeInstance.IsInstanceOfType(o)) found.Add(o);
            }
            return found.ToArray();
        }

        // Assets stay cached (loaded assets are small here); the operation is done at once.
        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation(true);
        }

        /// <summary>
        /// The empty body leaves the asset loaded and cached, so a later Load gives back the same
        /// object; Unity frees the asset from memory, and a later Load reads it again.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload)
        {
        }

        internal static void ClearCache()
        {
            s_Cache.Clear();
        }

        // ---- files ------------------------------------------------------------------------------

        private static string Normalize(string path)
        {
            path = path.Trim().Replace('\\', '/');
            while (path.StartsWith("/")) path = path.Substring(1);
            while (path.EndsWith("/")) path = path.Substring(0, path.Length - 1);
            return path;
        }

        // The file for a relative path; the exact name first, then ignoring case (as the engine does).
        private static string FindFile(string relative)
        {
            string exact = Path.Combine(Root, relative);
            if (File.Exists(exact)) return exact;
            string dir = Path.GetDirectoryName(relative.Replace('/', Path.DirectorySeparatorChar));
            string folder = string.IsNullOrEmpty(dir) ? Root : FindDirectory(dir.Replace('\\', '/'));
            if (folder == null) return null;
            string name = Path.GetFileName(relative);
            foreach (string f in Directory.GetFiles(folder))
            {
                if (string.Equals(Path.GetFileName(f), name, StringComparison.OrdinalIgnoreCase)) return f;
            }
            return null;
        }

        private static string FindDirectory(string relative)
        {
            string current = Root;
            if (!Directory.Exists(current)) return null;
            foreach (string part in relative.Split('/'))
            {
                if (part.Length == 0) continue;
                string exact = Path.Combine(current, part);
                if (Directory.Exists(exact))
                {
                    current = exact;
                    continue;
                }
                string match = null;
                foreach (string d in Directory.GetDirectories(current))
                {
                    if (string.Equals(Path.GetFileName(d), part, StringComparison.OrdinalIgnoreCase)) { match = d; break; }
                }
                if (match == null) return null;
                current = match;
            }
            return current;
        }

        private static string LastPart(string path)
        {
            int slash = path.LastIndexOf('/');
            return slash < 0 ? path : path.Substring(slash + 1);
        }

        // The object itself, or the prefab's component of the asked type.
        private static Object Pick(Object loaded, Type type)
        {
            if (type.IsInstanceOfType(loaded)) return loaded;
            GameObject go = loaded as GameObject;
            if (go != null && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            return null;
        }

        private static Object LoadFile(string file, string path, Type type)
        {
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), JsonValues.kOptions))
                {
                    JsonElement root = doc.RootElement;
                    if (root.ValueKind != JsonValueKind.Object)
                    {
                        Debug.LogError("Resources: " + path + ".json is not a JSON object.");
                        return null;
                    }
                    if (root.TryGetProperty("components", out _) || root.TryGetProperty("children", out _))
                    {
                        return BuildPrefab(root, path);
                    }
                    return BuildAsset(root, type, path, true);
                }
            }
            catch (JsonException e)
            {
                Debug.LogError("Resources: can't read " + path + ".json: " + e.Message);
                return null;
            }
        }

        // ---- prefabs ----------------------------------------------------------------------------

        // The components of the prefab being built that asked for blanks; a prefab loaded while
        // resolving its fields keeps its own list.
        private static List<Component> s_WantBlanks = new List<Component>();

        private static GameObject BuildPrefab(JsonElement json, string path)
        {
            Engine.s_AssetMode++;
            List<Component> outerBlanks = s_WantBlanks;
            s_WantBlanks = new List<Component>();
            try
            {
                List<KeyValuePair<Component, JsonElement>> pending = new List<KeyValuePair<Component, JsonElement>>();
                GameObject root = BuildNode(json, null, LastPart(path), pending, path);
                s_Cache[path] = root;
                JsonValues.ReferenceResolver resolver = (reference, fieldType) => Resolve(reference, fieldType, root);
                foreach (KeyValuePair<Component, JsonElement> entry in pending)
                {
                    JsonValues.Fill(entry.Key, entry.Value, false, resolver, path);
                }
                foreach (Component c in s_WantBlanks)
                {
                    FillBlankReferences(c, c.gameObject);
                }
                return root;
            }
            finally
            {
                s_WantBlanks = outerBlanks;
                Engine.s_AssetMode--;
            }
        }

        private static GameObject BuildNode(JsonElement json, Transform parent, string defaultName, List<KeyValuePair<Component, JsonElement>> pending, string path)
        {
            JsonElement value;
            string name = json.TryGetProperty("name", out value) && value.ValueKind == JsonValueKind.String ? value.GetString() : defaultName;
            GameObject go = new GameObject(name);
            if (parent != null) go.m_Transform.SetParent(parent, false);
            if (json.TryGetProperty("active", out value) && value.ValueKind == JsonValueKind.False) go.m_ActiveSelf = false;
            if (json.TryGetProperty("layer", out value) && value.ValueKind == JsonValueKind.Number) go.layer = value.GetInt32();
            if (json.TryGetProperty("tag", out value) && value.ValueKind == JsonValueKind.String) go.tag = value.GetString();

            HashSet<Component> claimed = new HashSet<Component>();
            if (json.TryGetProperty("components", out value) && value.ValueKind == JsonValueKind.Array)
            {
                foreach (JsonElement entry in value.EnumerateArray())
                {
                    JsonElement typeName;
                    if (!entry.TryGetProperty("type", out typeName) || typeName.ValueKind != JsonValueKind.String) continue;
                    Component c = AddFromJson(go, typeName.GetString(), claimed, path);
                    if (c == null) continue;
                    claimed.Add(c);
                    JsonElement enabled;
                    Behaviour b = c as Behaviour;
                    if (b != null && entry.TryGetProperty("enabled", out enabled) && enabled.ValueKind == JsonValueKind.False) b.m_Enabled = false;
                    JsonElement fields;
                    if (entry.TryGetProperty("fields", out fields)) pending.Add(new KeyValuePair<Component, JsonElement>(c, fields));
                    // "blanks": true gives the reference fields the entry leaves empty blank objects, as
                    // a placeholder prefab's component gets them.
                    JsonElement blanks;
                    if (entry.TryGetProperty("blanks", out blanks) && blanks.ValueKind == JsonValueKind.True) s_WantBlanks.Add(c);
                }
            }
            if (json.TryGetProperty("children", out value) && value.ValueKind == JsonValueKind.Array)
            {
                foreach (JsonElement child in value.EnumerateArray())
                {
                    if (child.ValueKind == JsonValueKind.Object) BuildNode(child, go.m_Transform, "GameObject", pending, path);
                }
            }
            return go;
        }

        private static Component AddFromJson(GameObject go, string typeName, HashSet<Component> claimed, string path)
        {
            if (typeName == "Transform") return go.m_Transform;
            if (typeName == "RectTransform") return go.AddComponent(typeof(RectTransform));
            Type type = TypeFinder.Find(typeName, typeof(Component));
            if (type == null || type.IsAbstract)
            {
                Debug.LogWarning("Resources: " + path + ": no component class '" + typeName + "'.");
                return null;
            }
            // A component added already by [RequireComponent] is the one the entry describes.
            foreach (Component existing in go.m_Components)
            {
                if (existing.GetType() == type && !claimed.Contains(existing)) return existing;
            }
            return go.AddComponent(type);
        }

        // A reference in a field: "./Path" inside the prefab, else another asset's Resources path.
        private static Object Resolve(string reference, Type type, GameObject root)
        {
            if (string.IsNullOrEmpty(reference)) return null;
            if (root != null && (reference == "." || reference.StartsWith("./")))
            {
                string rest = reference.Length > 2 ? reference.Substring(2) : "";
                Transform t = rest.Length == 0 ? root.m_Transform : root.m_Transform.Find(rest);
                if (t == null)
                {
                    Debug.LogWarning("Resources: no child '" + rest + "' in prefab '" + root.name + "'.");
                    return null;
                }
                if (type.IsInstanceOfType(t.m_GameObject)) return t.m_GameObject;
                if (typeof(Component).IsAssignableFrom(type)) return t.m_GameObject.GetComponent(type);
                return null;
            }
            return Load(reference, type);
        }

        // ---- other assets -----------------------------------------------------------------------

        private static Object BuildAsset(JsonElement json, Type askedType, string path, bool cache)
        {
            Type type = askedType;
            JsonElement value;
            if (json.TryGetProperty("type", out value) && value.ValueKind == JsonValueKind.String)
            {
                Type named = TypeFinder.Find(value.GetString(), typeof(Object));
                if (named == null)
                {
                    Debug.LogWarning("Resources: " + path + ": no class '" + value.GetString() + "'.");
                }
                else if (askedType.IsAssignableFrom(named))
                {
                    type = named;
                }
                else
                {
                    return null;
                }
            }
            if (type.IsAbstract || type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogWarning("Resources: " + path + ": an asset needs a \"type\" (asked for " + askedType.Name + ").");
                return null;
            }
            Object asset = (Object)Cloner.NewInstance(type);
            asset.name = json.TryGetProperty("name", out value) && value.ValueKind == JsonValueKind.String ? value.GetString() : LastPart(path);
            if (cache) s_Cache[path] = asset;
            if (json.TryGetProperty("fields", out value))
            {
                JsonValues.Fill(asset, value, false, (reference, fieldType) => Resolve(reference, fieldType, null), path);
            }
            return asset;
        }

        // An asset written inline as a JSON object in a field value.
        internal static Object BuildInlineAsset(JsonElement json, Type type, string where)
        {
            if (json.TryGetProperty("components", out _) || json.TryGetProperty("children", out _))
            {
                Debug.LogWarning("Resources: " + where + ": an inline prefab is not supported; give its path.");
                return null;
            }
            return BuildAsset(json, type, where + "/inline", false);
        }

        // ---- placeholders -----------------------------------------------------------------------

        private static Object Placeholder(string path, Type type)
        {
            string name = LastPart(path);
            Type component = null;
            if (typeof(Component).IsAssignableFrom(type) && IsPlaceableComponent(type))
            {
                component = type;
            }
            else if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                Type named = TypeFinder.Find(name, typeof(Component));
                if (named != null && IsPlaceableComponent(named) && (type.IsAssignableFrom(named) || !typeof(Component).IsAssignableFrom(type)))
                {
                    component = named;
                }
            }

            Engine.s_AssetMode++;
            try
            {
                if (component != null)
                {
                    GameObject root = new GameObject(name);
                    root.AddComponent(typeof(RectTransform));
                    Component c = root.AddComponent(component);
                    if (c != null) FillBlankReferences(c, root);
                    return root;
                }
                if (type == typeof(Object) || type == typeof(GameObject))
                {
                    return new GameObject(name);
                }
                if (typeof(Component).IsAssignableFrom(type) || type.IsAbstract) return null;
                Object blank = (Object)Cloner.NewInstance(type);
                blank.name = name;
                return blank;
            }
            finally
            {
                Engine.s_AssetMode--;
            }
        }

        private static bool IsPlaceableComponent(Type t)
        {
            return !t.IsAbstract && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour)
                && t != typeof(Transform) && t != typeof(RectTransform);
        }

        // Each serialized UnityEngine.Object field still empty gets a blank object of its type; a
        // GameObject or component goes on a child of the placeholder (so copies get their own).
        private static void FillBlankReferences(Component c, GameObject root)
        {
            for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!Cloner.IsSerialized(f)) continue;
                    // A field hidden from the inspector is never set in a prefab: it stays empty.
                    if (f.IsDefined(typeof(HideInInspector), false)) continue;
                    Type ft = f.FieldType;
                    if (ft.IsArray && typeof(Object).IsAssignableFrom(ft.GetElementType()))
                    {
                        if (f.GetValue(c) == null) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                        continue;
                    }
                    if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && typeof(Object).IsAssignableFrom(ft.GetGenericArguments()[0]))
                    {
                        if (f.GetValue(c) == null) f.SetValue(c, Activator.CreateInstance(ft));
                        continue;
                    }
                    if (!typeof(Object).IsAssignableFrom(ft)) continue;
                    Object current = f.GetValue(c) as Object;
                    if (current) continue;
                    Object blank = BlankFor(ft, f.Name, root);
                    if (blank != null) f.SetValue(c, blank);
                }
            }
        }

        private static int s_PrefabDepth;

        private static Object BlankFor(Type type, string name, GameObject root)
        {
            // A prefab field named after a component class ("QuickNavigationPrefab") gets that
            // class's prefab, as a field named by a path would: Resources/<Class>.json when shipped,
            // else its placeholder prefab, one level deep.
            string prefabName = name.EndsWith("Prefab", StringComparison.OrdinalIgnoreCase) ? name.Substring(0, name.Length - 6) : name;
            Type named = type == typeof(GameObject) && s_PrefabDepth == 0 ? TypeFinder.Find(prefabName, typeof(Component)) : null;
            if (named != null && IsPlaceableComponent(named))
            {
                s_PrefabDepth++;
                try { return Load(prefabName, typeof(GameObject)); }
                finally { s_PrefabDepth--; }
            }
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                if (type != typeof(GameObject) && type != typeof(Transform) && type != typeof(RectTransform) && type.IsAbstract) return null;
                GameObject child = new GameObject(name);
                child.AddComponent(typeof(RectTransform));
                child.m_Transform.SetParent(root.m_Transform, false);
                if (type == typeof(GameObject)) return child;
                if (type == typeof(Transform) || type == typeof(RectTransform)) return child.m_Transform;
                return child.AddComponent(type);
            }
            if (type.IsAbstract || type == typeof(Object)) return null;
            Object blank = (Object)Cloner.NewInstance(type);
            blank.name = name;
            return blank;
        }
    }
}
