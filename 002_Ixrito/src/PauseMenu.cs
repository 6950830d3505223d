/*
 * Pause screen: the sound button flips the sound toggle before base handling, and Escape reports a
 * YES press straight to OnMenuButtonUp listeners, bypassing OnButtonUp.
 */
using UnityEngine;
using Ixrito.UI.Menu;
using Ixrito.UI;

public class PauseMenu : MenuBase
{
	[SerializeField]
	private Ixrito.Core.SoundToggle _soundToggle;

    [SerializeField]
    private Ixrito.Language.MultiLanguageText _gpgButtonText;

	protected override bool MenuInitializingUpdate()
	{		
	    return true;
	}

	protected override void MenuShowingUpdate()
	{
	    if (Input.GetKeyDown(KeyCode.Escape))
		{
			OnMenuButtonUp((int)BUTTONS.YES);
		}
	}

	protected override void OnButtonUp (int id)
	{
		if (id == (int)BUTTONS.SOUND_TOGGLE)
		{
			_soundToggle.Toggle();
		}

		base.OnButtonUp (id);
	}
}
