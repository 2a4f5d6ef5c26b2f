// Part of the plain stand-in for the Unity engine: the Java bridge; a "Java class" is the C# type of the same full name.
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        internal Type m_Class;

        public void CallStatic(string methodName, params object[] args)
        {
            m_Class.InvokeMember(methodName, BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Static, null, null, args);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        // As a class loader finds it: in the loaded assemblies, else in the assembly named after its package.
        public AndroidJavaClass(string className)
        {
            m_Class = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className)).FirstOrDefault(t => t != null)
                ?? Assembly.Load(className.Substring(0, className.LastIndexOf('.'))).GetType(className, true);
        }
    }
}
