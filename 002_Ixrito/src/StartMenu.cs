using UnityEngine;
using Ixrito.Core;
using Ixrito.Language;
using Ixrito.Persistence;
using Ixrito.UI.Menu;

/// <summary>
/// Title menu whose only own behavior is the sound toggle; initialization finishes on the first
/// frame.
/// </summary>
public class StartMenu : MenuBase {
	[SerializeField] private SoundToggle _soundToggle;
	
	protected override bool MenuInitializingUpdate() {
		
		return true;
	}

	protected override void MenuShowingUpdate() {

	}

	protected override void OnButtonUp(int id) {
		// Toggled before the base handler so the sound state is already switched when the base
		// reacts.
		if (id == (int)BUTTON_ID.TOGGLE_SOUND) {
			_soundToggle.Toggle();
		}
		
		base.OnButtonUp(id);
	}
}
