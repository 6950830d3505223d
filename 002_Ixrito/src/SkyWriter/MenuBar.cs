/*
 * Keeps the hub bar's icons in step with the saved choices. Each UpdateSelected method looks up a
 * stored ID in its store and sets one renderer; it leaves the renderer as it was when the lookup
 * returns null. On show, with a tutorial and a step table set, each button listed in the table is
 * active once the tutorial is completed or has reached that button's step. Initialization finishes
 * at once, and there is no per-frame work.
 */
using UnityEngine;
using Ixrito.Persistence;
using Ixrito.UI.Menu;

namespace SkyWriter
{
	/// <summary>
	/// The hub bar: its buttons pass their ids on, and it shows the current trail, outfit, paint
	/// job, background and level. Button i shows only once the tutorial reaches _tutorialStep[i].
	/// </summary>
	public class MenuBar : MenuBase
	{
		[SerializeField] SmokeStore _smokeStore;
		[SerializeField] OutfitStore _outfitStore;
		[SerializeField] PaintStore _paintStore;
		[SerializeField] BackgroundStore _backgroundStore;
		[SerializeField] SpriteRenderer _trail;
		[SerializeField] SpriteRenderer _outfit;
		[SerializeField] SpriteRenderer _paintjob;
		[SerializeField] SpriteRenderer _background;
		[SerializeField] LevelSelectMenuItem _level;
		/// <summary>
		/// Entry i is the tutorial step needed for _buttons[i].
		/// </summary>
		[SerializeField] int[] _tutorialStep;

		Tutorial _tutorial;

		public void SetTutorial(Tutorial tutorial)
		{
			_tutorial = tutorial;
		}

		protected override bool MenuInitializingUpdate()
		{
			return true;
		}

		protected override void MenuShowingUpdate()
		{
		}

		protected override void MenuShow(bool show)
		{
			if (show && _tutorial != null && _tutorialStep != null)
			{
				// The loop stops at the shorter array. For example, with 5 buttons and 3 steps,
				// buttons 3 and 4 keep whatever active state they had.
				for (int i = 0; i < _buttons.Length && i < _tutorialStep.Length; i++)
				{
					_buttons[i].gameObject.SetActive(_tutorial.IsCompleted() || _tutorial.Step >= _tutorialStep[i]);
				}
			}
		}

		public void UpdateSelectedTrail()
		{
			Smoke smoke = _smokeStore.GetSmoke(PersistentData.Trail);
			if (smoke != null)
			{
				_trail.color = smoke.Col;
			}
		}

		public void UpdateSelectedOutfit()
		{
			// The outfit is looked up for the selected pilot. The paint job below is looked up for
			// the stored plane model.
			Outfit outfit = _outfitStore.GetOutfit(PersistenceManager<SyncData>.Data.GetOutfit(PersistentData.SelectedPilot));
			if (outfit != null)
			{
				_outfit.sprite = outfit.Icon;
			}
		}

		public void UpdateSelectedPaintjob()
		{
			PaintJob paintJob = _paintStore.GetPaintJob(PersistenceManager<SyncData>.Data.GetSkin(PersistentData.PlaneModel));
			if (paintJob != null)
			{
				_paintjob.sprite = paintJob.Icon;
			}
		}

		public void UpdateSelectedBackground()
		{
			BackgroundSetting background = _backgroundStore.GetBackground(LocalData.SelectedBackground);
			if (background != null)
			{
				_background.sprite = background.Icon;
			}
		}

		public void UpdateSelectedLevel()
		{
			// Draws the stored level's bitmap with the same routine the level-select items use.
			LevelBitmap bitmap = LevelManager.GetBitmap(LocalData.SelectedLevel);
			if (bitmap != null)
			{
				_level.SetImage(bitmap, AlignCamera);
			}
		}
	}
}
