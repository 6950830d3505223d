/*
 * Menu without setup or per-frame logic; initialization succeeds at once.
 */
using UnityEngine;
using Ixrito.UI.Menu;

public class ExitConfirmMenu : MenuBase {
  protected override bool MenuInitializingUpdate() {
    return true;
  }
    
  protected override void MenuShowingUpdate() {}
}
