/*
 * Reusable modal message box for plain text, single-confirm and confirm/cancel prompts. Init finds
 * the mask, panel, texts and three buttons, hides them all and wires each click handler once. Each
 * Show call only picks the visible buttons, replaces the stored callbacks and close flag, and
 * reveals the mask and panel. Buttons hide the box before running the stored callback, so a
 * callback that calls Show again leaves the new box visible. Init must run before Show or Hide,
 * because both use the fields it fills.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoxWindow : BaseWindow<BoxWindow>
{
    /// <summary>
    /// Text shows no buttons, Ok shows only the Ok button, and OkCancel shows Ok2 and Cancel.
    /// </summary>
    public enum BoxType
    {
        Text,
        Ok,
        OkCancel,
    }
    public delegate void VoidDelegate();

    public override void Init(params object[] args)
    {
        base.Init(args);

        m_Mask = MyGetComponent<Image>("Mask");
        m_DialogPanel = MyFindChild("DialogPanel");
        m_TitleTxt = MyGetComponent<Text>("DialogPanel/Title");
        m_ContentTxt = MyGetComponent<Text>("DialogPanel/Content");
        m_OkBtn = MyGetComponent<Button>("DialogPanel/Ok");
        m_Ok2Btn = MyGetComponent<Button>("DialogPanel/Ok2");
        m_CancelBtn = MyGetComponent<Button>("DialogPanel/Cancel");

        // Everything starts hidden, so the box stays invisible until a Show call turns the mask
        // and panel on.
        m_Mask.gameObject.SetActive(false);
        m_DialogPanel.SetActive(false);
        m_OkBtn.gameObject.SetActive(false);
        m_Ok2Btn.gameObject.SetActive(false);
        m_CancelBtn.gameObject.SetActive(false);

        // A mask click closes the box only when the last Show passed close as true; a Text box
        // shown with close false has no visible button, so only a Hide call from code closes it.
        UIListener.Get(m_Mask.gameObject).onClick = (go) =>
        {
            if (m_IsClose)
            {
                Hide();
            }
        };

        UIListener.Get(m_OkBtn.gameObject).onClick = (go) =>
        {
            Hide();
            if (m_OnOk != null)
            {
                m_OnOk();
            }
        };

        // Ok2 is the confirm button of the OkCancel layout and runs the same stored ok callback as
        // Ok.
        UIListener.Get(m_Ok2Btn.gameObject).onClick = (go) =>
        {
            Hide();
            if (m_OnOk != null)
            {
                m_OnOk();
            }
        };

        UIListener.Get(m_CancelBtn.gameObject).onClick = (go) =>
        {
            Hide();
            if (m_OnCancel != null)
            {
                m_OnCancel();
            }
        };
    }

    /// <summary>
    /// Passes null for both callbacks, since this layout shows no button that could use them.
    /// </summary>
    public void ShowText(string content, string title = "", bool close = false)
    {
        Show(BoxType.Text, title, content, null, null, close);
    }

    public void ShowOk(string content, VoidDelegate ok = null, string title = "", bool close = false)
    {
        Show(BoxType.Ok, title, content, ok, null, close);
    }

    public void ShowOkCancel(string content, VoidDelegate ok, VoidDelegate cancel = null, string title = "", bool close = false)
    {
        Show(BoxType.OkCancel, title, content, ok, cancel, close);
    }

    /// <summary>
    /// Each call overwrites the previous callbacks and close flag, so a box opened while another is
    /// visible discards the earlier handlers.
    /// </summary>
    public void Show(BoxType type, string title, string content, VoidDelegate ok, VoidDelegate cancel, bool close)
    {
        m_OkBtn.gameObject.SetActive(type == BoxType.Ok);
        m_Ok2Btn.gameObject.SetActive(type == BoxType.OkCancel);
        m_CancelBtn.gameObject.SetActive(type == BoxType.OkCancel);
        m_TitleTxt.text = title;
        m_ContentTxt.text = content;
        m_OnOk = ok;
        m_OnCancel = cancel;
        m_IsClose = close;

        m_Mask.gameObject.SetActive(true);
        m_DialogPanel.SetActive(true);
        // A high sibling index places the container after its siblings, so it draws above the
        // other windows under the same parent.
        container.transform.SetSiblingIndex(100);
    }

    /// <summary>
    /// Only the mask and panel are hidden; callbacks, texts and the close flag stay as they are
    /// until the next Show.
    /// </summary>
    public void Hide()
    {
        m_Mask.gameObject.SetActive(false);
        m_DialogPanel.SetActive(false);
    }

    /// <summary>
    /// Listeners are cleared while the game objects are still reachable, before each field is set
    /// to null.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();

        m_OnOk = null;
        m_OnCancel = null;
        m_IsClose = false;
        UIListener.Clear(m_Mask.gameObject);
        m_Mask = null;
        m_DialogPanel = null;
        m_TitleTxt = null;
        m_ContentTxt = null;
        UIListener.Clear(m_OkBtn.gameObject);
        m_OkBtn = null;
        UIListener.Clear(m_Ok2Btn.gameObject);
        m_Ok2Btn = null;
        UIListener.Clear(m_CancelBtn.gameObject);
        m_CancelBtn = null;
    }

    /// <summary>
    /// Shared by the Ok and Ok2 buttons; it may be null, which is checked before each call.
    /// </summary>
    private VoidDelegate m_OnOk;
    private VoidDelegate m_OnCancel;
    private bool m_IsClose = false;
    private Image m_Mask;
    private GameObject m_DialogPanel;
    private Text m_TitleTxt;
    private Text m_ContentTxt;
    private Button m_OkBtn;
    private Button m_Ok2Btn;
    private Button m_CancelBtn;
}
