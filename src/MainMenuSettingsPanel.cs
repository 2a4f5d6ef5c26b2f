/*
 * Runs the main-menu settings panel. Init looks up its child widgets by path and binds the
 * vibration and gyro toggles to CommonData flags. It also fills the language dropdown from a
 * config parameter and wires the add and subtract buttons to step the gyro offset. Open loads the
 * saved offset into m_Offset and records the current language each time the panel shows. Close
 * compares the language against that record to decide whether to offer a main-menu reload.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class MainMenuSettingsPanel : BasePanel
{
    [SerializeField]
    private Toggle m_VibrateTog;
    [SerializeField]
    private Toggle m_GyroTog;
    [SerializeField]
    private Dropdown m_LanguageDrop;
    [SerializeField]
    private Scrollbar m_Scrollbar;
    [SerializeField]
    private Button m_AddBtn;
    [SerializeField]
    private Button m_SubBtn;
    [SerializeField]
    private Text m_ValueTxt;
    [SerializeField]
    private Image m_Img;
    /// <summary>
    /// Gyro offset as a whole percentage kept between 1 and 100; CommonData.GyroOffset holds the
    /// same value divided by 100.
    /// </summary>
    private float m_Offset;
    /// <summary>
    /// Language in effect when Open last ran, compared in Close to detect a change.
    /// </summary>
    private BaseData.LanguageType m_Language;

    public MainMenuSettingsPanel(GameObject obj) : base(obj)
    {

    }

    public override void Init()
    {
        base.Init();
        m_Scrollbar = this.MyGetComponent<Scrollbar>("GyroValue/Scrollbar");
       
        m_AddBtn = this.MyGetComponent<Button>("GyroValue/Add");
       
        m_SubBtn = this.MyGetComponent<Button>("GyroValue/Sub");
       
        m_ValueTxt = this.MyGetComponent<Text>("GyroValue/Value");
        m_Img = this.MyGetComponent<Image>("Mask");
        m_VibrateTog = this.MyGetComponent<Toggle>("Vibrate");
        m_GyroTog = this.MyGetComponent<Toggle>("Gyro");
        m_LanguageDrop = this.MyGetComponent<Dropdown>("Language/Dropdown");
        UIListener.Get(m_Scrollbar).isFocus = false;
        UIListener.Get(m_AddBtn).onClick += (go) =>
        {
            SetOffset(10);
        };
        UIListener.Get(m_SubBtn).onClick += (go) =>
        {
            SetOffset(-10);
        };
        UIListener.Get(m_Img).onClick += (go) =>
        {
            Close();
        };
        m_VibrateTog.isOn = CommonData.IsVibrate;
        m_GyroTog.isOn = CommonData.IsGyro;
        UIListener.Get(m_VibrateTog).onClick += (go) =>
        {
            CommonData.IsVibrate = m_VibrateTog.isOn;
        };
        UIListener.Get(m_GyroTog).onClick += (go) =>
        {
            CommonData.IsGyro = m_GyroTog.isOn;
        };

        string paramString = CommonData.GetParam("mainmenu_languagelist");
        // Expected format is "value,label;value,label". An entry without a comma throws on
        // fields[1], and a trailing ';' yields an empty entry that does the same.
        string[] entries = paramString.Split(';');
        List<string> values = new List<string>();
        List<string> langs = new List<string>();
        foreach (string entry in entries)
        {
            string[] fields = entry.Split(',');
            values.Add(fields[0]);
            langs.Add(fields[1]);
        }
        m_LanguageDrop.ClearOptions();
        m_LanguageDrop.AddOptions(langs);
        // Dropdown indexes start at 0 while the language enum is shifted by one, so enum value 1
        // selects the first option; the select handler adds the 1 back.
        m_LanguageDrop.value = (int)BaseData.language-1;
        UIListener.Get(m_LanguageDrop).onSelect += (go) =>
        {
            BaseData.LanguageType type =  (BaseData.LanguageType)( m_LanguageDrop.value+1);
            BaseData.language = type;
            BaseData.SetGameLanguage(type);
        };
    }

    /// <summary>
    /// Steps the offset, clamps it to 1..100, then pushes it to CommonData, the scrollbar and the
    /// label. When the current value is at most 1 it restarts from 0, so steps land on multiples of
    /// 10: from 1, +10 gives 10 rather than 11; from 10, -10 gives 0, which clamps back to 1.
    /// </summary>
    void SetOffset(float value)
    {
        if(m_Offset<=1)
        {
            m_Offset = 0;
        }
        m_Offset += value;
        if (m_Offset >100)
        {
            m_Offset = 100;
        }
        if (m_Offset < 1)
        {
            m_Offset = 1;
        }
        CommonData.GyroOffset = m_Offset/100.0f;
        m_Scrollbar.value = m_Offset/100.0f;
        m_ValueTxt.text = string.Format("{0}", m_Offset);
    }

    public void Open()
    {
        this.gameObject.SetActive(true);
        // SetOffset(0) clamps the loaded value and refreshes the widgets, e.g. a stored 0 becomes
        // 1 and is saved back as 0.01.
        m_Offset = CommonData.GyroOffset * 100;
        SetOffset(0);
        m_Language = BaseData.language;
    }

    /// <summary>
    /// Hides the panel. If the language differs from the one recorded in Open, it asks for
    /// confirmation. On OK it closes the main menu and shows the loading window, then schedules
    /// through TimeManager with a value of 1 to reopen the main menu and hide the loading display.
    /// </summary>
    private void Close()
    {
        this.gameObject.SetActive(false);
        if (BaseData.language != m_Language)
        {
            BaseWindow<BoxWindow>.Instance.ShowOkCancel(CommonData.GetText("common_tips_language"), () =>
            {
                FrameworkManager<WindowManager>.Instance.Close<MainMenuWindow>();
                FrameworkManager<WindowManager>.Instance.Open<LoadingWindow>();
                TimeManager.Add(1, () =>
                {
                    FrameworkManager<WindowManager>.Instance.Open<MainMenuWindow>();
                    BaseWindow<LoadingWindow>.Instance.ShowLoading(false);
                }, TimeManager.TimeType.Normal);
            }, null, string.Empty, false);
        }
    }

    /// <summary>
    /// Removes the handlers bound in Init and drops the widget references; m_Offset returns to 0 so
    /// the next Open reloads it from CommonData.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
        UIListener.Clear(m_VibrateTog);
        m_VibrateTog = null;
        UIListener.Clear(m_GyroTog);
        m_GyroTog = null;
        UIListener.Clear(m_LanguageDrop);


        UIListener.Clear(m_Scrollbar);
        m_Scrollbar = null;

        UIListener.Clear(m_AddBtn);
        m_AddBtn = null;
       
        UIListener.Clear(m_SubBtn);
        m_SubBtn = null;
       
        m_ValueTxt = null;
        UIListener.Clear(m_Img);
        m_Img = null;
        m_Offset = 0;
    }
    
}
