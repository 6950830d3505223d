/*
 * Defines the serializable shape of the language JSON file loaded from Resources at Language/texts
 * and parses it with Unity's JsonUtility. Texts.LoadTexts calls the static GetTexts, which parses
 * the asset anew on each call and returns null when the asset is missing. The RELOAD context menu
 * instead stores the parsed result in the texts field, where it shows in the inspector.
 */
using UnityEngine;

public class JsonTexts : MonoBehaviour
{
    /// <summary>
    /// One flag per language, copied by Texts.LoadTexts into SupportedLanguages.
    /// </summary>
    [System.Serializable]
    public class LangBool
    {
        public bool    ch;
        public bool    de;
        public bool    en;
        public bool    es;
        public bool    fr;
        public bool    it;
        public bool    nl;
        public bool    prt;
        public bool    ru;
    }

    [System.Serializable]
    public class LangString
    {

                public string en = string.Empty;
                public string ru = string.Empty;
                public string es = string.Empty;
                public string fr = string.Empty;
                public string de = string.Empty;
                public string nl = string.Empty;
                public string it = string.Empty;
                public string ch = string.Empty;
                public string prt = string.Empty;

    }

    /// <summary>
    /// Per-language font numbers, used by Texts.GetFont as indexes into its font list.
    /// </summary>
    [System.Serializable]
    public class LangInt
    {

        public int en;
        public int ru;
        public int es;
        public int fr;
        public int de;
        public int nl;
        public int it;
        public int ch;
        public int prt;

    }

    [System.Serializable]
    public class LangFloat
    {
        /// <summary>
        /// Sets every language to one value; TextNode uses it to start size at 0.1 and line spacing
        /// at 1.
        /// </summary>
        public LangFloat(float value)
        {
            en = value;
            ru = value;
            es = value;
            fr = value;
            de = value;
            nl = value;
            it = value;
            ch = value;
            prt = value;
        }

        public float en = 0.1f;
        public float ru = 0.1f;
        public float es = 0.1f;
        public float fr = 0.1f;
        public float de = 0.1f;
        public float nl = 0.1f;
        public float it = 0.1f;
        public float ch = 0.1f;
        public float prt = 0.1f;

    }

    [System.Serializable]
    public class TextNode
    {
        /// <summary>
        /// Must equal the ordinal of the matching Texts.TEXTS entry; Texts ignores ids outside that
        /// enum's range.
        /// </summary>
        public int id;
        public LangString text;
        public LangInt font;
        public LangFloat size = new LangFloat(0.1f);
        public LangFloat linespacing= new LangFloat(1f);
    }


    [System.Serializable]
    public class TextCollection
    {
        public LangBool supportedLanguages;
        public TextNode[] texts;
    }

    [SerializeField]
    public TextCollection texts;

    [ContextMenu("RELOAD")]
    public void LoadTexts()
    {
        // load the serialized text file
        TextAsset textAsset = null;
        textAsset = Resources.Load<TextAsset>("Language/texts");
        if (textAsset != null)
        {
            texts = JsonUtility.FromJson<JsonTexts.TextCollection>(textAsset.text);
        }
    }

    public static JsonTexts.TextCollection GetTexts()
    {
        // load the serialized text file
        TextAsset textAsset = null;
        JsonTexts.TextCollection texts = null;

        textAsset = Resources.Load<TextAsset>("Language/texts");
        if (textAsset != null)
        {
            texts = JsonUtility.FromJson<JsonTexts.TextCollection>(textAsset.text);
        }
        return texts;
    }

    void Start()
    {
    }

    void Update()
    {
    }
}
