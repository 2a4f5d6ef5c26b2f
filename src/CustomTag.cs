using UnityEngine;

/// <summary>
/// 自定义标签，单位按 名称+标签 查找挂点
/// </summary>
public class CustomTag : MonoBehaviour
{
    public new string tag;
}
