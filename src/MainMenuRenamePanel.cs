/*
 * Popup for changing the player name. Open fills the field with the current name. Pressing OK with
 * non-empty text saves it, raises MainMenu.Rename so the mode panel refreshes its label, and
 * closes. Tapping the mask closes without saving.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class MainMenuRenamePanel : BasePanel
{
    [SerializeField]
    private InputField m_NameInp = null;
    [SerializeField]
    private Button m_OkBtn= null;
    [SerializeField]
    private Image m_Img= null;

    public MainMenuRenamePanel(GameObject obj):base(obj) { }

    public override void Init()
    {
        base.Init();
        m_NameInp = MyGetComponent<InputField>("Name/InputField");
        m_OkBtn = MyGetComponent<Button>("Name/Button");
        m_Img = MyGetComponent<Image>("Mask");

        UIListener.Get(m_OkBtn).onClick += (go) =>
        {
            // Empty input is ignored and the panel stays open, so a name is never set to empty
            // here.
            if (!string.IsNullOrEmpty(m_NameInp.text))
            {
                CommonData.SetPlayerName(m_NameInp.text);
                EventManager.TriggerEvent("MainMenu.Rename");
                // The event is raised before the panel closes, so listeners read the name just
                // saved.
                Close();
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
        m_NameInp.text = CommonData.GetPlayerName();
    }

    public override void Close()
    {
        gameObject.SetActive(false);
    }

    public override void Dispose()
    {
        base.Dispose();
        m_NameInp = null;
        UIListener.Clear(m_OkBtn);
        m_OkBtn = null;
        UIListener.Clear(m_Img);
        m_Img = null;
    }
}
