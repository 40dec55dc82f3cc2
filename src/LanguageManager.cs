/*
 * Keeps one persistent localisation lookup. The first instance loads a LanguageData asset from
 * Resources named after the system language. The static Get uppercases keys and reads from that
 * asset.
 */
using UnityEngine;

public class LanguageManager : MonoBehaviour 
{
    private static LanguageManager mInstance;

    private LanguageData mData;

    void Awake()
    {
        if (mInstance == null)
        {
            DontDestroyOnLoad(this);
            mInstance = this;

            string preferredLanguage = "English";

            // Only these five languages are loaded by name, so SystemLanguage.French loads
            // "French"; any other language falls back to "English".
            switch (Application.systemLanguage)
            {
                case SystemLanguage.English:
                case SystemLanguage.French:
                case SystemLanguage.German:
                case SystemLanguage.Italian:
                case SystemLanguage.Spanish:
                    preferredLanguage = Application.systemLanguage.ToString();
                    break;
            }

            LoadLanguage(preferredLanguage);
        }
        else
        {
            DebugConsole.L(this, "ERROR: Can only have one language manager!");
            // Destroy(this) removes only this component, not its GameObject.
            Destroy(this);
        }
    }

    public static string Get(string key)
    {
        // Returned when no manager exists or its language asset failed to load.
        string val = "Err";

        key = key.ToUpper();

        if (mInstance != null && mInstance.mData != null)
        {
            val = mInstance.mData.Get(key);
        }

        return val;
    }

    private void LoadLanguage(string language)
    {
        mData = (LanguageData)Resources.Load(language, typeof(LanguageData));

        if (mData != null)
        {
            // Builds the lookup dictionary; Get depends on this step.
            mData.Prepare();
        }
        else
        {
            DebugConsole.L(this, "ERROR: failed to load language file for " + language);
        }
    }

}
