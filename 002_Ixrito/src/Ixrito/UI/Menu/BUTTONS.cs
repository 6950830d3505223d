// Menu.BUTTONS (MenuManager, GameRoot) and BUTTON_ID (StartMenu) name the same ids.
global using Menu = Ixrito.UI.Menu;
global using BUTTON_ID = Ixrito.UI.Menu.BUTTONS;

namespace Ixrito.UI.Menu
{
    /// <summary>
    /// Ids of the menu buttons that MenuManager and GameRoot turn into actions.
    /// </summary>
    public enum BUTTONS
    {
        YES,
        NO,
        START,
        BACK,
        LANGUAGE,
        GOOGLE_SIGN_IN,
        SELECT_SKIN,
        SELECT_TRAIL,
        SELECT_LEVEL,
        OPTIONS,
        CHARACTER_SHOP,
        SHOW_GOOGLE_BUTTONS,
        SHOW_ACHIEVEMENTS,
        SHOW_LEADERBOARDS,
        SHOW_QUESTS,
        FREE_FORM,
        RESUME,
        RESTART,
        MAIN_MENU,
        CONTINUE,
        FACEBOOK,
        SHARE,
        SOUND_TOGGLE,
        TOGGLE_SOUND = SOUND_TOGGLE
    }
}
