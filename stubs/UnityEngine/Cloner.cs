// Stand-in for the engine's Instantiate: clones a GameObject hierarchy with its components' serialized
// fields, remapping references that point inside the clone; other assets are copied shallowly.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (src == null)
            {
                Object copy = (Object)memberwise.Invoke(original, null);
                copy.Renew();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject clone = null;
            Engine.Build(() =>
            {
                List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
                clone = CloneObject(src, null, map, pairs);
                clone.name = src.name + "(Clone)";
                Transform t = clone.transform;
                t.localPosition = position ?? src.transform.position;
                t.localRotation = rotation ?? src.transform.rotation;
                t.localScale = src.transform.lossyScale;
                foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map, true);
            });
            return (Object)map[original];
        }

        static GameObject CloneObject(GameObject src, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject g = new GameObject(src.name);
            map[src] = g;
            map[src.transform] = g.transform;
            g.layer = src.layer; g.tag = src.tag; g.isStatic = src.isStatic;
            g.SetActiveRaw(src.activeSelfFlag);
            Transform t = g.transform;
            t.localPosition = src.transform.localPosition;
            t.localRotation = src.transform.localRotation;
            t.localScale = src.transform.localScale;
            if (parent != null) t.SetParentRaw(parent);
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.go = g;
                g.components.Add(copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
                Engine.Added(copy);
            }
            foreach (Transform child in src.transform) CloneObject(child.gameObject, t, map, pairs);
            return g;
        }

        static bool Engine_(Type t) { return t.Assembly == typeof(Object).Assembly; }

        static bool Serialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsNotSerialized || f.IsLiteral) return false;
            if (Engine_(f.DeclaringType)) return true;
            if (f.IsInitOnly) return false;
            return (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && SerializableType(f.FieldType);
        }

        static bool SerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || Engine_(t) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return SerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
            return t.IsSerializable && !t.IsInterface && !t.IsAbstract && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, bool engineBase)
        {
            for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(Object) || t == typeof(Component)) break;
                foreach (FieldInfo f in t.GetFields(Fields))
                    if (Serialized(f)) f.SetValue(dst, CloneValue(f.GetValue(src), map));
            }
        }

        static object CloneValue(object v, Dictionary<object, object> map)
        {
            // A null value is kept as null, so a serializable-class field that is null in the
            // original stays null in the clone, whereas Unity's serializer always gives such a
            // field a new instance.
            if (v == null) return null;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is Delegate || t.IsPointer) return v;
            object mapped;
            if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
            if (t.IsValueType)
            {
                if (Engine_(t)) return v;
                object box = v;
                CopyFields(v, box, map, false);
                return box;
            }
            // An object reached twice maps to the one copy made first, so plain objects shared
            // between fields stay shared in the clone and cycles end. Unity's serializer instead
            // gives each field holding a plain serializable class its own separate copy.
            if (map.TryGetValue(v, out mapped)) return mapped;
            if (v is Array)
            {
                Array a = (Array)v, b = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = b;
                for (int i = 0; i < a.Length; i++) b.SetValue(CloneValue(a.GetValue(i), map), i);
                return b;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList a = (IList)v, b = (IList)Activator.CreateInstance(t);
                map[v] = b;
                foreach (object o in a) b.Add(CloneValue(o, map));
                return b;
            }
            if (!Engine_(t) && !SerializableType(t)) return v;
            object copy = RuntimeHelpers.GetUninitializedObject(t);
            map[v] = copy;
            // Fields that Unity would not serialize are copied here by reference from the
            // original. Because GetUninitializedObject runs no constructor, nothing else sets
            // them; in Unity, such fields of a nested serializable class keep the values the
            // class's constructor gives.
            for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                foreach (FieldInfo f in bt.GetFields(Fields))
                    if (!f.IsStatic) f.SetValue(copy, Serialized(f) || Engine_(bt) ? CloneValue(f.GetValue(v), map) : f.GetValue(v));
            return copy;
        }

        /// <summary>
        /// A component placed in a scene or prefab holds what the inspector would show: strings are
        /// empty, arrays and lists are empty, serializable classes exist.
        /// </summary>
        internal static void FillInspectorDefaults(object o)
        {
            for (Type t = o.GetType(); t != null && !Engine_(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (!Serialized(f) || f.GetValue(o) != null) continue;
                    Type ft = f.FieldType;
                    if (ft == typeof(string)) f.SetValue(o, "");
                    else if (ft.IsArray) f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (!typeof(Object).IsAssignableFrom(ft) && (Engine_(ft) || ft.IsGenericType || ft.GetConstructor(Type.EmptyTypes) != null) && !ft.IsValueType)
                    {
                        object v = Activator.CreateInstance(ft, true);
                        f.SetValue(o, v);
                        if (!ft.IsGenericType && !Engine_(ft)) FillInspectorDefaults(v);
                    }
                }
            }
        }
    }
}
