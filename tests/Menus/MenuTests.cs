using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Ixrito.Core;
using Ixrito.Language;
using Ixrito.UI.Menu;
using SkyWriter;
using B = SkyWriterHost.Build;
using static Tests.Menus.MenuScene;
using Touch = Ixrito.UI.Touch;

namespace Tests.Menus
{
    public class MenuTests
    {
        [Fact]
        public void MenuManagerTurnsButtonIdsIntoActionsAndShowsEveryMenu()
        {
            Host.Reset();
            MenuScene s = Load();
            var menus = new Dictionary<MenuManager.MENU, object>
            {
                { MenuManager.MENU.BAR, s.Bar }, { MenuManager.MENU.START_MENU, s.Start },
                { MenuManager.MENU.EXIT_CONFIRM, s.Exit }, { MenuManager.MENU.LANGUAGE, Get(s.Manager, "_languageMenu") },
                { MenuManager.MENU.OPTIONS_MENU, Get(s.Manager, "_optionsMenu") }, { MenuManager.MENU.SELECT_PLANE, s.Hangar },
                { MenuManager.MENU.CHARACTER_MENU, s.Characters }, { MenuManager.MENU.TRAIL_MENU, Get(s.Manager, "_trailSelectUI") },
                { MenuManager.MENU.PAINTJOB_MENU, s.Paint }, { MenuManager.MENU.LEVEL_SELECTION, s.LevelSelect },
                { MenuManager.MENU.FREE_FORM_MENU, s.FreeForm },
            };
            Assert.Equal(Enum.GetValues(typeof(MenuManager.MENU)).Length, menus.Count);
            foreach (var m in menus)
            {
                Assert.False(Ui(m.Value).activeSelf);
                s.Manager.ShowMenu(m.Key, true);
            }
            Host.Frame();
            foreach (var m in menus)
            {
                Assert.True(Ui(m.Value).activeSelf, m.Key.ToString());
            }

            var actions = new List<string>();
            s.Manager.OnStart += () => actions.Add("start");
            s.Manager.OnYes += () => actions.Add("yes");
            s.Manager.OnNo += () => actions.Add("no");
            s.Manager.OnSelectLevel += () => actions.Add("level");
            s.Manager.OnShowOptions += () => actions.Add("options");
            s.Manager.OnSelectSkin += () => actions.Add("skin");
            s.Manager.OnSelectTrail += () => actions.Add("trail");
            s.Manager.OnCharacterShop += () => actions.Add("character");
            s.Manager.OnGoogleButtons += () => actions.Add("google");
            s.Manager.OnBack += () => actions.Add("back");
            s.Manager.OnLanguage += () => actions.Add("language");
            s.Manager.OnLogin += () => actions.Add("login");
            bool sound = SoundManager.IsSoundOn;
            Host.Click(ButtonOf(s.Start, (int)BUTTONS.TOGGLE_SOUND));
            Host.Frame();
            Host.Frame();
            Assert.Equal(!sound, SoundManager.IsSoundOn);
            object options = Get(s.Manager, "_optionsMenu");
            foreach (var b in new (object, BUTTONS)[] {
                (s.Start, BUTTONS.START), (s.Exit, BUTTONS.YES), (s.Exit, BUTTONS.NO), (s.Bar, BUTTONS.SELECT_LEVEL),
                (s.Bar, BUTTONS.OPTIONS), (s.Bar, BUTTONS.SELECT_SKIN), (s.Bar, BUTTONS.SELECT_TRAIL), (s.Bar, BUTTONS.CHARACTER_SHOP),
                (s.Bar, BUTTONS.SHOW_GOOGLE_BUTTONS), (options, BUTTONS.BACK), (options, BUTTONS.LANGUAGE), (options, BUTTONS.GOOGLE_SIGN_IN) })
            {
                Host.Click(ButtonOf(b.Item1, (int)b.Item2));
            }
            Assert.Equal(new[] { "start", "yes", "no", "level", "options", "skin", "trail", "character", "google", "back", "language", "login" }, actions);

            foreach (var m in menus)
            {
                s.Manager.ShowMenu(m.Key, false);
            }
            Host.Frame();
            foreach (var m in menus)
            {
                Assert.False(Ui(m.Value).activeSelf, m.Key.ToString());
            }
        }

