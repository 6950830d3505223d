using UnityEngine;
using Xunit;
using Ixrito.Persistence;
using Ixrito.UI.Menu;
using SkyWriter;
using static SkyWriterHost.Build;
using static Tests.Menus.MenuScene;

namespace Tests.Menus
{
    public class BarTests
    {
        [Fact]
        public void MenuBarShowsTheChoicesAndWhatTheTutorialReached()
        {
            Host.Reset();
            MenuScene s = Load();
            Tutorial tutorial = new Tutorial();
            tutorial.Initialize(PersistenceManager<SyncData>.Data.Tutorial);
            // Completing step 2 leaves the tutorial at 3, as the comment below says.
            tutorial.CompleteStep(2);
            s.Manager.SetTutorial(tutorial);
            PersistentData.Trail = "Smoke002";
            PersistentData.SetOutfit("Pilot001", "Outfit002");
            PersistentData.SetSkin("Plane001", "PaintJob003");
            LocalData.SelectedBackground = "BCK_002";
            PersistentData.SetSelectedLevel("T_002", "T_003");
            s.Manager.UpdateMenuBar();
            s.Manager.ShowMenu(MenuManager.MENU.BAR, true);
            Host.Frame();

            // Smoke002's colour in the menu scene's data is red.
            Assert.Equal(Color.red, ((SpriteRenderer)Get(s.Bar, "_trail")).color);
            Assert.Equal("Outfit002", ((SpriteRenderer)Get(s.Bar, "_outfit")).sprite.name);
            Assert.Equal("PaintJob003", ((SpriteRenderer)Get(s.Bar, "_paintjob")).sprite.name);
            Assert.Equal("BCK_002", ((SpriteRenderer)Get(s.Bar, "_background")).sprite.name);
            Sprite level = ((SpriteRenderer)Get(Get(s.Bar, "_level"), "_image")).sprite;
            // The texture has one pixel per bitmap cell, so the widths match.
            Assert.Equal(LevelManager.GetBitmap("T_002").Width, level.texture.width);
            // T_002 is a vertical line at x = 8: its cells are drawn, the rest is clear
            Assert.Equal(0f, level.texture.GetPixel(3, 3).a);
            Assert.Equal(1f, level.texture.GetPixel(8, 7).a);

            // steps to show: trail 3, paint job 4, character 5; the tutorial is at 3
            Assert.True(ButtonOf(s.Bar, (int)BUTTONS.SELECT_TRAIL).activeSelf);
            Assert.False(ButtonOf(s.Bar, (int)BUTTONS.SELECT_SKIN).activeSelf);
            // This passes step 5. The bar is hidden and shown again so its buttons are set again.
            tutorial.CompleteStep(7);
            s.Manager.ShowMenu(MenuManager.MENU.BAR, false);
            Host.Frame();
            s.Manager.ShowMenu(MenuManager.MENU.BAR, true);
            Host.Frame();
            Assert.True(ButtonOf(s.Bar, (int)BUTTONS.CHARACTER_SHOP).activeSelf);
        }

        static void At(Vector3 expected, SlideBar bar)
        {
            // Positions are compared within 1e-4; the message shows the actual one.
            Assert.True(Vector3.Distance(expected, bar.transform.localPosition) < 1e-4f, bar.transform.localPosition.ToString());
        }

        [Fact]
        public void SlideBarOpensClosesAndRetracts()
        {
            Host.Reset();
            SlideBar bar = Add<SlideBar>(Spot("slide bar", null, 1, 1));
            End();
            Host.Frame();
            bar.Toggle();
            Host.Run(1f);
            // Open, the bar sits 2 below its rest position of (1, 1).
            At(new Vector3(1, -1, 0), bar);
            bar.Toggle();
            Host.Run(1f);
            At(new Vector3(1, 1, 0), bar);
            // Retract on a closed bar leaves it at rest.
            bar.Retract();
            Host.Run(1f);
            At(new Vector3(1, 1, 0), bar);
            bar.Toggle();
            Host.Frame();
            // Retract a frame into opening sends the bar back to rest.
            bar.Retract();
            Host.Run(1f);
            At(new Vector3(1, 1, 0), bar);
        }
    }
}
