/*
 * Sets the sibling TextMeshProUGUI's text to the string Language.Get returns for keyValue, turning
 * literal "\n" sequences and "<BR>" into line breaks. The text is refreshed in Awake, on each
 * OnEnable and whenever ChangedLanguage is called.
 */
using UnityEngine;
using TMPro;
using System;

[RequireComponent(typeof(TextMeshProUGUI))]

public class LocalizeTMProText : MonoBehaviour
{
    public string keyValue;
    private TextMeshProUGUI textMesh;

    public void Awake()
    {
        textMesh = GetComponent<TextMeshProUGUI>();
        LocalizeTextMesh(keyValue);
    }

    void OnEnable()
    {
        LocalizeTextMesh(keyValue);
    }

    public void LocalizeTextMesh(string keyValue)
    {
        if (keyValue == null)
        {
            Debug.LogError("Please set the KeyValue that should be used for this TextMesh (" + name + ")");
            return;
        }
        // textMesh stays null until Awake has cached it, so any earlier call does nothing.
        if (textMesh == null) { return; }
        textMesh.text = Language.Get(keyValue).Replace("\\n", "\n").Replace("<BR>", "\n");
    }

    public void ChangedLanguage(LanguageCode code)
    {
        // The code argument is not used; Language.Get is asked again for keyValue.
        LocalizeTextMesh(keyValue);
    }
}
