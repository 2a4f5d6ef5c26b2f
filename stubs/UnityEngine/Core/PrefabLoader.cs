// Part of the plain stand-in for the Unity engine: reads prefab (.prefab) and scene (.unity) files, plain XML of objects and components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace UnityEngine
{
    /// <summary>
    /// &lt;GameObject name active layer tag pos rot scale&gt; holds component elements (short type name, attributes set
    /// fields or properties) and child GameObjects. A scene file is &lt;Scene&gt; with root GameObjects. Object references
    /// are paths: "." is the root, "A/B" a child path from the root (in a scene, or from another root named A).
    /// </summary>
    internal static class PrefabLoader
    {
        static Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        // The objects come back outside every scene, so they get no messages yet.
        internal static List<GameObject> Load(string path, bool scene)
        {
            // Unity's own .prefab and .unity files are YAML. This loader only reads the XML layout
            // described above, so Unity-written files do not load here.
            XElement doc = XElement.Load(path);
            List<(Component c, XElement e, GameObject root)> pending = new List<(Component, XElement, GameObject)>();
            List<GameObject> roots = new List<GameObject>();
            foreach (XElement e in scene ? doc.Elements("GameObject") : new[] { doc })
            {
                GameObject root = GameObject.CreateDetached(null, null);
                roots.Add(Build(e, root, pending));
            }
            foreach ((Component c, XElement e, GameObject root) in pending)
            {
                foreach (XAttribute a in e.Attributes())
                {
                    try
                    {
                        Set(c, a.Name.LocalName, a.Value, root, roots);
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError(path + ": " + e.Name + "." + a.Name + ": " + ex.Message);
                    }
                }
            }
            return roots;
        }

        static GameObject Build(XElement e, GameObject go, List<(Component, XElement, GameObject)> pending)
        {
            GameObject root = go.transform.root.gameObject;
            go.m_Name = (string)e.Attribute("name") ?? "GameObject";
            go.m_ActiveSelf = (string)e.Attribute("active") != "false";
            go.layer = (int?)e.Attribute("layer") ?? 0;
            go.tag = (string)e.Attribute("tag") ?? "Untagged";
            Transform t = go.transform;
            t.m_LocalPosition = (Vector3)Parse((string)e.Attribute("pos") ?? "0,0,0", typeof(Vector3));
            t.m_LocalRotation = (Quaternion)Parse((string)e.Attribute("rot") ?? "0,0,0", typeof(Quaternion));
            t.m_LocalScale = (Vector3)Parse((string)e.Attribute("scale") ?? "1,1,1", typeof(Vector3));
            foreach (XElement child in e.Elements())
            {
                if (child.Name == "GameObject")
                {
                    GameObject c = GameObject.CreateDetached(null, null);
                    c.transform.Attach(go.transform);
                    Build(child, c, pending);
                    continue;
                }
                Type type = FindType(child.Name.LocalName);
                if (type == null)
                {
                    Debug.LogError("Unknown component type " + child.Name);
                    continue;
                }
                Component comp = go.AttachComponent((Component)Activator.CreateInstance(type));
                pending.Add((comp, child, root));
            }
            return go;
        }

        // A component type by short name: the engine's types first, then the game's.
        static Type FindType(string name)
        {
            if (!s_Types.TryGetValue(name, out Type type))
            {
                List<Assembly> assemblies = new List<Assembly> { typeof(Object).Assembly };
                try
                {
                    assemblies.Add(Assembly.Load("Assembly-CSharp"));
                }
                catch (System.IO.IOException)
                {
                }
                assemblies.AddRange(AppDomain.CurrentDomain.GetAssemblies());
                type = assemblies.SelectMany(a => a.GetTypes()).FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract);
                s_Types[name] = type;
            }
            return type;
        }

        static void Set(Component c, string name, string value, GameObject root, List<GameObject> roots)
        {
            for (Type t = c.GetType(); t != null; t = t.BaseType)
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                FieldInfo f = t.GetField(name, flags);
                if (f != null)
                {
                    f.SetValue(c, Convert(value, f.FieldType, root, roots));
                    return;
                }
                PropertyInfo p = t.GetProperties(flags).FirstOrDefault(x => x.Name == name && x.CanWrite);
                if (p != null)
                {
                    p.SetValue(c, Convert(value, p.PropertyType, root, roots));
                    return;
                }
            }
            throw new MissingMemberException("no such field or property");
        }

        static object Convert(string s, Type type, GameObject root, List<GameObject> roots)
        {
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject go = Resolve(s, root, roots);
                if (go == null) throw new ArgumentException("no object at " + s);
                return type == typeof(GameObject) || go == null ? go : go.GetComponent(type);
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                // A blank placeholder asset with this name; an AudioClip takes "name:seconds".
                string[] parts = s.Split(':');
                if (type == typeof(AudioClip))
                {
                    return new AudioClip(parts[0], parts.Length > 1 ? float.Parse(parts[1], CultureInfo.InvariantCulture) : 0);
                }
                Object asset = (Object)Activator.CreateInstance(type, true);
                asset.m_Name = s;
                return asset;
            }
            Type item = type.IsArray ? type.GetElementType() : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
            if (item != null)
            {
                string[] parts = s.Length == 0 ? new string[0] : s.Split(item.IsValueType && !item.IsPrimitive && !item.IsEnum ? ';' : ',');
                IList list = type.IsArray ? Array.CreateInstance(item, parts.Length) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < parts.Length; i++)
                {
                    object v = Convert(parts[i].Trim(), item, root, roots);
                    if (type.IsArray) list[i] = v;
                    else list.Add(v);
                }
                return list;
            }
            return Parse(s, type);
        }

        static object Parse(string s, Type type)
        {
            float[] f = type.IsValueType && !type.IsEnum && type.Assembly == typeof(Object).Assembly
                ? s.Split(',').Select(x => float.Parse(x, CultureInfo.InvariantCulture)).Concat(new float[4]).ToArray() : null;
            if (type == typeof(Vector2)) return new Vector2(f[0], f[1]);
            if (type == typeof(Vector3)) return new Vector3(f[0], f[1], f[2]);
            if (type == typeof(Quaternion)) return Quaternion.Euler(f[0], f[1], f[2]);
            if (type == typeof(Color)) return new Color(f[0], f[1], f[2], s.Count(ch => ch == ',') < 3 ? 1 : f[3]);
            if (type == typeof(Rect)) return new Rect(f[0], f[1], f[2], f[3]);
            if (type == typeof(string)) return s;
            if (type.IsEnum) return Enum.Parse(type, s, true);
            if (type == typeof(bool)) return bool.Parse(s);
            if (type.IsPrimitive) return System.Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
            return Activator.CreateInstance(type, s);
        }

        static GameObject Resolve(string path, GameObject root, List<GameObject> roots)
        {
            if (path == ".")
            {
                return root;
            }
            Transform t = root.transform.Find(path);
            if (t != null)
            {
                return t.gameObject;
            }
            string[] parts = path.Split(new[] { '/' }, 2);
            GameObject other = roots.Find(r => r.m_Name == parts[0]);
            return parts.Length == 1 || other == null ? other : other.transform.Find(parts[1])?.gameObject;
        }
    }
}
