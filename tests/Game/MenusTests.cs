/*
 * Builds the game's menus from bare objects, each with a ui child holding Touch buttons, and
 * starts them. The tests check which button ids the menus report through OnMenuButtonUp: the pause
 * menu's Escape and sound toggle, and the buttons of the failure and final menus. The
 * level-complete menu is checked for its timed reveal of run stats, score and stars, with its
 * buttons shown only afterwards.
 */
using System.Collections.Generic;
using System.Reflection;
using Ixrito.Core;
using Ixrito.UI.Menu;
using SkyWriterHost;
using UnityEngine;
using Xunit;
using Touch = Ixrito.UI.Touch;

namespace Tests.Game
{
	public class MenusTests
	{
		/// <summary>
		/// Every reported id is appended here in order; xUnit makes a new instance per test, so
		/// each test starts with an empty list.
		/// </summary>
		List<int> _pressed = new List<int>();

		// A menu as the game scene holds it: its ui root and its buttons, started and shown.
		T Menu<T>(params BUTTONS[] ids) where T : MenuBase
		{
			T menu = Wiring.Make<T>(typeof(T).Name);
			GameObject ui = Wiring.Make<Transform>("ui", menu.transform).gameObject;
			Touch[] buttons = new Touch[ids.Length];
			for (int i = 0; i < ids.Length; ++i)
			{
				// Buttons are named after their BUTTONS value so tests find them as ui/NAME, and
				// each ID is the enum's int value the menu reports.
				buttons[i] = Wiring.Make<Touch>(ids[i].ToString(), ui.transform);
				buttons[i].ID = (int)ids[i];
			}
			Build.Set(menu, "_ui", ui, "_buttons", buttons);
			// Every menu made by this helper reports into the same list, so ids from several menus
			// come out in click order.
			menu.OnMenuButtonUp += _pressed.Add;
			return menu;
		}

		static void Start(MenuBase menu)
		{
			// Starts the menu and lets it run a tenth of a second before showing it, then gives
			// the show one frame.
			menu.Go();
			Host.Run(0.1f);
			menu.Show(true);
			Host.Frame();
		}

		[Fact]
		public void PauseMenuAnswersEscapeWithYesAndTogglesTheSound()
		{
			Host.Reset();
			PauseMenu menu = Menu<PauseMenu>(BUTTONS.RESUME, BUTTONS.SOUND_TOGGLE);
			SoundToggle toggle = Wiring.Make<SoundToggle>("soundToggle");
			Build.Set(toggle, "_on", new Renderer[0], "_off", new Renderer[0]);
			Build.Set(menu, "_soundToggle", toggle);
			Start(menu);

			// Escape on the pause menu reports YES, not RESUME.
			Host.SetKey(KeyCode.Escape, true);
			Host.Frame();
			Assert.Equal(new[] { (int)BUTTONS.YES }, _pressed);

			Host.Click(menu.transform.Find("ui").Find("SOUND_TOGGLE").gameObject);
			Host.Frame();
			// One click turns the sound off and is recorded after the YES.
			Assert.False(SoundManager.IsSoundOn);
			Assert.Equal((int)BUTTONS.SOUND_TOGGLE, _pressed[1]);
		}

		[Fact]
		public void ContractFailedAndFinalResultMenusShowAndPassTheirButtons()
		{
			Host.Reset();
			MenuBase failed = Menu<ContractFailedMenu>(BUTTONS.RESTART);
			MenuBase final = Menu<FinalResultMenu>(BUTTONS.CONTINUE);
			Start(failed);
			Start(final);
			Assert.True(failed.transform.Find("ui").gameObject.activeSelf && final.transform.Find("ui").gameObject.activeSelf);

			Host.Click(failed.transform.Find("ui").Find("RESTART").gameObject);
			Host.Click(final.transform.Find("ui").Find("CONTINUE").gameObject);
			Assert.Equal(new[] { (int)BUTTONS.RESTART, (int)BUTTONS.CONTINUE }, _pressed);
		}

