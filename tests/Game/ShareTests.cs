/*
 * ScreenShot should give its material a square texture as wide as a portrait screen and raise
 * OnScreenShotTaken once per Take. ShareMenu should show its ui and report completion when
 * sharing.
 */
using SkyWriterHost;
using UnityEngine;
using Xunit;

namespace Tests.Game
{
	public class ShareTests
	{
		[Fact]
		public void ScreenShotFillsItsMaterialsSquareTextureAndReports()
		{
			Host.Reset();
			Host.SetScreen(1080, 1920);
			Material mat = new Material((Shader)null);
			ScreenShot shot = Wiring.Make<ScreenShot>("screenShot");
			Build.Set(shot, "_mat", mat);
			int taken = 0;
			shot.OnScreenShotTaken += () => taken++;
			Host.Frame();
			// A 1080 × 1920 screen gives 1080 × 1080, the shorter side.
			Assert.Equal(1080, mat.mainTexture.width);
			Assert.Equal(1080, mat.mainTexture.height);

			shot.Take();
			Assert.True(Host.RunUntil(() => taken == 1, 1));
			Host.Run(0.5f);
			// Half a second more brings no second report from the one Take.
			Assert.Equal(1, taken);
		}

		[Fact]
		public void ShareMenuSharesAndReportsCompletion()
		{
			Host.Reset();
			ShareMenu menu = Wiring.Make<ShareMenu>("shareMenu");
			GameObject ui = new GameObject("ui");
			ui.SetActive(false);
			Build.Set(menu, "_ui", ui, "_nativeShare", Wiring.Make<NativeShare>("nativeShare"));
			bool complete = false;
			menu.OnShareComplete += () => complete = true;
			Host.Frame();
			menu.Show(true);
			menu.Share();
			Assert.True(ui.activeSelf && complete);
		}
	}
}
