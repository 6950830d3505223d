/*
 * Checks how Texts picks its language: from the host's system language on a first start, or from
 * the stored choice on later starts. It also checks that MultiLanguageText labels are rewritten
 * when the language changes. StartApp imitates a new run before each check.
 */
using System.Reflection;
using Ixrito.Language;
using UnityEngine;
using Xunit;

namespace Tests.SaveData
{
	public class TextsTests
	{
		// A new run of the app: the language is read again and the texts object wakes up.
		static void StartApp (SystemLanguage system)
		{
			Host.Language = system;
			// The private static language is set back to NONE so the new Texts component chooses
			// it again, as it would at launch.
			typeof (Texts).GetField ("_currentLanguage", BindingFlags.NonPublic | BindingFlags.Static).SetValue (null, Texts.LANGUAGE.NONE);
			// Drops handlers left by labels from earlier runs.
			Texts.OnLanguageChanged = null;
			new GameObject ("Texts").AddComponent<Texts> ();
			Host.Frame ();
		}

		static TextMesh Label (Texts.TEXTS content, string preFix, string postFix)
		{
			GameObject go = new GameObject ("Label");
			go.AddComponent<MeshRenderer> ();
			TextMesh mesh = go.AddComponent<TextMesh> ();
			mesh.font = new Font ();
			MultiLanguageText text = go.AddComponent<MultiLanguageText> ();
			// Sets the label's private _text field to the mesh, so SetText has something to write
			// to.
			SkyWriterHost.Build.Set (text, "_text", new[] { mesh });
			text.PreFix = preFix;
			text.PostFix = postFix;
			text.SetText (content);
			return mesh;
		}

		[Fact]
		public void FirstStartTakesSupportedSystemLanguage ()
		{
			try
			{
				Host.Reset ();
				StartApp (SystemLanguage.Spanish);
				Assert.True (Texts.LanguageNeverSet);
				Assert.Equal (Texts.LANGUAGE.SPANISH, Texts.CurrentLanguage);

				Host.Reset ();
				// French is not taken up and English is used, yet the language still counts as
				// never set.
				StartApp (SystemLanguage.French);
				Assert.True (Texts.LanguageNeverSet);
				Assert.Equal (Texts.LANGUAGE.ENGLISH, Texts.CurrentLanguage);
			}
			finally
			{
				Host.Language = SystemLanguage.English;
			}
		}

		[Fact]
		public void SettingLanguageSavesItAndRelabelsTexts ()
		{
			Host.Reset ();
			StartApp (SystemLanguage.English);
			TextMesh start = Label (Texts.TEXTS.START, "> ", " <");
			TextMesh loading = Label (Texts.TEXTS.LOADING, "", "");
			Host.Frame ();
			Assert.Equal ("> Start <", start.text);
			Assert.Equal ("Loading...", loading.text);

			// Setting the language relabels existing labels at once, keeping each label's prefix
			// and postfix.
			Texts.CurrentLanguage = Texts.LANGUAGE.SPANISH;
			Assert.Equal ("> Empezar <", start.text);
			Assert.Equal ("Cargando...", loading.text);

			start.GetComponent<MultiLanguageText> ().SetText (Texts.TEXTS.NONE);
			Assert.Equal ("", start.text);

			Host.Reset (Application.persistentDataPath);
			// The stored Spanish wins over the English system language on the next start.
			StartApp (SystemLanguage.English);
			Assert.False (Texts.LanguageNeverSet);
			Assert.Equal (Texts.LANGUAGE.SPANISH, Texts.CurrentLanguage);
		}
	}
}
