/*
 * Intro cutscene screen: Init starts the intro music and a looping fade on the tips text. The
 * window then moves on to the main menu when the cutscene animation reports its exit or when the
 * window is clicked. Both routes go through NextHandler, which hides the window, removes the
 * animation event component and, after a short wait, closes the window and loads the menu scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class CGWindow : BaseWindow<CGWindow>
{
    public override void Init(params object[] args)
    {
        base.Init(args);

        m_TipsTxt = MyGetComponent<Text>("CGPanel/Tips");
        m_CAE = MyGetComponent<CustomAnimationEvent>("CGPanel");

        m_CAE.onExit = () =>
        {
            NextHandler();
        };

        UIListener.Get(container).onClick = (go) =>
        {
            NextHandler();
        };

        // Fades the tips alpha to 0.5 over one second and back again without end, since the loop
        // count is -1; Dispose has to Kill it.
        m_Tween = DOTween.ToAlpha(() => m_TipsTxt.color,
            r => m_TipsTxt.color = r, 0.5f, 1f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutCirc);

        FrameworkManager<SoundManager>.Instance.PlayBGM("m_cutscene_intro_velnelor");
    }

    private void NextHandler()
    {
        MySetActive(false);
        m_CAE.enabled = false;
        // Removing the event component means a later exit event from the animation cannot start a
        // second transition.
        Object.Destroy(m_CAE);

        StartCoroutine(Delay());
    }

    private IEnumerator Delay()
    {
        yield return new WaitForSeconds(0.2f);
        FrameworkManager<WindowManager>.Instance.Close<CGWindow>();
        FrameworkManager<SceneManager>.Instance.LoadScene("Scenes/$MainMenu.unity");
    }

    public override void Dispose()
    {
        base.Dispose();

        m_TipsTxt = null;
        m_Tween.Kill();
        m_Tween = null;

        m_CAE = null;
    }

    private Text m_TipsTxt = null;
    private CustomAnimationEvent m_CAE = null;
    private Tween m_Tween = null;
}
