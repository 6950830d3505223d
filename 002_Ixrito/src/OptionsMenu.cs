/*
 * Options screen: the sound button flips the sound toggle before base handling, and Escape is
 * reported as a BACK press. On each show, the Google button label is set from the sign-in state,
 * and the control label suffix is set from the saved control mode.
 */
using UnityEngine;
using Ixrito.UI.Menu;
using Ixrito.UI;
using Ixrito.Language;
using Ixrito.GPG;
				
public class OptionsMenu : MenuBase
{
	[SerializeField]
	private Ixrito.Core.SoundToggle _soundToggle;

	[SerializeField]
	private MultiLanguageText _gpgButtonText;

	[SerializeField]
	private MultiLanguageText _controlText;

	protected override bool MenuInitializingUpdate()
	{		
	    return true;
	}

	protected override void MenuShowingUpdate()
	{
	    if (Input.GetKeyDown(KeyCode.Escape))
		{
			OnMenuButtonUp((int)BUTTONS.BACK);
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

	protected override void MenuShow (bool show)
	{
		if (show)
		{
			if (GPGInterface.IsAuthenticated())
			{
				_gpgButtonText.SetText(Ixrito.Language.Texts.TEXTS.SIGN_OUT_GOOGLE);
			}
			else
			{
				_gpgButtonText.SetText(Ixrito.Language.Texts.TEXTS.SIGN_IN_WITH_GOOGLE);
			}

			// Refresh redraws the label with the new suffix, which is ':' followed by a newline
			// and the mode.
			_controlText.PostFix = ":\n" + PersistentData.ControlMode;
			_controlText.Refresh();
		}
	}

}