		[Fact]
		public void LevelCompleteMenuShowsTheRunsStatsThenItsButtons()
		{
			Host.Reset();
			LevelCompleteMenu menu = Menu<LevelCompleteMenu>(BUTTONS.CONTINUE, BUTTONS.SHARE);
			// Each private field declared on LevelCompleteMenu itself is wired by type. TextMesh,
			// Transform and Touch fields get a child named after the field, and GameObject fields
			// get an inactive child, so the tests can find each one by field name.
			foreach (FieldInfo f in typeof(LevelCompleteMenu).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (f.FieldType == typeof(TextMesh) || f.FieldType == typeof(Transform) || f.FieldType == typeof(Touch))
				{
					GameObject go = Wiring.Make<Transform>(f.Name, menu.transform).gameObject;
					// A new GameObject already has a Transform, so GetComponent is tried before
					// AddComponent.
					f.SetValue(menu, go.GetComponent(f.FieldType) ?? go.AddComponent(f.FieldType));
				}
				else if (f.FieldType == typeof(GameObject))
				{
					GameObject go = Wiring.Make<Transform>(f.Name, menu.transform).gameObject;
					go.SetActive(false);
					f.SetValue(menu, go);
				}
			}
			bool showDrawing = false;
			menu.OnShowDrawing += () => showDrawing = true;
			Start(menu);
			// Hides the menu and its buttons so that the later Show(true) starts the reveal from
			// nothing.
			menu.Show(false);
			Host.Frame();
			menu.ShowButtons(false);

			// Score 2825 = 875 for 87.5% accuracy + 1000 for full completion + 750 for 75 of 300 s
			// + 200 for two bonus items. Time 75 is over the 60 s threshold, so only the accuracy
			// and bonus stars are on.
			LevelStats stats = new LevelStats { MaxTime = 300, CompletionTimeStarThreshold = 60, TotalBonusItems = 2, Accuracy = 0.875f, CompletionPercentage = 1, CompletionTime = 75, BonusItemsPickedUp = 2 };
			menu.SetScore(stats.BonusItemsPickedUp, stats.TotalBonusItems, stats.Accuracy, "1:15/", "1:00", stats.BonusItemsStar, stats.AccuracyStar, stats.CompletionTimeStar, false, true, true);
			menu.SetScore(stats.Score);
			menu.Show(true);
			Host.Frame();
			// The buttons stay hidden while the stats are revealed.
			Assert.False(menu.transform.Find("ui").Find("CONTINUE").gameObject.activeSelf);

			Host.Run(0.5f);
			Assert.Equal(0.92f, menu.transform.Find("_timeLine").localScale.x);
			Assert.True(menu.transform.Find("_bonus").gameObject.activeSelf);
			Host.Run(1.5f);
			Assert.Equal(0.92f, menu.transform.Find("_bonusLine").localScale.x);
			Assert.Equal(0.66f, menu.transform.Find("_scoreLine1").localScale.x);
			Assert.Equal(0.38f, menu.transform.Find("_scoreLine2").localScale.x);
			Assert.True(menu.transform.Find("ui").Find("CONTINUE").gameObject.activeSelf);

			Assert.Equal("2/2", menu.transform.Find("_bonusItems").GetComponent<TextMesh>().text);
			Assert.Equal("87.50%", menu.transform.Find("_accuracyPercentageShadow").GetComponent<TextMesh>().text);
			Assert.Equal("1:15/", menu.transform.Find("_time").GetComponent<TextMesh>().text);
			Assert.Equal("2825", menu.transform.Find("_score").GetComponent<TextMesh>().text);
			Assert.True(menu.transform.Find("_accuracyStar").gameObject.activeSelf && menu.transform.Find("_timeNoStar").gameObject.activeSelf);
			Assert.False(menu.transform.Find("_timeStar").gameObject.activeSelf || menu.transform.Find("_timeReward").gameObject.activeSelf);

			// The show-drawing button is a Touch field wired above; clicking it raises
			// OnShowDrawing.
			Host.Click(menu.transform.Find("_showDrawingButton").gameObject);
			Assert.True(showDrawing);
		}
	}
}
