/*
 * Popup for entering a redemption key. Pressing OK with non-empty text shows a tip and closes when
 * the player config already has isKey. Otherwise it shows a message and passes the key to
 * MainMenuWindow.CDKey, and the panel stays open. Tapping the mask closes the panel, and Open
 * clears the input.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class MainMenuCDKeyPanel : BasePanel
{
    [SerializeField]
    private InputField m_KeyInp = null;
    [SerializeField]
    private Button m_OkBtn= null;
    [SerializeField]
    private Image m_Img= null;

    public MainMenuCDKeyPanel(GameObject obj):base(obj) { }

    public override void Init()
    {
        base.Init();
        m_KeyInp = MyGetComponent<InputField>("Key/InputField");
        m_OkBtn = MyGetComponent<Button>("Key/Button");
        m_Img = MyGetComponent<Image>("Mask");

        UIListener.Get(m_OkBtn).onClick += (go) =>
        {
            // An empty field is ignored, and the panel stays open.
            if (!string.IsNullOrEmpty(m_KeyInp.text))
            {
                if (CommonData.GetPlayerConfig().isKey)
                {
                    BaseWindow<BoxWindow>.Instance.ShowOk(CommonData.GetText("common_tips_cdkey7"));
                    Close();
                }
                else
                {
                    BaseWindow<BoxWindow>.Instance.ShowText(CommonData.GetText("common_tips_cdkey8"));
                    // The panel is not closed on this path.
                    BaseWindow<MainMenuWindow>.Instance.CDKey(m_KeyInp.text);
                }
            }
        };
        UIListener.Get(m_Img).onClick += (go) =>
        {
            Close();
        };
    }

    public override void Open()
    {
        gameObject.SetActive(true);
        m_KeyInp.text = string.Empty;
    }

    public override void Close()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Listeners are cleared while the references are still set, and only then are the fields
    /// dropped.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
        m_KeyInp = null;
        UIListener.Clear(m_OkBtn);
        m_OkBtn = null;
        UIListener.Clear(m_Img);
        m_Img = null;
    }
}
