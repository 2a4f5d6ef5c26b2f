/*
 * Helpers that reach a child GameObject by a path relative to a given object, and put a Transform
 * back to its local defaults; the lookups give null when nothing is found.
 */
using UnityEngine;

/// <summary>
/// GameObject、Transform 扩展方法
/// </summary>
public static class GameObjectExtension
{
    /// <summary>
    /// 按相对路径查找子节点，找不到返回null
    /// </summary>
    public static GameObject FindChild(this GameObject go, string path)
    {
        // Transform.Find follows a slash-separated path under this transform, such as
        // "Panel/Button", and searches only along that path, not the whole hierarchy.
        Transform child = go.transform.Find(path);
        return child != null ? child.gameObject : null;
    }

    /// <summary>
    /// Null both when the path finds no child and when the child has no T.
    /// </summary>
    public static T GetComponent<T>(this GameObject go, string path) where T : Component
    {
        GameObject child = go.FindChild(path);
        return child != null ? child.GetComponent<T>() : null;
    }

    public static T AddComponent<T>(this GameObject go, string path) where T : Component
    {
        return go.FindChild(path).AddComponent<T>();
    }

    /// <summary>
    /// 重置本地坐标、旋转、缩放
    /// </summary>
    public static void LocalReset(this Transform t)
    {
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
    }
}
