// Part of the plain stand-in for the Unity engine: GameObject with its components, activation and lookups.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum PrimitiveType
    {
        Sphere, Capsule, Cylinder, Cube, Plane, Quad
    }

    public sealed class GameObject : Object
    {
        internal List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal SceneData m_Scene;
        Transform m_Transform;

        /// <summary>
        /// Layer is a plain field here and takes any int, while Unity's GameObject.layer is a
        /// property that logs an error for values outside 0 to 31.
        /// </summary>
        public int layer;
        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, where setting a tag that is
        /// not defined in the project throws.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }

        public GameObject(string name, params Type[] components)
        {
            m_Name = name;
            AttachComponent(new Transform());
            SceneManager.AddRoot(this, null);
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        GameObject(string name, Type transformType)
        {
            m_Name = name;
            AttachComponent((Transform)Activator.CreateInstance(transformType));
        }

        // An object outside every scene (an asset, or a copy under construction): it gets no messages.
        internal static GameObject CreateDetached(string name, Type transformType)
        {
            return new GameObject(name, transformType ?? typeof(Transform));
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            // Every primitive type gets the same components here: a MeshRenderer and a
            // BoxCollider, with no MeshFilter or mesh. Unity adds a MeshFilter with the shape's
            // mesh and a collider that matches the shape: SphereCollider for Sphere,
            // CapsuleCollider for Capsule and Cylinder, BoxCollider for Cube, and MeshCollider for
            // Plane and Quad.
            GameObject go = new GameObject(type.ToString());
            go.AddComponent<MeshRenderer>();
            go.AddComponent<BoxCollider>();
            return go;
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        public Scene scene { get { return new Scene(transform.root.gameObject.m_Scene); } }
        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy { get { return m_ActiveSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        // True while the object belongs to a loaded scene (or to the kept objects).
        internal bool IsLive { get { GameObject r = transform.root.gameObject; return r.m_Scene != null && !r.m_Dying; } }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf != value)
            {
                m_ActiveSelf = value;
                Engine.Refresh(this);
            }
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            }
            Component c = AttachComponent((Component)Activator.CreateInstance(type));
            Engine.RefreshComponent(c);
            return c;
        }

        internal Component AttachComponent(Component c)
        {
            c.m_GameObject = this;
            if (c is Transform t)
            {
                // A RectTransform replaces the plain Transform in place.
                Transform old = m_Transform;
                m_Transform = t;
                if (old == null)
                {
                    m_Components.Insert(0, t);
                    return t;
                }
                t.m_LocalPosition = old.m_LocalPosition;
                t.m_LocalRotation = old.m_LocalRotation;
                t.m_LocalScale = old.m_LocalScale;
                t.m_Parent = old.m_Parent;
                t.m_Children = old.m_Children;
                t.m_Parent?.m_Children.Insert(t.m_Parent.m_Children.IndexOf(old), t);
                t.m_Parent?.m_Children.Remove(old);
                foreach (Transform child in t.m_Children) child.m_Parent = t;
                m_Components[0] = t;
                old.m_Destroyed = true;
                return t;
            }
            m_Components.Add(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
            }
            return null;
        }

        public T[] GetComponents<T>() { return Array.ConvertAll(GetComponents(typeof(T)), c => (T)(object)c); }

        public Component[] GetComponents(Type type)
        {
            return m_Components.FindAll(c => type.IsInstanceOfType(c) && !c.m_Destroyed).ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }

        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            Component[] all = GetComponentsInChildren(type, includeInactive);
            return all.Length > 0 ? all[0] : null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => (T)(object)c);
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            List<Component> result = new List<Component>();
            if (includeInactive || activeInHierarchy)
            {
                Collect(type, includeInactive, result);
            }
            return result.ToArray();
        }

        void Collect(Type type, bool includeInactive, List<Component> result)
        {
            result.AddRange(GetComponents(type));
            foreach (Transform child in transform.m_Children)
            {
                if (includeInactive || child.gameObject.m_ActiveSelf) child.gameObject.Collect(type, includeInactive, result);
            }
        }

        public T GetComponentInParent<T>(bool includeInactive = false) { return (T)(object)GetComponentInParent(typeof(T), includeInactive); }

        public Component GetComponentInParent(Type type, bool includeInactive = false)
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                Component c = includeInactive || t.gameObject.activeInHierarchy ? t.gameObject.GetComponent(type) : null;
                if (c != null) return c;
            }
            return null;
        }

        public void SendMessage(string methodName, object value = null)
        {
            bool received = false;
            if (activeInHierarchy)
            {
                foreach (Component c in m_Components.ToArray())
                {
                    MethodInfo m = c is MonoBehaviour ? Engine.FindMethod(c.GetType(), methodName, value) : null;
                    if (m != null)
                    {
                        received = true;
                        Engine.Invoke(m, c, m.GetParameters().Length == 0 ? null : new[] { value });
                    }
                }
            }
            if (!received)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        // A name or a path ("A/B/C"); only active objects of the loaded scenes are found.
        public static GameObject Find(string name)
        {
            string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
            foreach (GameObject root in SceneManager.AllRoots())
            {
                GameObject go = Find(root, parts[0], parts.Length > 1 ? parts[1] : null, !name.StartsWith("/"));
                if (go != null) return go;
            }
            return null;
        }

        static GameObject Find(GameObject go, string first, string rest, bool deep)
        {
            if (!go.m_ActiveSelf)
            {
                return null;
            }
            if (go.m_Name == first)
            {
                Transform t = rest == null ? go.transform : go.transform.Find(rest);
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            if (deep)
            {
                foreach (Transform child in go.transform.m_Children)
                {
                    GameObject r = Find(child.gameObject, first, rest, true);
                    if (r != null) return r;
                }
            }
            return null;
        }
    }
}
