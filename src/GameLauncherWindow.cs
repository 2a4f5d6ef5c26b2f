/*
 * Language picker: on OK it turns the dropdown choice into a language, applies and stores it,
 * hides the picker and, after 0.2 seconds, loads the cutscene scene.
 */
using UnityEngine;
using System.Collections;
using System;

using UnityEngine.UI;

public class GameLauncherWindow : MonoBehaviour
{
    public GameObject language;
    public Dropdown languageDropdown;
    public Button okBtn;

    private void Start()
    {
        language.SetActive(false);

        UIListener.Get(okBtn.gameObject).onClick += (go) =>
        {
            // Dropdown index 0 maps to enum value 1, index 1 to 2, and so on, so enum value 0 can
            // never be picked here.
            BaseData.LanguageType type = (BaseData.LanguageType)Enum.ToObject(typeof(BaseData.LanguageType), languageDropdown.value + 1);
            BaseData.SetGameLanguage(type);
            BaseData.language = type;
            language.SetActive(false);
            StartCoroutine(DelayLoad());
        };
    }

    // Update is called once per frame
    void Update()
    {
    }

    private IEnumerator DelayLoad()
    {
        yield return new WaitForSeconds(0.2f);
        // The loading flag is cleared right before the scene load is requested.
        FrameworkManager<SceneManager>.Instance.IsLoading = false;
        FrameworkManager<SceneManager>.Instance.LoadScene("Scenes/$CG.unity");
    }
}
