// Part of the plain stand-in for the Unity engine: the base object with Unity's null semantics, Destroy and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal string m_Name = "";
        internal bool m_Dying;
        internal bool m_Destroyed;

        public virtual string name { get { return m_Name; } set { m_Name = value; } }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override bool Equals(object o) { return base.Equals(o); }
        public override int GetHashCode() { return base.GetHashCode(); }

        static bool IsDead(Object o) { return o is null || o.m_Destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool da = IsDead(a), db = IsDead(b);
            return da || db ? da && db : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsDead(o); }

        public static void Destroy(Object obj) { Destroy(obj, 0); }
        public static void Destroy(Object obj, float t)
        {
            if (!IsDead(obj))
            {
                Engine.s_Destroys.Add((obj, Time.time + t));
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!IsDead(obj))
            {
                Engine.DestroyNow(obj);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                // This moves the whole hierarchy's root even when the target is a child, unlike
                // Unity, which only keeps root objects and logs a warning for a non-root target.
                SceneManagement.SceneManager.MoveToDontDestroy(go.transform.root.gameObject);
            }
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in FindObjectsOfType(type))
            {
                return o;
            }
            return null;
        }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> result = new List<Object>();
            foreach (GameObject root in SceneManagement.SceneManager.AllRoots())
            {
                foreach (Component c in root.GetComponentsInChildren(typeof(Component), false))
                {
                    // Only components are collected, so looking for typeof(GameObject) or any
                    // other non-component type finds nothing in this stub, while Unity's
                    // FindObjectsOfType also returns active GameObjects.
                    if (type.IsInstanceOfType(c)) result.Add(c);
                }
            }
            return result.ToArray();
        }
        public static T[] FindObjectsOfType<T>() where T : Object { return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o); }

        public static T Instantiate<T>(T original) where T : Object { return Instantiate(original, null, false); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, false); }

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            return Clone(original, parent, instantiateInWorldSpace);
        }

        // Copies the whole hierarchy of a GameObject, or of a Component's object (the copy of that component comes back).
        static T Clone<T>(T original, Transform parent, bool worldSpace) where T : Object
        {
            if (IsDead(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            // Any original that is not a GameObject fails this cast with an InvalidCastException,
            // whereas Unity's Instantiate also clones standalone objects such as
            // ScriptableObjects.
            GameObject go = original as GameObject ?? ((Component)(Object)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject root = CopyTree(go, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component)
                {
                    CopyFields(pair.Key, pair.Value, map, 0);
                }
            }
            root.m_Name = go.m_Name + "(Clone)";
            Transform t = root.transform;
            if (parent != null)
            {
                t.Attach(parent);
                if (worldSpace)
                {
                    t.position = go.transform.position;
                    t.rotation = go.transform.rotation;
                }
            }
            else
            {
                SceneManagement.SceneManager.AddRoot(root, null);
            }
            Engine.Refresh(root);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject dst = GameObject.CreateDetached(src.m_Name, src.transform.GetType());
            dst.m_ActiveSelf = src.m_ActiveSelf;
            dst.layer = src.layer;
            dst.tag = src.tag;
            map[src] = dst;
            foreach (Component c in src.m_Components)
            {
                map[c] = c is Transform ? dst.transform : dst.AttachComponent((Component)Activator.CreateInstance(c.GetType()));
            }
            foreach (Transform child in src.transform.m_Children)
            {
                CopyTree(child.gameObject, map).transform.Attach(dst.transform);
            }
            return dst;
        }

        // Serialized state: public instance fields and [SerializeField] fields of the types Unity serializes.
        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = src.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Serializable(f.FieldType))
                    {
                        f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, depth));
                    }
                }
            }
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Serializable(t.GetGenericArguments()[0]);
            }
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || (t.Namespace ?? "").StartsWith("System"))
            {
                return false;
            }
            return t.Assembly == typeof(Object).Assembly && t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false);
        }

        static object CopyValue(object v, Type type, Dictionary<Object, Object> map, int depth)
        {
            // A null field stays null in the copy, unlike Unity's serializer, which has no null
            // for serializable custom classes, arrays or lists and creates a default instance or
            // an empty collection in their place.
            if (v == null || type.IsValueType || v is string)
            {
                return v;
            }
            if (v is Object o)
            {
                return map.TryGetValue(o, out Object m) ? m : o;
            }
            if (v is Array a)
            {
                Type et = type.GetElementType();
                Array r = Array.CreateInstance(et, a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), et, map, depth), i);
                return r;
            }
            if (v is IList l)
            {
                Type et = type.GetGenericArguments()[0];
                IList r = (IList)Activator.CreateInstance(type);
                foreach (object e in l) r.Add(CopyValue(e, et, map, depth));
                return r;
            }
            if (depth >= 10)
            {
                return null;
            }
            object copy = Activator.CreateInstance(v.GetType(), true);
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }
    }
}
