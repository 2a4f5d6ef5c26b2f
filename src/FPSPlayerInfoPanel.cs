/*
 * Shows the main player's hp and shield as "current/max" text and as fill bars, all found by child
 * path in Init, so Init must run before either refresh.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class FPSPlayerInfoPanel : BasePanel
{

    /// <summary>
    /// 自身Hp条
    /// </summary>
    [SerializeField]
    private Image m_HpBar;
    [SerializeField]
    private Text m_HpTxt;

    /// <summary>
    /// 自身护盾条
    /// </summary>
    [SerializeField]
    private Image m_ShieldBar;
    [SerializeField]
    private Text m_ShieldTxt;

    public FPSPlayerInfoPanel(GameObject obj) : base(obj)
    {

    }

    public override void Init()
    {
        base.Init();

        m_HpBar = MyGetComponent<Image>("Hp/Bar");
        m_HpTxt = MyGetComponent<Text>("Hp/Text");
        m_ShieldBar = MyGetComponent<Image>("Shield/Bar");
        m_ShieldTxt = MyGetComponent<Text>("Shield/Text");
    }

    public void RefreshPlayerHp(int current, int max)
    {
        m_HpTxt.text = string.Format("{0}/{1}", current, max);
        // The fill is the ratio clamped to 0–1: 30/120 gives 0.25, and 150/100 is capped at 1.
        m_HpBar.fillAmount = Mathf.Clamp((float)(current) / (float)(max), 0f, 1f);
    }

    public void RefreshPlayerShield(int current, int max)
    {
        m_ShieldTxt.text = string.Format("{0}/{1}", current, max);
        // Same ratio and clamp as the hp bar, applied to the shield.
        m_ShieldBar.fillAmount = Mathf.Clamp((float)(current) / (float)(max), 0f, 1f);
    }
}
