using UnityEngine;
using Ixrito.UI;
using Touch = Ixrito.UI.Touch;

namespace SkyWriter
{
	/// <summary>
	/// A level button: the level's drawing as an image and a lock sign.
	/// </summary>
	public class LevelSelectMenuItem : MonoBehaviour
	{
		public Touch Button;
		[SerializeField] SpriteRenderer _image;
		[SerializeField] GameObject _lock;

		/// <summary>
		/// Draws the set bits of the level bitmap black on a clear image; cam is the camera the item
		/// stays aligned to.
		/// </summary>
		public void SetImage(LevelBitmap bitmap, Camera cam)
		{
			Texture2D texture = new Texture2D(bitmap.Width, bitmap.Height);
			Color32[] pixels = new Color32[bitmap.Width * bitmap.Height];
			for (int a = 0; a < pixels.Length; ++a)
			{
				byte alpha = (byte)((bitmap.Bitmap[a / 8] & (1 << (a % 8))) != 0 ? 255 : 0);
				pixels[a] = new Color32(0, 0, 0, alpha);
			}
			texture.SetPixels32(pixels);
			texture.Apply();
			_image.sprite = Sprite.Create(texture, new Rect(0, 0, bitmap.Width, bitmap.Height), new Vector2(0.5f, 0.5f));

			AlignToCamera align = GetComponent<AlignToCamera>();
			if (align != null)
			{
				align.AlignCamera = cam;
			}
		}

		public void SetLocked(bool locked)
		{
			_lock.SetActive(locked);
		}
	}
}
