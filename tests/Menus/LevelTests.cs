using System.Linq;
using UnityEngine;
using Xunit;
using Ixrito.Persistence;
using SkyWriter;
using static SkyWriterHost.Build;
using static Tests.Menus.MenuScene;

namespace Tests.Menus
{
    public class LevelTests
    {
        [Fact]
        public void LevelSelectListsLevelsAndChoosesAnUnlockedOne()
        {
            Host.Reset();
            MenuScene s = Load();
            LevelManager levels = s.Levels;
            // Six T_ levels come first, then two D0_ levels.
            Assert.Equal(8, levels.TotalLevels());
            Assert.Equal(new[] { "T_001", "T_002", "T_003", "T_004", "T_005", "T_006", "D0_001", "D0_002" }, Enumerable.Range(0, 8).Select(levels.GetLevelID));
            Assert.Equal("D0_001", levels.GetNextLevelID("T_006"));
            // The last level's next level is itself.
            Assert.Equal("D0_002", levels.GetNextLevelID("D0_002"));
            Assert.True(levels.GetSettings("D0_002").Hard);
            Assert.Equal("T_002", levels.GetStoreItem("T_002").Lock.ID);
            // Only T_001 starts unlocked; unlocking T_002 raises the highest.
            Assert.Equal("T_001", levels.HighestUnlockedLevel());
            PersistenceManager<SyncData>.UnlockItem("T_002", true);
            Assert.Equal("T_002", levels.HighestUnlockedLevel());
            LevelBitmap bitmap = LevelManager.GetBitmap("T_001");
            Assert.Equal(16, bitmap.Width);

            Tutorial tutorial = new Tutorial();
            tutorial.Initialize(PersistenceManager<SyncData>.Data.Tutorial);
            s.Manager.SetTutorial(tutorial);
            int selected = 0, freeForm = 0, back = 0;
            s.Manager.OnLevelSelected += () => selected++;
            s.Manager.OnFreeFormSelected += () => freeForm++;
            s.Manager.OnBack += () => back++;
            s.Manager.ShowMenu(MenuManager.MENU.LEVEL_SELECTION, true);
            Host.Frame();
            LevelSelectMenuItem[] items = (LevelSelectMenuItem[])Get(s.LevelSelect, "_items");
            // Items follow level order: T_002 is unlocked and T_003 is still locked.
            Assert.False(Child(items[1], "_lock").activeSelf);
            Assert.True(Child(items[2], "_lock").activeSelf);
            // Free form stays hidden until tutorial step 6 is completed.
            Assert.False(Child(s.LevelSelect, "_freeFormButton").activeSelf);

            // Button 2 is the locked T_003, so the click selects nothing.
            Host.Click(ButtonOf(s.LevelSelect, 2));
            Host.Frame();
            Assert.Equal(0, selected);
            Host.Click(ButtonOf(s.LevelSelect, 1));
            Host.Frame();
            Assert.Equal(1, selected);
            Assert.Equal("T_002", LocalData.SelectedLevel);
            // NextLevel is the level after T_002.
            Assert.Equal("T_003", SessionData.NextLevel);
            Assert.Same(levels.GetSettings("T_002"), SessionData.Settings);
            Assert.Same(levels.GetStoreItem("T_002"), SessionData.LevelItem);

            tutorial.CompleteStep(6);
            s.Manager.ShowMenu(MenuManager.MENU.LEVEL_SELECTION, false);
            Host.Frame();
            s.Manager.ShowMenu(MenuManager.MENU.LEVEL_SELECTION, true);
            Host.Frame();
            Host.Click(Child(s.LevelSelect, "_freeFormButton"));
            Host.Frame();
            Host.Click(Child(s.LevelSelect, "_backButton"));
            Host.Frame();
            Assert.Equal((1, 1), (freeForm, back));

            // the bitmaps are packed once: a second manager keeps the same ones
            LevelManager again = Add<LevelManager>(Obj("again"), "_levelStore", Get(levels, "_levelStore"));
            End();
            again.Go();
            Host.RunUntil(again.IsReady);
            Assert.Same(bitmap, LevelManager.GetBitmap("T_001"));
        }

        [Fact]
        public void LevelBitmapSetsOneBitPerDrawnPixel()
        {
            Host.Reset();
            Texture2D texture = new Texture2D(3, 3);
            // Pixels go in as bits, lowest first: pixel n is bit n % 8 of byte n / 8.
            texture.SetPixels32(new[] {
                new Color32(255, 255, 255, 255), new Color32(0, 255, 0, 255), new Color32(255, 0, 0, 255),
                new Color32(0, 0, 0, 255), new Color32(0, 254, 0, 255), new Color32(255, 255, 254, 255),
                new Color32(255, 0, 0, 255), new Color32(0, 0, 255, 255), new Color32(0, 0, 0, 255) });
            LevelBitmap bitmap = new LevelBitmap();
            bitmap.SetBitmap(texture);
            Assert.Equal((3, 3), (bitmap.Width, bitmap.Height));
            // Only exact white, exact green (0,255,0) and exact red (255,0,0) stay clear. Near
            // colours, black and blue are set, which gives pixels 3, 4, 5, 7 and 8.
            Assert.Equal(new byte[] { 0b1011_1000, 0b1 }, bitmap.Bitmap);

            // the level data files: T_001 is a line of 10 cells, its ends marked green and red
            bitmap.SetBitmap(LevelManager.GetLevelTexture("T_001"));
            // Ten cells minus the green and red ends leaves 8 set bits.
            int set = 0;
            foreach (byte b in bitmap.Bitmap)
            {
                for (int i = 0; i < 8; i++)
                {
                    set += (b >> i) & 1;
                }
            }
            Assert.Equal(8, set);
        }
    }
}
