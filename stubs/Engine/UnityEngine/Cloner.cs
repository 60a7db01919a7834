// Stand-in for the engine's Instantiate: copies a whole hierarchy with its serialized fields
// (public or [SerializeField]; not delegates, dictionaries or properties), pointing references
// inside the copied hierarchy at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        public static Object Clone(Object original, Transform parent)
        {
            var rootGo = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var copy = CopyTree(rootGo, map);
            copy.name = rootGo.name + "(Clone)";
            foreach (var pair in map.ToArray())
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map, 0);
            if (parent != null) copy.transform.SetParent(parent, false);
            if (copy.activeInHierarchy) Host.Activate(copy);
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject go, Dictionary<object, object> map)
        {
            var copy = new GameObject(go.name, go.m_ActiveSelf);
            map[go] = copy;
            Transform from = go.transform, to = copy.transform;
            map[from] = to;
            // This stub carries over only local position, scale, rotation and sizeDelta, while the
            // engine's Instantiate copies every serialized Transform and RectTransform property,
            // such as anchors and pivot.
            to.localPosition = from.localPosition;
            to.localScale = from.localScale;
            to.localRotation = from.localRotation;
            ((RectTransform)to).sizeDelta = ((RectTransform)from).sizeDelta;
            foreach (var c in go.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(nc);
                map[c] = nc;
            }
            foreach (var child in go.transform.m_Children)
            {
                if (child.m_Destroyed) continue;
                var cc = CopyTree(child.gameObject, map);
                cc.transform.m_Parent = to;
                to.m_Children.Add(cc.transform);
            }
            foreach (var c in copy.m_Components) Host.Register(c);
            return copy;
        }

        internal static FieldInfo[] Fields(Type type)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(type, out var found)) return found;
                var list = new List<FieldInfo>();
                for (var t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                    list.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsNotSerialized && Serializable(f.FieldType)));
                return fieldCache[type] = list.ToArray();
            }
        }

        internal static bool Serializable(Type t)
        {
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsPointer) return false;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>)) return false;
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t) || t.IsDefined(typeof(SerializableAttribute), false);
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
        {
            foreach (var f in Fields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            // A null instance of a plain serializable class stays null here, while the engine's
            // serializer never keeps such a field null and gives the copy a new default instance.
            if (v == null || v is string || v.GetType().IsValueType) return v;
            if (v is Object o) return map.TryGetValue(o, out var mapped) ? mapped : v;
            if (depth > 10) return null;
            if (v is IList list)
            {
                var type = v.GetType();
                IList copy = type.IsArray ? Array.CreateInstance(type.GetElementType(), list.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < list.Count; i++)
                {
                    var item = CopyValue(list[i], map, depth + 1);
                    if (type.IsArray) copy[i] = item; else copy.Add(item);
                }
                return copy;
            }
            var obj = RuntimeHelpers.GetUninitializedObject(v.GetType());
            var ctor = v.GetType().GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor != null) ctor.Invoke(obj, null);
            CopyFields(v, obj, map, depth + 1);
            return obj;
        }
    }
}
