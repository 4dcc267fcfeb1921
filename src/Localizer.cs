/*
 * Holds a table of strings keyed by id, with one field per supported language. String looks up an
 * id, picks the field for the current language (English when the language is unsupported), fills
 * numbered placeholders and can upper-case the result. The lookups are static and go through the
 * instance set in Awake, so that Awake must run before any lookup.
 */
using UnityEngine;

public class Localizer : MonoBehaviour 
{
	const string placeholderText = "_placeholder{0}_";

    [System.Serializable]
    public class Entry
    {
        public string id;
        public string English;
        public string French;
        public string German;
        public string Korean;
        public string Portuguese;
        public string Russian;
        public string Spanish;
        public string Chinese;
    }

    static Localizer _singleton;

    [SerializeField]
    SystemLanguage overrideLanguage;
    [SerializeField]
    Entry[] entries;

    void Awake()
    {
        GameObject.DontDestroyOnLoad(gameObject);
        _singleton = this;
    }

    public static SystemLanguage CurrentSystemLanguage()
    {
		// Unknown means no override, so the device language is used.
		if(_singleton.overrideLanguage != SystemLanguage.Unknown)
		{
			return _singleton.overrideLanguage;
		}
		else
		{
			return Application.systemLanguage;
		}
    }

    public static string String(string id, bool allcaps = false, params string[] replacements)
    {
        SystemLanguage lang = CurrentSystemLanguage();
        string str = string.Empty;

        // The search does not stop at the first match, so when ids are duplicated the last
        // matching entry wins; an unknown id gives an empty string.
        foreach(Entry e in _singleton.entries)
        {
            if(string.Equals(id, e.id))
            {            
                switch(lang)
                {
                    case SystemLanguage.Chinese:
                    case SystemLanguage.ChineseSimplified:
                    case SystemLanguage.ChineseTraditional:
                        str = e.Chinese;
                        break;
                    case SystemLanguage.English:
                        str = e.English;
                        break;
                    case SystemLanguage.French:
                        str = e.French;
                        break;
                    case SystemLanguage.German:
                        str = e.German;
                        break;
                    case SystemLanguage.Korean:
                        str = e.Korean;
                        break;
                    case SystemLanguage.Portuguese:
                        str = e.Portuguese;
                        break;
                    case SystemLanguage.Russian:
                        str = e.Russian;
                        break;
                    case SystemLanguage.Spanish:
                        str = e.Spanish;
                        break;
                    default:
                        str = e.English;
                        break;
                }
            }
        }

		if(replacements.Length > 0) 
		{
			for(int i = 0; i < replacements.Length; ++i)
			{
				// The first replacement fills "_placeholder_" and the i-th after it fills
				// "_placeholder{i+1}_"; for example, two replacements fill "_placeholder_" and
				// "_placeholder2_".
				str = str.Replace(string.Format(placeholderText, (i == 0) ? string.Empty : (i+1).ToString()), replacements[i]);
			}
		}

		// Upper-casing is applied after the placeholders are filled, so the inserted values are
		// upper-cased too.
		if(allcaps)
			return str.ToUpper();
		else
        	return str;

    }
}
