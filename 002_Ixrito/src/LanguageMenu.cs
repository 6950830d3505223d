/*
 * Language selection screen built on MenuBase. Show lists only the languages the loaded text table
 * marks as supported and can hide the back button. A button release switches Texts.CurrentLanguage
 * at once but only latches a flag, which MenuShowingUpdate later turns into the OnBack or
 * OnLanguageSelected callback.
 */
using System;
using Ixrito.Language;
using Ixrito.UI.Menu;
using UnityEngine;

public class LanguageMenu : MenuBase
{
	enum BUTTONS
	{
		BACK,
		ENGLISH,
		RUSSIAN,
		SPANISH,
		FRENCH,
		GERMAN,
		DUTCH,
		ITALIAN
	}

	public enum VIEW
	{
		DEFAULT,
		NO_BACK_BUTTON
	}

	/// <summary>
	/// Latched by OnButtonUp and consumed by MenuShowingUpdate one per frame, with back or Escape
	/// checked first.
	/// </summary>
	private Boolean _back,_languageSelected;
	public Action OnBack;
	public Action OnLanguageSelected;
	private GameObject _backButton;

	public void Show(Boolean show,VIEW view)
	{
		// _backButton is found in MenuInitializingUpdate, so Show needs that to have run first.
		_backButton.SetActive (view == VIEW.DEFAULT);
		if (show) {
			for (int a = 0; a < _buttons.Length; a++) {
				// Match button ID To language Enum
				int index;
				// Each button's ID is a BUTTONS ordinal; BACK and unmatched IDs map to -1 and keep
				// their current visibility.
				switch ((BUTTONS)_buttons [a].ID) {
				case BUTTONS.DUTCH:
					index = (int)Texts.LANGUAGE.DUTCH;
					break;
				case BUTTONS.ENGLISH:
					index = (int)Texts.LANGUAGE.ENGLISH;
					break;
				case BUTTONS.FRENCH:
					index = (int)Texts.LANGUAGE.FRENCH;
					break;
				case BUTTONS.GERMAN:
					index = (int)Texts.LANGUAGE.GERMAN;
					break;
				case BUTTONS.ITALIAN:
					index = (int)Texts.LANGUAGE.ITALIAN;
					break;
				case BUTTONS.RUSSIAN:
					index = (int)Texts.LANGUAGE.RUSSIAN;
					break;
				case BUTTONS.SPANISH:
					index = (int)Texts.LANGUAGE.SPANISH;
					break;
				default:
					index = -1;
					break;
				}
				if (index >= 0) {
					if (Texts.SupportedLanguages [index]) {
						_buttons [a].gameObject.SetActive (true);
					} else {
						_buttons [a].gameObject.SetActive (false);
					}
				}
			}
		}
		Show (show);
	}


	protected override bool MenuInitializingUpdate ()
	{
		for (int a = 0; a < _buttons.Length; a++) {
			if (_buttons [a].ID == (int)BUTTONS.BACK) {
				_backButton = _buttons [a].gameObject;
			}
		}
		return true;
	}

	protected override void MenuShowingUpdate ()
	{
		if (_back || Input.GetKeyDown (KeyCode.Escape)) {
			_back = false;
			if (OnBack != null)
				OnBack ();
		} else if (_languageSelected) {
			_languageSelected = false;
			if (OnLanguageSelected != null)
				OnLanguageSelected ();
		}
	}

	protected override void OnButtonUp (int id)
	{
		base.OnButtonUp (id);
		switch ((BUTTONS)id) {
		case BUTTONS.BACK:
			_back = true;
			break;
		case BUTTONS.DUTCH:
			// The setter saves the choice and fires OnLanguageChanged immediately, so texts redraw
			// before OnLanguageSelected runs on a later update.
			Texts.CurrentLanguage = Texts.LANGUAGE.DUTCH;
			_languageSelected = true;
			break;
		case BUTTONS.ENGLISH:
			Texts.CurrentLanguage = Texts.LANGUAGE.ENGLISH;
			_languageSelected = true;
			break;
		case BUTTONS.FRENCH:
			Texts.CurrentLanguage = Texts.LANGUAGE.FRENCH;
			_languageSelected = true;
			break;
		case BUTTONS.GERMAN:
			Texts.CurrentLanguage = Texts.LANGUAGE.GERMAN;
			_languageSelected = true;
			break;
		case BUTTONS.ITALIAN:
			Texts.CurrentLanguage = Texts.LANGUAGE.ITALIAN;
			_languageSelected = true;
			break;
		case BUTTONS.RUSSIAN:
			Texts.CurrentLanguage = Texts.LANGUAGE.RUSSIAN;
			_languageSelected = true;
			break;
		case BUTTONS.SPANISH:
			Texts.CurrentLanguage = Texts.LANGUAGE.SPANISH;
			_languageSelected = true;
			break;
		}
	}
}
