/*
 * A menu with no setup or per-frame work; it reports ready immediately.
 */
using UnityEngine;
using Ixrito.UI.Menu;
using Ixrito.Core;

public class ContractFailedMenu : MenuBase {
  protected override bool MenuInitializingUpdate() {
    return true;
  }
    
  protected override void MenuShowingUpdate() {}
}
