/*
 * Supplies localized strings and applies them to TextMesh components. Texts loads the JSON string
 * table into static jagged arrays, indexed first by TEXTS id and then by LANGUAGE. It keeps the
 * current language, read lazily from PlayerPrefs and written back there, and invokes the static
 * OnLanguageChanged callback when the language changes or on a forced reload. Each
 * MultiLanguageText registers for that callback in Start and rebuilds its meshes from GetTxt,
 * which bundles text, font, character size and line spacing for the current language. A Texts
 * instance must have run Awake before any lookup, since the tables and font list are filled there.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

using Ixrito.Language;

namespace Ixrito.Language
{
	public class MultiLanguageText : MonoBehaviour
	{
		/// <summary>
		/// Picks the row to show; NONE blanks every mesh in SetText.
		/// </summary>
		[SerializeField]    private Texts.TEXTS         _content;        // content
		[SerializeField]	private TextMesh [] 		_text;		    // The text mesh attached
		/// <summary>
		/// Filled once, lazily, by GetRenderers in the same order as _text; each entry receives its
		/// text's font material on every refresh.
		/// </summary>
		private	MeshRenderer[] _renderer;

		public string PreFix = string.Empty;
		public string PostFix = string.Empty;


		// Use this for initialization
		void Start()
		{
			// Registered before the first fill so later language changes redraw this component;
			// OnDestroy removes it so the static callback list holds no destroyed component.
			Texts.OnLanguageChanged += SetText;           // Add a callback 
			SetText();
		}

		private void OnDestroy()
		{
			Texts.OnLanguageChanged -= SetText;          // remove a calback 
		}

		void GetRenderers()
		{
			if (_renderer == null && _text != null) {
				int a = _text.Length;
				if (a > 0) {
					_renderer = new MeshRenderer[a];
					for (int b = 0; b < a; b++) {
						_renderer [b] = _text [b].GetComponent<MeshRenderer> ();
					}
				}
			}
		}

		public void SetText(Texts.TEXTS text)
		{
			_content = text;
			SetText ();
		}

		// Sets the current gameText from Enum _content
		[ContextMenu("REFRESH")]
		public void Refresh()
		{
			SetText();
		}

		// Sets the current gameText from Enum _content
		private void SetText()
		{
			GetRenderers ();
			if (_content != Texts.TEXTS.NONE && _text != null && _text.Length > 0)
			{
				// The first mesh's current font is the fallback when the table gives no font, and
				// one lookup serves every mesh.
				Txt txt = Texts.GetTxt( _content, _text[0].font );

				for (int a = 0; a < _text.Length; a++) {
					if (txt != null) {
						_text [a].font = txt.Fnt;
						_text [a].characterSize = txt.Size;
						_text [a].lineSpacing = txt.LineSpacing;
						_text [a].text = PreFix + txt.Text + PostFix;
					}
					if (_renderer != null && _renderer.Length > 0) {
						// The renderer takes the font's own material so the mesh draws glyphs from
						// the newly assigned font's texture instead of the previous one.
						_renderer [a].material = _text [a].font.material;
					}
				}
			}
			else		// to make sure Null
			{
				// Content NONE clears the text but leaves font, size and material as they were.
				for (int a =0;a < _text.Length ; a++)
				{
					_text[a].text = string.Empty;
				}
			}
		}

	}

	/// <summary>
	/// Holder for one string's settings in the current language, built by Texts.GetTxt.
	/// </summary>
	public class	Txt
	{
		public string   Text;
		public Font		Fnt;
		public	float	LineSpacing;
		public float	Size;
	}

	public class Texts : MonoBehaviour
	{
		public enum LANGUAGE
		{
			/// <summary>
			/// NONE (-1) marks that no language has been resolved yet; the other values below
			/// TOTAL_LANGUAGES are the second index of every table.
			/// </summary>
			NONE = -1,
			ENGLISH,
			RUSSIAN,
			SPANISH,
			FRENCH,
			GERMAN,
			DUTCH,
			ITALIAN,
			CHINESE,
			PORTUGUESE,
			TOTAL_LANGUAGES
		}

		public enum TEXTS
		{
			NONE = -1,
			// increment THIS value when adding new Texts/strings
			LOADING,
			START,
			FREE_CREDITS,
			SELECT_PLANE,
			PAINT_JOB,
			TRAIL_COLOR,
			SELECT_TRAIL,
			BACK,
			SELECT_PAINT_JOB,
			GO,
			FREE_FORM_MODE,
			SELECT_LEVEL,
			PAUSE,
			RESUME,
			RESTART,
			MAIN_MENU,
			REVIEW,
			CONTROLS,
			CONTINUE,
			BONUS_ITEMS,
			ACCURACY,
			TIME,
			TOTAL,
			STARS,
			SCORE,
			OPTIONS,
			LANGUAGE,
			DEFAULT,
			LOVE,
			FIRE,
			GHOST,
			GOLD,
			PILOT,
			SELECT_PILOT,
			OUTFIT_CASUAL,
			OUTFIT_AVIATOR,
			SIGN_IN_WITH_GOOGLE,
			SKIP,
			SIGN_OUT_GOOGLE,
			SYNCING,
			TURN_SPEED,
			AIR_SPEED,
			LANGUAGE_TITLE,
			SKYWRITER_TITLE,
			OUTFIT_DAY_DEAD,	
			BUY,	
			COMPLETION_TIME,
			TUTORIALS,
			EASY,
			MEDIUM,
			HARD,
			TUTORIAL_LEVEL_1,
			TUTORIAL_2,
			TUTORIAL_LEVEL_2,		
			TUTORIAL_4,		
			TUTORIAL_LEVEL_3,	
			TUTORIAL_6,		
			TUTORIAL_7,	
			TUTORIAL_8,		
			TUTORIAL_9,		
			TUTORIAL_10,		
			DIRECT_CONTROLS_HELP,
			TUTORIAL_LEVEL_4,	
			TUTORIAL_LEVEL_5,	
			TUTORIAL_11,
			PREVIEW,
			OUTFIT_BARON,
			OUTFIT_ALIEN,
			OUTFIT_DICK,
			QUIT_MESSAGE,
			YES,
			NO,
			CONTRACTS,
			FAILED_CONTRACT_MESSAGE,
			SELECT,
			SELECT_CANVAS,
			REPORT_TITLE,
			TUTORIAL_LEVEL_6,
			ACHIEVEMENTS,
			QUESTS,
			LEADERBOARDS,
			OUTFIT_JASON,
			OUTFIT_PILOT_X,
			OUTFIT_CLOWN,
			/// <summary>
			/// Sizes the tables, so JSON ids at or above it are dropped by LoadTexts.
			/// </summary>
			TOTAL_STRINGS            // debug for last string index
		}

		public Font [] Fonts;
		/// <summary>
		/// Static copy of the first Fonts list seen by LoadFonts; the per-language font numbers
		/// from the JSON index into it.
		/// </summary>
		private static Font[] _fonts;

		/// <summary>
		/// PlayerPrefs keys for the stored language ordinal and for a 0/1 flag recording whether a
		/// language was ever chosen explicitly.
		/// </summary>
		private const string LANGUAGE_KEY = "SW_LANG";
		private const string LANGUAGE_SET_KEY = "SW_LANG_SET";


		/// <summary>
		/// Each table is [TEXTS ordinal][LANGUAGE ordinal]; a row stays null when the JSON has no
		/// node for that id.
		/// </summary>
		private static string [][] 	_strings;
		private static float [][] 	_size;
		private static int [][] 	_font;
		private static	float[][]	_linespace;        // linespacing
		public static bool[] SupportedLanguages;
		public static Action OnLanguageChanged;       // Callback

		private static LANGUAGE _currentLanguage = LANGUAGE.NONE;			// Index to the per-string language arrays

		// the system language if supported, else English
		public static LANGUAGE SysLang
		{
			get 
			{
				// Falls back to ENGLISH when the system language has no matching case, is marked
				// unsupported, or SupportedLanguages is not loaded yet.
				LANGUAGE lang = LANGUAGE.ENGLISH;
				switch (Application.systemLanguage) 
				{
				case SystemLanguage.Dutch:
					if (SupportedLanguages != null && SupportedLanguages [(int)LANGUAGE.DUTCH]) {
						lang = LANGUAGE.DUTCH;
					}
					break;
				case SystemLanguage.French:
					if (SupportedLanguages != null && SupportedLanguages [(int)LANGUAGE.FRENCH]) {
						lang = LANGUAGE.FRENCH;
					}
					break;
				case SystemLanguage.German:
					if (SupportedLanguages != null && SupportedLanguages [(int)LANGUAGE.GERMAN]) {
						lang = LANGUAGE.GERMAN;
					}
					break;
				case SystemLanguage.Italian:
					if (SupportedLanguages != null && SupportedLanguages [(int)LANGUAGE.ITALIAN]) {
						lang = LANGUAGE.ITALIAN;
					}
					break;
				case SystemLanguage.Russian:
					if (SupportedLanguages != null && SupportedLanguages [(int)LANGUAGE.RUSSIAN]) {
						lang = LANGUAGE.RUSSIAN;
					}
					break;
				case SystemLanguage.Spanish:
					if (SupportedLanguages != null && SupportedLanguages [(int)LANGUAGE.SPANISH]) {
						lang = LANGUAGE.SPANISH;
					}
					break;
				case SystemLanguage.Chinese:
					if (SupportedLanguages != null && SupportedLanguages [(int)LANGUAGE.CHINESE]) {
						lang = LANGUAGE.CHINESE;
					}
					break;
				case SystemLanguage.Portuguese:
					if (SupportedLanguages != null && SupportedLanguages [(int)LANGUAGE.PORTUGUESE]) {
						lang = LANGUAGE.PORTUGUESE;
					}
					break;
				default:
					lang = LANGUAGE.ENGLISH;
					break;
				}
				return lang;
			}
		}

		public static LANGUAGE CurrentLanguage
		{
			get
			{
				if (_currentLanguage == LANGUAGE.NONE) {
					// A stored ordinal wins; SysLang is only the default when nothing is stored.
					// The result is cached until the setter changes it.
					_currentLanguage = (LANGUAGE)PlayerPrefs.GetInt (LANGUAGE_KEY, (int)SysLang);
				}
				return _currentLanguage;
			}
			set
			{
				// The first explicit choice is always saved and announced, even if it equals the
				// detected language, because LanguageNeverSet is still true then; later identical
				// assignments do nothing.
				if( value != _currentLanguage || LanguageNeverSet)
				{
					_currentLanguage = value;

					// Set the new language
					PlayerPrefs.SetInt (LANGUAGE_KEY, (int)_currentLanguage);
					PlayerPrefs.SetInt (LANGUAGE_SET_KEY, 1);

					// Set The new List of strings
					if( OnLanguageChanged != null )
					{
						// Every registered MultiLanguageText redraws itself here, before the
						// setter returns.
						Texts.OnLanguageChanged();
					}
				}
			}
		}

		public static bool LanguageNeverSet
		{
			get
			{
				return PlayerPrefs.GetInt(LANGUAGE_SET_KEY,0) == 0;
			}
		}

		public void Awake()
		{
			LoadFonts ();			// load the font references 
			// The tables are static, so only the first Texts to wake loads them; LoadFonts
			// likewise keeps the first font list it copies.
			if (_linespace == null) {
				LoadTexts ();
			}
		}

		[ContextMenu("RELOAD")]
		private void Reload()
		{
			// Rebuilds the tables from the text asset and redraws every subscriber without
			// changing the current language.
			LoadTexts ();
			// Set The new List of strings
			if( OnLanguageChanged != null )
			{
				Texts.OnLanguageChanged();
			}


		}
		private void LoadFonts(){
			if (Fonts != null && _fonts == null) {
				int a = Fonts.Length;
				_fonts = new Font[a];
				for (int i = 0;i < a; i++) {
					_fonts [i] = Fonts [i];
				}
			}
		}

		private void LoadTexts()
		{
			JsonTexts.TextCollection textAsset = JsonTexts.GetTexts();
			if( textAsset != null )
			{
				int texts = textAsset.texts.Length;

				// Holds one entry per TEXTS id; nodes with an id outside that range are skipped.
				_strings = new string [(int)TEXTS.TOTAL_STRINGS][];
				_size  = new float [(int)TEXTS.TOTAL_STRINGS][];
				_font   = new int [(int)TEXTS.TOTAL_STRINGS][];
				_linespace = new float [(int)TEXTS.TOTAL_STRINGS][];
				SupportedLanguages = new bool[(int)LANGUAGE.TOTAL_LANGUAGES];
				// A language whose flag is false keeps its strings, but SysLang will not pick it
				// and LanguageMenu hides its button.
				SupportedLanguages [(int)Texts.LANGUAGE.CHINESE] = textAsset.supportedLanguages.ch;
				SupportedLanguages [(int)Texts.LANGUAGE.GERMAN] = textAsset.supportedLanguages.de;
				SupportedLanguages [(int)Texts.LANGUAGE.ENGLISH] = textAsset.supportedLanguages.en;
				SupportedLanguages [(int)Texts.LANGUAGE.SPANISH] = textAsset.supportedLanguages.es;
				SupportedLanguages [(int)Texts.LANGUAGE.FRENCH] = textAsset.supportedLanguages.fr;
				SupportedLanguages [(int)Texts.LANGUAGE.ITALIAN] = textAsset.supportedLanguages.it;
				SupportedLanguages [(int)Texts.LANGUAGE.DUTCH] = textAsset.supportedLanguages.nl;
				SupportedLanguages [(int)Texts.LANGUAGE.PORTUGUESE] = textAsset.supportedLanguages.prt;
				SupportedLanguages [(int)Texts.LANGUAGE.RUSSIAN] = textAsset.supportedLanguages.ru;

				// A repeated id allocates fresh rows, so the last node with that id wins.
				for (int a = 0; a < texts; a++) {
					JsonTexts.TextNode node = textAsset.texts [a];
					int index = node.id;
					if (index >= 0 && index < _strings.Length) {
						_strings [index] = new string[(int)LANGUAGE.TOTAL_LANGUAGES];
						_size [index] = new float[(int)LANGUAGE.TOTAL_LANGUAGES];
						_font [index] = new int[(int)LANGUAGE.TOTAL_LANGUAGES];
						_linespace [index] = new float[(int)LANGUAGE.TOTAL_LANGUAGES];
						// save the languages for this string
						_strings [index] [(int)LANGUAGE.ENGLISH] = node.text.en;
						_strings [index] [(int)LANGUAGE.RUSSIAN] = node.text.ru;
						_strings [index] [(int)LANGUAGE.SPANISH] = node.text.es;
						_strings [index] [(int)LANGUAGE.FRENCH] = node.text.fr;
						_strings [index] [(int)LANGUAGE.GERMAN] = node.text.de;
						_strings [index] [(int)LANGUAGE.DUTCH] = node.text.nl;
						_strings [index] [(int)LANGUAGE.ITALIAN] = node.text.it;
						_strings [index] [(int)LANGUAGE.CHINESE] = node.text.ch;
						_strings [index] [(int)LANGUAGE.PORTUGUESE] = node.text.prt;

						// Assign the Character Size of each Language
						_size [index] [(int)LANGUAGE.ENGLISH] = node.size.en;
						_size [index] [(int)LANGUAGE.RUSSIAN] = node.size.ru;
						_size [index] [(int)LANGUAGE.SPANISH] = node.size.es;
						_size [index] [(int)LANGUAGE.FRENCH] = node.size.fr;
						_size [index] [(int)LANGUAGE.GERMAN] = node.size.de;
						_size [index] [(int)LANGUAGE.DUTCH] = node.size.nl;
						_size [index] [(int)LANGUAGE.ITALIAN] = node.size.it;
						_size [index] [(int)LANGUAGE.CHINESE] = node.size.ch;
						_size [index] [(int)LANGUAGE.PORTUGUESE] = node.size.prt;

						//Assign the Font of each Language .... 
						_font [index] [(int)LANGUAGE.ENGLISH] = node.font.en;
						_font [index] [(int)LANGUAGE.RUSSIAN] = node.font.ru;
						_font [index] [(int)LANGUAGE.SPANISH] = node.font.es;
						_font [index] [(int)LANGUAGE.FRENCH] = node.font.fr;
						_font [index] [(int)LANGUAGE.GERMAN] = node.font.de;
						_font [index] [(int)LANGUAGE.DUTCH] = node.font.nl;
						_font [index] [(int)LANGUAGE.ITALIAN] = node.font.it;
						_font [index] [(int)LANGUAGE.CHINESE] = node.font.ch;
						_font [index] [(int)LANGUAGE.PORTUGUESE] = node.font.prt;

						_linespace [index] [(int)LANGUAGE.ENGLISH] = node.linespacing.en;
						_linespace [index] [(int)LANGUAGE.RUSSIAN] = node.linespacing.ru;
						_linespace [index] [(int)LANGUAGE.SPANISH] = node.linespacing.es;
						_linespace [index] [(int)LANGUAGE.FRENCH] = node.linespacing.fr;
						_linespace [index] [(int)LANGUAGE.GERMAN] = node.linespacing.de;
						_linespace [index] [(int)LANGUAGE.DUTCH] = node.linespacing.nl;
						_linespace [index] [(int)LANGUAGE.ITALIAN] = node.linespacing.it;
						_linespace [index] [(int)LANGUAGE.CHINESE] = node.linespacing.ch;
						_linespace [index] [(int)LANGUAGE.PORTUGUESE] = node.linespacing.prt;
					}
				}
			}
		}
		/**
			 * GetFont
			 * Returns the specified font of the current language
			 * @param text
			 * 		TEXTS : the text enum value
			 * **/
		public static Font GetFont( Texts.TEXTS text, Font defaultFont )
		{
			Font fnt = null;
			int tindex = (int)text;
			if (_fonts != null && _font != null && tindex >= 0 && tindex < _font.Length) {
				// The table stores a number per language rather than a font: a font value of 2 for
				// the current language selects _fonts[2], and a null entry there falls back to
				// defaultFont.
				fnt = _fonts [_font [tindex] [(int)CurrentLanguage]];
			}
			if( fnt == null ) {
				fnt = defaultFont;
			}
			return fnt;
		}
		/**
	 * GetFontSpacing
	 * Returns the specified font lines spacing of the current language
	 * @param text
	 * 		TEXTS : the text enum value
	 * **/
		public static float GetFontSpacing( Texts.TEXTS text )
		{
			// 1 is returned while the tables are not loaded.
			float spacing = 1;
			int tindex = (int)text;
			if (_linespace != null && tindex < _linespace.Length) {
				spacing = _linespace [tindex] [(int)CurrentLanguage];
			}
			return spacing;
		}
		/**
		 * Get
		 * Returns the specified text of the current language
		 * @param text
		 * 		TEXTS : the text enum value
		 * **/
		public static string Get( Texts.TEXTS text )
		{
			if( text == TEXTS.NONE )
			{
				return string.Empty;
			}
			// Requires the row for this id to have been loaded by LoadTexts.
			return _strings[(int)text][(int)CurrentLanguage];
		}

		/**
		 * GetSize
		 * Returns the character size of the specified text in the current language
		 * @param text
		 * 		TEXTS : the text enum value
		 * **/
		public static float GetSize( Texts.TEXTS text )
		{
			if( text == TEXTS.NONE )
			{
				return 1f;
			}
			return _size[(int)text][(int)CurrentLanguage];
		}

		/**
		 * GetTxt
		 * Returns the specified text structure with font, text and typesettings
		 * @param text
		 * 		TEXTS : the text enum value
		 * @param defaultFont
		 * 		FONT : the default font this text might use
		 **/
		public static Txt GetTxt( Texts.TEXTS text, Font defaultFont)
		{
			// NONE yields null; otherwise each of the four lookups reads CurrentLanguage on its
			// own.
			if( text == TEXTS.NONE )
			{
				return null;
			}

			Txt txt = new Txt();
			txt.Fnt = GetFont( text, defaultFont);
			txt.LineSpacing = GetFontSpacing( text);
			txt.Size = GetSize(text);
			txt.Text = Get(text);
			return txt;
		}

		/**
		 * Simple Context Menu to enable language settings in unity inspector.
		 */
		[ContextMenu("ENGLISH")]
		void SetEnglish()
		{
			// Assigning through the property persists the choice and fires OnLanguageChanged, the
			// same path the language menu uses.
			CurrentLanguage = LANGUAGE.ENGLISH;
		}

		[ContextMenu("DUTCH")]
		void SetDutch()
		{
			CurrentLanguage = LANGUAGE.DUTCH;
		}
	}

}
