/*
 * Shows a target's hp as a clamped fill ratio on an image found in Init.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class FPSTargetInfoPanel : BasePanel
{

    /// <summary>
    /// 血条
    /// </summary>
    [SerializeField]
    private Image m_Hp;
    [SerializeField]
    private Text m_Txt;

    public FPSTargetInfoPanel(GameObject obj) : base(obj)
    {

    }

    public override void Init()
    {
        base.Init();

        m_Hp = MyGetComponent<Image>("Hp");
        m_Txt = MyGetComponent<Text>("Text");
    }

    public void RefreshUnitHead(int curHp, int maxHp)
    {
        // With curHp 45 and maxHp 60 the fill is 0.75; a value over max is capped at 1.
        this.m_Hp.fillAmount = Mathf.Clamp((float)curHp / (float)maxHp, 0f, 1f); ;
    }
}
