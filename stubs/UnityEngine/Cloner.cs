// Stand-in for the engine's object copying behind Object.Instantiate: a deep copy of a GameObject tree
// with its components and their serialized field values, as Unity's serializer copies them.
// - The game's classes: fields Unity would serialize (public or [SerializeField], not [NonSerialized],
//   of a serializable type); other fields keep what the copy's constructor gave them.
// - The engine's own classes (this assembly): all their fields except delegates.
// - A reference to an object inside the copied tree points at its copy; other UnityEngine.Object
//   references are shared; arrays and List<T> are new containers; [Serializable] plain classes are copied.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const BindingFlags kFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Assembly s_EngineAssembly = typeof(Object).Assembly;
        private static readonly Dictionary<Type, List<FieldInfo>> s_FieldCache = new Dictionary<Type, List<FieldInfo>>();

        public static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original is null || original.m_Destroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            int assetMode = Engine.s_AssetMode;
            Engine.s_AssetMode = 0;
            try
            {
                GameObject source = original as GameObject;
                Component sourceComponent = original as Component;
                if (source == null && sourceComponent != null) source = sourceComponent.m_GameObject;
                if (source == null) return CloneAsset(original);

                Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
                GameObject copy = CopyTree(source, map, pairs);
                foreach (KeyValuePair<Component, Component> pair in pairs)
                {
                    CopyFields(pair.Key, pair.Value, map, 0);
                    if (source.m_IsAsset) CopyAssetExtras(pair.Key, pair.Value, map);
                    Behaviour from = pair.Key as Behaviour;
                    if (from != null) ((Behaviour)pair.Value).m_Enabled = from.m_Enabled;
                }
                copy.name = source.name + "(Clone)";

                // Place the copy's root.
                Transform t = copy.m_Transform;
                if (position.HasValue)
                {
                    if (parent != null) t.SetParent(parent, false);
                    t.position = position.Value;
                    t.rotation = rotation.Value;
                }
                else if (parent != null)
                {
                    if (worldPositionStays)
                    {
                        t.localScale = source.m_Transform.lossyScale;
                        t.rotation = source.m_Transform.rotation;
                        t.position = source.m_Transform.position;
                        t.SetParent(parent, true);
                    }
                    else
                    {
                        t.SetParent(parent, false);
                    }
                }

                // Awake/OnEnable on the copies, now that every field is in place.
                if (copy.activeInHierarchy) Engine.ActiveChanged(copy, true);

                if (sourceComponent != null)
                {
                    object mapped;
                    return map.TryGetValue(sourceComponent, out mapped) ? (Object)mapped : null;
                }
                return copy;
            }
            finally
            {
                Engine.s_AssetMode = assetMode;
            }
        }

        private static GameObject CopyTree(GameObject source, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject copy = new GameObject(source.name);
            if (source.m_Transform is RectTransform) copy.AddComponent(typeof(RectTransform));
            copy.m_ActiveSelf = source.m_ActiveSelf;
            copy.layer = source.layer;
            copy.tag = source.tag;
            copy.hideFlags = source.hideFlags;
            map[source] = copy;
            map[source.m_Transform] = copy.m_Transform;
            pairs.Add(new KeyValuePair<Component, Component>(source.m_Transform, copy.m_Transform));

            foreach (Component c in source.m_Components.ToArray())
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component cc = copy.CreateComponent(c.GetType());
                map[c] = cc;
                pairs.Add(new KeyValuePair<Component, Component>(c, cc));
                MonoBehaviour mb = cc as MonoBehaviour;
                if (mb != null) Engine.s_Behaviours.Add(mb);
            }
            foreach (Transform child in source.m_Transform.m_Children.ToArray())
            {
                if (child.m_Destroyed) continue;
                GameObject childCopy = CopyTree(child.m_GameObject, map, pairs);
                childCopy.m_Transform.m_Parent = copy.m_Transform;
                copy.m_Transform.m_Children.Add(childCopy.m_Transform);
            }
            return copy;
        }

        // A ScriptableObject or another asset (Material, Sprite ...): a new object with the fields copied.
        private static Object CloneAsset(Object original)
        {
            Object copy = (Object)NewInstance(original.GetType());
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            map[original] = copy;
            CopyFields(original, copy, map, 0);
            copy.name = original.name + "(Clone)";
            ScriptableObject so = copy as ScriptableObject;
            if (so != null) so.Created();
            return copy;
        }

        // A new object through its parameterless constructor; a class without one (Texture2D) gets its
        // shortest constructor of plain values, numbers given as 1 (a 1x1 texture).
        internal static object NewInstance(Type type)
        {
            if (type.IsValueType) return Activator.CreateInstance(type);
            object o = RuntimeHelpers.GetUninitializedObject(type);
            const BindingFlags kCtors = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            ConstructorInfo ctor = type.GetConstructor(kCtors, null, Type.EmptyTypes, null);
            object[] args = null;
            if (ctor == null)
            {
                foreach (ConstructorInfo c in type.GetConstructors(kCtors))
                {
                    ParameterInfo[] ps = c.GetParameters();
                    if (ctor != null && ps.Length >= ctor.GetParameters().Length) continue;
                    bool plain = true;
                    foreach (ParameterInfo p in ps)
                    {
                        if (!p.ParameterType.IsPrimitive && !p.ParameterType.IsEnum) plain = false;
                    }
                    if (plain) ctor = c;
                }
                if (ctor != null)
                {
                    ParameterInfo[] ps = ctor.GetParameters();
                    args = new object[ps.Length];
                    for (int i = 0; i < ps.Length; i++)
                    {
                        Type pt = ps[i].ParameterType;
                        if (pt == typeof(bool)) args[i] = false;
                        else if (pt.IsEnum) args[i] = Enum.ToObject(pt, 0);
                        else args[i] = System.Convert.ChangeType(1, pt);
                    }
                }
            }
            if (ctor != null)
            {
                try
                {
                    ctor.Invoke(o, args);
                }
                catch (TargetInvocationException e)
                {
                    Engine.Report(e.InnerException ?? e);
                }
            }
            return o;
        }

        // ---- fields -----------------------------------------------------------------------------

        private static void CopyFields(object source, object target, Dictionary<object, object> map, int depth)
        {
            foreach (FieldInfo f in CopiedFields(source.GetType()))
            {
                object value = f.GetValue(source);
                f.SetValue(target, CopyValue(value, map, depth));
            }
        }

        // A prefab loaded by Resources never ran, so its other fields hold only what its constructor or
        // its JSON gave them: those holding plain values, engine objects, arrays or lists are copied too
        // (other objects stay the copy's own, never shared).
        private static void CopyAssetExtras(object source, object target, Dictionary<object, object> map)
        {
            for (Type t = source.GetType(); t != null && !IsCoreType(t); t = t.BaseType)
            {
                if (t.Assembly == s_EngineAssembly) continue;
                foreach (FieldInfo f in t.GetFields(kFields))
                {
                    if (f.IsLiteral || f.IsInitOnly || IsSerialized(f) || IsDelegateLike(f.FieldType)) continue;
                    object value = f.GetValue(source);
                    if (value == null) continue;
                    Type vt = value.GetType();
                    bool plain = vt.IsValueType || vt == typeof(string) || value is Object || vt.IsArray
                        || (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>));
                    if (plain) f.SetValue(target, CopyValue(value, map, 1));
                }
            }
        }

        // The fields Instantiate copies for a type (cached).
        internal static List<FieldInfo> CopiedFields(Type type)
        {
            lock (s_FieldCache)
            {
                List<FieldInfo> list;
                if (s_FieldCache.TryGetValue(type, out list)) return list;
                list = new List<FieldInfo>();
                for (Type t = type; t != null && !IsCoreType(t); t = t.BaseType)
                {
                    bool engineType = t.Assembly == s_EngineAssembly;
                    foreach (FieldInfo f in t.GetFields(kFields))
                    {
                        if (f.IsLiteral) continue;
                        if (t == typeof(Transform) && (f.Name == "m_Parent" || f.Name == "m_Children")) continue;
                        if (IsDelegateLike(f.FieldType)) continue;
                        if (engineType ? true : IsSerialized(f)) list.Add(f);
                    }
                }
                s_FieldCache[type] = list;
                return list;
            }
        }

        private static bool IsCoreType(Type t)
        {
            return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(ValueType);
        }

        // Unity's rule: public or [SerializeField], not [NonSerialized], not static/readonly, of a serializable type.
        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) return false;
            return IsSerializableType(f.FieldType, true);
        }

        internal static bool IsSerializableType(Type t, bool allowContainer)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray)
            {
                return allowContainer && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), false);
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return allowContainer && IsSerializableType(t.GetGenericArguments()[0], false);
            }
            if (t.IsInterface || t.IsAbstract || t == typeof(object) || IsDelegateLike(t) || t.IsGenericTypeDefinition) return false;
            if (t.Assembly == s_EngineAssembly) return true;
            return IsMarkedSerializable(t) && !IsFrameworkType(t);
        }

        private static bool IsMarkedSerializable(Type t)
        {
            return (t.Attributes & TypeAttributes.Serializable) != 0;
        }

        private static bool IsFrameworkType(Type t)
        {
            string n = t.Namespace ?? "";
            return n == "System" || n.StartsWith("System.") || n.StartsWith("Microsoft.");
        }

        private static bool IsDelegateLike(Type t)
        {
            if (typeof(Delegate).IsAssignableFrom(t)) return true;
            if (t.IsArray) return IsDelegateLike(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsDelegateLike(t.GetGenericArguments()[0]);
            return false;
        }

        private static object CopyValue(object value, Dictionary<object, object> map, int depth)
        {
            // A null field stays null in the copy; Unity's serializer gives a null field of a
            // [Serializable] plain class a new default instance instead.
            if (value == null) return null;
            Object o = value as Object;
            if (!(o is null))
            {
                object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : value;
            }
            Type type = value.GetType();
            if (type.IsValueType || type == typeof(string)) return value;
            Array array = value as Array;
            if (array != null)
            {
                if (array.Rank != 1) return array.Clone();
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, depth), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value) list.Add(CopyValue(item, map, depth));
                return list;
            }
            if (depth < 10 && (type.Assembly == s_EngineAssembly || (IsMarkedSerializable(type) && !IsFrameworkType(type))) && !IsDelegateLike(type))
            {
                object existing;
                // Two fields holding the same plain object get one shared copy here; Unity's
                // serializer, without [SerializeReference], writes each field inline and so gives
                // each field its own copy.
                if (map.TryGetValue(value, out existing)) return existing;
                object copy = NewInstance(type);
                map[value] = copy;
                CopyFields(value, copy, map, depth + 1);
                return copy;
            }
            return value;
        }
    }
}
