// Stand-in for the localization asset (Language, LanguageCode): texts come from
// Resources/Languages/<CODE>.txt beside the build output, one "KEY=text" a line. The chosen language
// is kept on the device (language.txt under Application.persistentDataPath) and read back on first use
// after a launch (Engine.Reset ends one); a key with no text gives the key itself.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public enum LanguageCode
{
    EN,
    ZH
}

public static class Language
{
    static LanguageCode currentLanguage;
    static Dictionary<string, string> texts = null;

    public static string Get(string key)
    {
        string text;
        if (key != null && Texts().TryGetValue(key, out text))
        {
            return text;
        }
        return key;
    }

    public static LanguageCode CurrentLanguage()
    {
        Texts();
        return currentLanguage;
    }

    public static string[] GetLanguages()
    {
        return System.Enum.GetNames(typeof(LanguageCode));
    }

    // Unknown names are ignored. Every active root object is told with ChangedLanguage(LanguageCode).
    public static void SwitchLanguage(string language)
    {
        LanguageCode code;
        if (!System.Enum.TryParse(language, true, out code))
        {
            return;
        }

        currentLanguage = code;
        texts = Load(code);
        File.WriteAllText(LanguageFile(), code.ToString());

        foreach (Transform t in Object.FindObjectsOfType<Transform>())
        {
            if (t.parent == null)
            {
                t.gameObject.BroadcastMessage("ChangedLanguage", code, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    // The launch forgets the texts; the next use reads the chosen language back.
    internal static void Forget()
    {
        texts = null;
    }

    static Dictionary<string, string> Texts()
    {
        if (texts == null)
        {
            // English until a language is chosen.
            string saved = File.Exists(LanguageFile()) ? File.ReadAllText(LanguageFile()) : "EN";
            System.Enum.TryParse(saved, out currentLanguage);
            texts = Load(currentLanguage);
        }
        return texts;
    }

    static string LanguageFile()
    {
        return Path.Combine(Application.persistentDataPath, "language.txt");
    }

    static Dictionary<string, string> Load(LanguageCode code)
    {
        Dictionary<string, string> result = new Dictionary<string, string>();
        string path = Path.Combine(System.AppContext.BaseDirectory, "Resources", "Languages", code + ".txt");
        if (!File.Exists(path))
        {
            Debug.LogWarning("Language file missing: " + path);
            return result;
        }

        foreach (string line in File.ReadAllLines(path))
        {
            int split = line.IndexOf('=');
            if (split > 0)
            {
                result[line.Substring(0, split).Trim()] = line.Substring(split + 1);
            }
        }
        return result;
    }
}
