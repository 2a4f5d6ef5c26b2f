// Part of the plain stand-in for the Unity engine: the UnityEngine.Networking namespace, which the scripts only import.
namespace UnityEngine.Networking
{
    internal static class NetworkingNamespace
    {
    }
}
