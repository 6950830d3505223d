using UnityEngine;
using Xunit;
using Ixrito.Persistence;
using Ixrito.UI.Menu;
using SkyWriter;
using static Tests.Menus.MenuScene;

namespace Tests.Menus
{
    public class BarTests
    {
        [Fact]
        public void MenuBarShowsTheChoicesAndWhatTheTutorialReached()
        {
            Host.Reset();
            MenuScene s = Build();
            Tutorial tutorial = new Tutorial();
            tutorial.Initialize(PersistenceManager<SyncData>.Data.Tutorial);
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

            Assert.Equal(Color.red, ((SpriteRenderer)Get(s.Bar, "_trail")).color);
            Assert.Equal("outfit002", ((SpriteRenderer)Get(s.Bar, "_outfit")).sprite.name);
            Assert.Equal("paint003", ((SpriteRenderer)Get(s.Bar, "_paintjob")).sprite.name);
            Assert.Equal("icon002", ((SpriteRenderer)Get(s.Bar, "_background")).sprite.name);
            Sprite level = ((SpriteRenderer)Get(Get(s.Bar, "_level"), "_image")).sprite;
            Assert.Equal(LevelManager.GetBitmap("T_002").Width, level.texture.width);
            // T_002 is a vertical line at x = 8: its cells are drawn, the rest is clear
            Assert.Equal(0f, level.texture.GetPixel(3, 3).a);
            Assert.Equal(1f, level.texture.GetPixel(8, 7).a);

            // steps to show: level 0, options 2, skin 3, trail 4, character 5, google 6; the tutorial is at 3
            Assert.True(ButtonOf(s.Bar, (int)BUTTONS.OPTIONS).activeSelf);
            Assert.False(ButtonOf(s.Bar, (int)BUTTONS.SELECT_TRAIL).activeSelf);
            tutorial.CompleteStep(7);
            s.Manager.ShowMenu(MenuManager.MENU.BAR, false);
            Host.Frame();
            s.Manager.ShowMenu(MenuManager.MENU.BAR, true);
            Host.Frame();
            Assert.True(ButtonOf(s.Bar, (int)BUTTONS.SHOW_GOOGLE_BUTTONS).activeSelf);
        }

        static void At(Vector3 expected, SlideBar bar)
        {
            Assert.True(Vector3.Distance(expected, bar.transform.localPosition) < 1e-4f, bar.transform.localPosition.ToString());
        }

        [Fact]
        public void SlideBarOpensClosesAndRetracts()
        {
            Host.Reset();
            SlideBar bar = Add<SlideBar>("slide bar");
            bar.transform.localPosition = new Vector3(1, 1, 0);
            Host.Frame();
            bar.Toggle();
            Host.Run(1f);
            At(new Vector3(1, -1, 0), bar);
            bar.Toggle();
            Host.Run(1f);
            At(new Vector3(1, 1, 0), bar);
            bar.Retract();
            Host.Run(1f);
            At(new Vector3(1, 1, 0), bar);
            bar.Toggle();
            Host.Frame();
            bar.Retract();
            Host.Run(1f);
            At(new Vector3(1, 1, 0), bar);
        }
    }
}
