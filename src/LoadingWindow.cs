/*
 * Loading overlay: Init attaches a DontDestroy component, and ShowLoading only shows or hides the
 * window.
 */
using UnityEngine;

public class LoadingWindow : BaseWindow<LoadingWindow>
{
    public override void Init(params object[] args)
    {
        base.Init(args);

        MyAddComponent<DontDestroy>();
    }

    public void ShowLoading(bool show)
    {
        MySetActive(show);
    }
}
