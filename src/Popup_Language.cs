/*
 * Builds one button per available language from a template and switches the game's language when
 * one is tapped. Initialize clones the template for each language code, labels it with that
 * language's localized name and a flag sprite, and then destroys the template. The current
 * language's button is dimmed and disabled by ToggleButtons. A tap switches the language, updates
 * the buttons and notifies the game manager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Popup_Language : Popup
{
    public class LanguageButton
    {
        public Image flag = null;
        public Button button = null;
        public TextMeshProUGUI label = null;
    }

    public Button buttonTemplate = null;

    /// <summary>
    /// Filled in the same loop as languages, so index i in this list and in languages always refer
    /// to the same language.
    /// </summary>
    private List<LanguageButton> languageButtons = new List<LanguageButton>();
    private string[] languages = null;

    public override void Initialize()
    {
        base.Initialize();

        string currentLanguage = Language.CurrentLanguage().ToString();

        languages = Language.GetLanguages();
        for (int i = 0; i < languages.Length; i++)
        {
            LanguageButton newLanguageButton = new LanguageButton();
            // Each clone joins the template's parent with the template's scale, so it takes the
            // same place in the layout. For the code "en" the label key is "LANGUAGE_en" and the
            // sprite path is "UI/Languages/EN".
            newLanguageButton.button = Instantiate(buttonTemplate);
            newLanguageButton.button.transform.SetParent(buttonTemplate.transform.parent);
            newLanguageButton.button.transform.localScale = buttonTemplate.transform.localScale;
            newLanguageButton.label = newLanguageButton.button.GetComponentInChildren<TextMeshProUGUI>();
            newLanguageButton.label.text = Language.Get("LANGUAGE_" + languages[i]);
            newLanguageButton.flag = newLanguageButton.button.transform.FindChild("Flag").GetComponent<Image>();
            newLanguageButton.flag.sprite = Resources.Load("UI/Languages/" + languages[i].ToUpper(), typeof(Sprite)) as Sprite;
            languageButtons.Add(newLanguageButton);
        }
        // The template is gone after this, so Initialize must not run a second time on the same
        // popup.
        Destroy(buttonTemplate.gameObject);

        // Matched by exact string; if no code equals the current language, no button is dimmed.
        for (int i = 0; i < languages.Length; i++)
        {
            if(languages[i] == currentLanguage)
            {
                ToggleButtons(i);
                break;
            }
        }
    }

    public override void Setup()
    {
        base.Setup();
    }

    public override void Tick()
    {
        base.Tick();

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnClickClose();
        }
    }

    public void OnClickLanguage(GameObject button)
    {
        for (int i = 0; i < languageButtons.Count; i++)
        {
            // The tapped button is found by GameObject identity, and its index selects the code
            // from languages.
            if(button == languageButtons[i].button.gameObject)
            {
                Language.SwitchLanguage(languages[i]);
                ToggleButtons(i);
                GameManager.Instance.ChangedLanguage();
                return;
            }
        }
        // Reached only when the passed object is not one of the built buttons; nothing changes in
        // that case.
        Debug.Log("Not Found");
    }

    public void OnClickClose()
    {
        PopOut();
    }

    private void ToggleButtons(int selectedIndex)
    {
        for (int i = 0; i < languageButtons.Count; i++)
        {
            languageButtons[i].button.interactable = !(selectedIndex == i);
            // Every label is reset because switching language changes the localized names of all
            // buttons, not only the selected one.
            languageButtons[i].label.text = Language.Get("LANGUAGE_" + languages[i]);
            Color color = languageButtons[i].label.color;
            Color flagColor = languageButtons[i].flag.color;
            if (selectedIndex == i)
            {
                // The selected button is half transparent and not interactable; all others are
                // fully opaque and clickable.
                flagColor.a = 0.5f;
                color.a = 0.5f;
            }
            else
            {
                flagColor.a = 1;
                color.a = 1;
            }
            languageButtons[i].flag.color = flagColor;
            languageButtons[i].label.color = color;
        }
    }
}
