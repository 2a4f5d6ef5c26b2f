/*
 * Holds sprites and audio clips assigned in the Inspector. Dispose only empties both lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 资源列表，在预制体上配置图片和声音
/// </summary>
public class CustomAssetList : MonoBehaviour, IDisposable
{
    public List<Sprite> spriteList = new List<Sprite>();
    public List<AudioClip> audioList = new List<AudioClip>();

    /// <summary>
    /// Only the references held in the lists are dropped.
    /// </summary>
    public void Dispose()
    {
        spriteList.Clear();
        audioList.Clear();
    }
}
