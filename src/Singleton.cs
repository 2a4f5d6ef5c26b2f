/// <summary>
/// 普通类单例，第一次访问时创建
/// </summary>
public class Singleton<T> where T : class, new()
{
    /// <summary>
    /// Shared by every caller of Instance for this T; nothing resets it once set.
    /// </summary>
    private static T m_Instance = null;

    public static T Instance
    {
        get
        {
            if (m_Instance == null)
            {
                // Needs T's public parameterless constructor, which the new() constraint
                // guarantees.
                m_Instance = new T();
            }
            return m_Instance;
        }
    }
}