        [Fact]
        public void MenuPageSplitsButtonsIntoTitledPagesAndPagesThem()
        {
            Host.Reset();
            B.Texts();
            MenuPage page = B.Add<MenuPage>(B.Obj("page"), "LeftAnchor", B.Spot("left", null, -4.5f, 0), "RightAnchor", B.Spot("right", null, 4.5f, 0),
                "TopAnchor", B.Spot("top", null, 0, 0), "BottomAnchor", B.Spot("bottom", null, 0, -4));
            MultiLanguageText title = B.Label("title", null, Texts.TEXTS.NONE);
            TextMesh titleText = ((TextMesh[])Get(title, "_text"))[0];
            B.Set(page, "_title", title);
            var buttons = new List<Touch>();
            for (int i = 0; i < 11; i++)
            {
                buttons.Add(B.Button("button", null, i));
                if (i == 0 || i == 8)
                {
                    B.Add<MenuPageItem>(buttons[i], "Type", PAGE_ITEM.SEPERATOR, "Title", i == 0 ? Texts.TEXTS.EASY : Texts.TEXTS.HARD);
                }
            }
            Touch next = B.Button("next", null, 0), prev = B.Button("prev", null, 0);
            B.End();
            var changes = new List<int>();
            page.OnPageChange += changes.Add;
            page.Setup(buttons.ToArray(), next, prev);

            // 3 per line, 2 lines: buttons 1-6 on page 0, 7 on page 1, 9-10 after the second separator
            Assert.Equal(6, page.ItemsPerPage);
            Assert.Equal(new Vector3(-3, 2.5f, 0), buttons[1].transform.position);
            Assert.Equal(new Vector3(-3, 0.5f, 0), buttons[4].transform.position);
            Assert.True(buttons[6].gameObject.activeSelf);
            Assert.False(buttons[7].gameObject.activeSelf);
            Assert.False(prev.gameObject.activeSelf);
            Assert.Equal(Texts.Get(Texts.TEXTS.EASY), titleText.text);

            Host.Click(next.gameObject);
            Host.Frame();
            Assert.True(buttons[7].gameObject.activeSelf);
            Assert.False(buttons[1].gameObject.activeSelf);
            Assert.Equal(new Vector3(-3, 2.5f, 0), buttons[7].transform.position);
            Assert.True(prev.gameObject.activeSelf && next.gameObject.activeSelf);
            Assert.Equal(Texts.Get(Texts.TEXTS.EASY), titleText.text);

            Host.Click(next.gameObject);
            Host.Frame();
            Assert.True(buttons[10].gameObject.activeSelf);
            Assert.False(next.gameObject.activeSelf);
            Assert.Equal(Texts.Get(Texts.TEXTS.HARD), titleText.text);

            Host.Click(prev.gameObject);
            Host.Frame();
            Assert.Equal(new[] { 1, 2, 1 }, changes);
            page.ShowPageContainingItem(9);
            Assert.Equal(2, page.Page);

            // A page that fills just before a separator is that separator's; no buttons, one empty page.
            MenuPage second = B.Add<MenuPage>(B.Obj("second"), "LeftAnchor", page.LeftAnchor, "RightAnchor", page.RightAnchor,
                "TopAnchor", page.TopAnchor, "BottomAnchor", page.BottomAnchor, "_title", title);
            buttons.RemoveRange(8, 3);
            buttons.Add(B.Button("button", null, 8));
            B.Set(buttons[7].gameObject.AddComponent<MenuPageItem>(), "Type", PAGE_ITEM.SEPERATOR, "Title", Texts.TEXTS.HARD);
            B.End();
            second.Setup(buttons.ToArray(), null, null);
            second.ShowPageContainingItem(8);
            Assert.Equal(1, second.Page);
            Assert.Equal(Texts.Get(Texts.TEXTS.HARD), titleText.text);
            B.Add<MenuPage>(B.Obj("empty")).Setup(null, null, null);
        }

        [Fact]
        public void OptionsAndLanguageMenusDoTheirOwnButtons()
        {
            Host.Reset();
            MenuScene s = Load();
            bool sound = SoundManager.IsSoundOn;
            OptionsMenu options = (OptionsMenu)Get(s.Manager, "_optionsMenu");
            s.Manager.ShowMenu(MenuManager.MENU.OPTIONS_MENU, true);
            Host.Frame();
            Host.Click(ButtonOf(options, (int)BUTTONS.SOUND_TOGGLE));
            Host.Frame();
            Host.Frame();
            Assert.Equal(!sound, SoundManager.IsSoundOn);
            TextMesh signIn = ((TextMesh[])Get(Get(options, "_gpgButtonText"), "_text"))[0];
            Assert.Equal(Texts.Get(Texts.TEXTS.SIGN_IN_WITH_GOOGLE), signIn.text);
            TextMesh controls = ((TextMesh[])Get(Get(options, "_controlText"), "_text"))[0];
            Assert.EndsWith(":\n" + PersistentData.ControlMode, controls.text);
            int back = 0;
            s.Manager.OnBack += () => back++;
            Host.SetKey(KeyCode.Escape, true);
            Host.Frame();
            Assert.Equal(1, back);
            Ixrito.GPG.GPGInterface.Login();
            s.Manager.ShowMenu(MenuManager.MENU.OPTIONS_MENU, false);
            Host.Frame();
            s.Manager.ShowMenu(MenuManager.MENU.OPTIONS_MENU, true);
            Host.Frame();
            Assert.Equal(Texts.Get(Texts.TEXTS.SIGN_OUT_GOOGLE), signIn.text);

            LanguageMenu language = (LanguageMenu)Get(s.Manager, "_languageMenu");
            int changed = 0;
            s.Manager.OnLanguageChanged += () => changed++;
            s.Manager.ShowMenu(MenuManager.MENU.LANGUAGE, true, false);
            Host.Frame();
            Assert.False(ButtonOf(language, 0).activeSelf);
            for (int id = 1; id <= 7; id++)
            {
                // button ids 1-7 are the languages ENGLISH to ITALIAN in LANGUAGE's order
                Assert.Equal(Texts.SupportedLanguages[id - 1], ButtonOf(language, id).activeSelf);
            }
            Host.Click(ButtonOf(language, 3));
            Host.Frame();
            Assert.Equal(Texts.LANGUAGE.SPANISH, Texts.CurrentLanguage);
            Assert.Equal(1, changed);
            s.Manager.ShowMenu(MenuManager.MENU.LANGUAGE, false);
            Host.Frame();
            s.Manager.ShowMenu(MenuManager.MENU.LANGUAGE, true, true);
            Host.Frame();
            Assert.True(ButtonOf(language, 0).activeSelf);
            Texts.CurrentLanguage = Texts.LANGUAGE.ENGLISH;
        }
    }
}
