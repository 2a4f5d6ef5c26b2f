/*
 * Plays audio clips by name from CustomAssetList prefabs loaded in Init, using a pool of
 * AudioSource objects keyed by integer ID. Init must run first, because Play clones m_TempNode,
 * which Init creates. A source whose clip is null counts as free: Remove frees a source by nulling
 * its clip, and Play reuses a free source or clones a new one. Non-looping sounds free themselves
 * through TimeManager once the clip's length has passed. Background music is a looping sound whose
 * ID is kept in m_BGMID.
 */
using System.Collections.Generic;
using UnityEngine;

//声音管理器
public class SoundManager : FrameworkManager<SoundManager>
{
    private GameObject m_TempNode;
    [SerializeField]
    private List<CustomAssetList> m_List = new List<CustomAssetList>();
    /// <summary>
    /// Keys run from 1 upward in order of creation; entries are only freed, never removed, so IDs
    /// stay stable.
    /// </summary>
    private Dictionary<int, AudioSource> m_AudioList = new Dictionary<int, AudioSource>();

    /// <summary>
    /// -1 means no music is playing; Remove(-1) finds no key and does nothing.
    /// </summary>
    private int m_BGMID = -1;
    public override void Init(params object[] args)
    {
        base.Init(args);
        // The guard turns later calls into no-ops, although SceneManager calls Init after every
        // scene load.
        if (!m_IsInit)
        {
            m_IsInit = true;
            List<string> soundPrefabPathList = new List<string>();
            Singleton<CustomFramework>.Instance.SoundManagerInit(ref soundPrefabPathList);

            foreach (string path in soundPrefabPathList)
            {
                // Instantiate returns null for a prefab that fails to load, and the next line then
                // throws.
                GameObject listObject = FrameworkManager<ResourceManager>.Instance.Instantiate(path);
                listObject.transform.SetParent(gameObject.transform);
                CustomAssetList list = listObject.GetComponent<CustomAssetList>();
                m_List.Add(list);
            }

            // Template that each new pooled source is cloned from, so every clone starts with a
            // single AudioSource.
            m_TempNode = new GameObject("TempNode");
            m_TempNode.transform.SetParent(gameObject.transform, false);
            m_TempNode.AddComponent<AudioSource>();

        }
    }

    /// <summary>
    /// 播放背景音乐
    /// </summary>
    public void PlayBGM(string name)
    {
        // The old music source is freed first, so the new track may reuse that same source and ID.
        Remove(m_BGMID);
        m_BGMID = Play(name, Vector3.zero, true);
    }

    /// <summary>
    /// 停止背景音乐
    /// </summary>
    public void StopBGM()
    {
        Remove(m_BGMID);
        m_BGMID = -1;
    }

    public int Play(string name, bool loop = false)
    {
        return Play(name, Vector3.zero, loop);
    }

    public int Play(string name, Vector3 position, bool loop = false)
    {
        return Play(name, position, 1.0f, loop);
    }
    
    /// <summary>
    /// 播放音效
    /// </summary>
    /// <param name="name">音效被记录的名字</param>
    /// <param name="position">音效播放位置</param>
    /// <param name="volume">音效播放位置音量</param>
    /// <param name="loop">是否循环</param>
    /// <returns>实例ID，可用来指定暂停|重新播放|停止的音效</returns>
    public int Play(string name, Vector3 position, float volume, bool loop = false)
    {
        if (string.IsNullOrEmpty(name))
        {
            return -1;
        }

        AudioClip clip = GetClip(name);
        if (clip == null)
        {
            return -1;
        }

        int id = -1;
        AudioSource source = null;

        // The first source found with no clip is reused.
        foreach (KeyValuePair<int, AudioSource> pair in m_AudioList)
        {
            if (pair.Value.clip == null)
            {
                id = pair.Key;
                source = pair.Value;
                break;
            }
        }

        if (id == -1 && source== null)
        {
            GameObject go = Instantiate(m_TempNode, gameObject.transform, false);
            source = go.GetComponent<AudioSource>();
            // The new key is Count + 1 and the id is read after the add. With three entries, key 4
            // is added, Count becomes 4 and id is 4.
            m_AudioList.Add(m_AudioList.Count + 1, source);
            id = m_AudioList.Count;
        }


        // The node is renamed to the sound name and moved before playback starts; loop and volume
        // are set right after Play in the same call.
        source.gameObject.name = name;
        source.gameObject.transform.position = position;
        source.clip = clip;
        source.Play();
        source.loop = loop;
        source.volume = volume;

        if(loop == false)
        {
            // Non-looping sounds free their source after clip.length seconds of TimeManager Normal
            // time, unless it was freed early and another sound has taken it since.
            TimeManager.Add(clip.length, () => {
                if (source.clip == clip)
                    Remove(id);
            }, TimeManager.TimeType.Normal);
        }
       
        return id;
    }

    /// <summary>
    /// 移除声音
    /// </summary>
    /// <param name="id"></param>
    public void Remove(int id)
    {
        // Unknown IDs are ignored.
        if (m_AudioList.ContainsKey(id))
        {
            m_AudioList[id].clip = null;
        }
    }

    public void Clear()
    {
        // Remove changes each source's clip, not the dictionary, so enumerating while removing
        // does not throw.
        foreach (KeyValuePair<int, AudioSource> pair in m_AudioList)
        {
            Remove(pair.Key);
        }
    }

    private AudioClip GetClip(string name)
    {
        // Searches every list linearly, and the first clip whose name matches wins when names
        // repeat.
        foreach (CustomAssetList list in m_List)
        {
            foreach (AudioClip clip in list.audioList)
            {
                if (clip.name == name)
                {
                    return clip;
                }
            }
        }
        return null;
    }
}
