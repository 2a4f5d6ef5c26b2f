/*
 * Dialogue story player that pauses the game. PlayStory with a nonzero group id loads that group's
 * DBStory rows ordered by id, sets the time scale to 0 and shows the first line. Each click on the
 * panel calls PlayStory with no id to show the next line. When the rows run out, the saved time
 * scale comes back, the panel hides and isStory becomes false.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DB;
using System.Linq;

public class StoryWindow : BaseWindow<StoryWindow>
{
    private GameObject m_StoryPanel;
    private Text m_NameTxt;
    private Text m_DialogTxt;
    private Image m_LeftImg;
    private Image m_RightImg;
    private CustomAssetList m_AssetList;

    private int m_StoryIndex;
    private List<DBStory> m_StoryList = new List<DBStory>();
    private float m_LastTimeScale = 0;
    public bool isStory;

    public override void Init(params object[] args)
    {
        base.Init(args);

        // Because 1 is recorded here, calling PlayStory without an id before any story leaves the
        // time scale at 1.
        Time.timeScale = 1;
        m_LastTimeScale = Time.timeScale;

        m_StoryPanel = MyFindChild("StoryPanel");
        m_NameTxt = MyGetComponent<Text>("StoryPanel/Bottom/Name");
        m_DialogTxt = MyGetComponent<Text>("StoryPanel/Bottom/Dialog");
        m_LeftImg = MyGetComponent<Image>("StoryPanel/Bottom/Left");
        m_RightImg = MyGetComponent<Image>("StoryPanel/Bottom/Right");

        // The instantiated story prefab supplies the portrait sprites; false keeps its local
        // layout under this window.
        var assetGo = FrameworkManager<ResourceManager>.Instance.Instantiate("Prefabs/AssetList/Story.prefab");
        assetGo.transform.SetParent(this.transform, false);

        m_AssetList = assetGo.GetComponent<CustomAssetList>();

        m_StoryPanel.SetActive(false);

        UIListener.Get(m_StoryPanel).onClick += (go) =>
        {
            PlayStory();
        };
    }

    public void PlayStory(int id = 0)
    {
        // With two rows: PlayStory(id) shows row 0 and moves the index to 1. A click shows row 1,
        // and the next click finds index 2 >= 2, restores the time scale, hides the panel and
        // clears isStory.
        if (id != 0)
        {
            // A story already showing has paused time; the scale from before it is kept.
            if (!isStory)
            {
                m_LastTimeScale = Time.timeScale;
            }
            Time.timeScale = 0;
            m_StoryIndex = 0;
            List<DBStory> list = DBManager.GetDataList<DBStory>();
            // A group with no rows yields an empty list, so the same call restores the time scale
            // and hides the panel at once.
            m_StoryList = list.Where(o => o.group == id).OrderBy(o => o.id).ToList();
        }

        if (m_StoryIndex < m_StoryList.Count)
        {
            PlayHandler(m_StoryList[m_StoryIndex]);
        }
        else
        {
            Time.timeScale = m_LastTimeScale;
        }
        // Panel visibility and isStory both reflect whether this call showed a line; the index
        // advances either way.
        m_StoryPanel.SetActive(m_StoryIndex < m_StoryList.Count);
        isStory = m_StoryIndex < m_StoryList.Count;
        m_StoryIndex++;
    }

    private void PlayHandler(DBStory data)
    {
        Sprite sprite = null;
        // Sprites are matched by name; with no match the sprite stays null and no portrait is
        // shown.
        foreach (Sprite tmp in m_AssetList.spriteList)
        {
            if (tmp.name == data.image)
            {
                sprite = tmp;
                break;
            }
        }

        // Position 1 uses the left portrait and 2 the right; any other value hides both.
        m_LeftImg.gameObject.SetActive(data.position == 1 && sprite != null);
        m_LeftImg.sprite = data.position == 1 ? sprite : null;
        m_LeftImg.SetNativeSize();
        m_RightImg.gameObject.SetActive(data.position == 2 && sprite != null);
        m_RightImg.sprite = data.position == 2 ? sprite : null;
        m_RightImg.SetNativeSize();
        // Name and dialogue are text keys resolved through CommonData.GetText.
        m_NameTxt.text = CommonData.GetText(data.name);
        m_DialogTxt.text = CommonData.GetText(data.dialogue);
    }

    #region logic
    private void Update()
    {

    }
    #endregion

    public override void Dispose()
    {
        base.Dispose();

        UIListener.Clear(m_StoryPanel);
        m_StoryPanel = null;
        m_NameTxt = null;
        m_DialogTxt = null;
        m_LeftImg = null;
        m_RightImg = null;
        // The asset list was instantiated in Init, so it is disposed here along with the story
        // state.
        m_AssetList.Dispose();
        m_AssetList = null;

        m_StoryList.Clear();
        m_StoryIndex = 0;
        m_LastTimeScale = 0;
        isStory = false;
    }
}
