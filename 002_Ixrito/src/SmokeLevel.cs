using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A trace level as a grid of Width x Height cells, one a pixel of its bitmap, row 0 at the
/// bottom. Bit 1 marks a cell of the drawing (LevelBitmap's rule), bit 2 a cell the smoke passed
/// over. Pure green pixels are the bonus items and a pure red pixel is the finish.
/// </summary>
public class SmokeLevel : MonoBehaviour
{
	public const int DRAWING = 1;
	public const int SMOKE = 2;

	public int Width { get; private set; }
	public int Height { get; private set; }
	public List<int> BonusItemX = new List<int>();
	public List<int> BonusItemY = new List<int>();
	public int FinishX = -1;
	public int FinishY = -1;

	int[] _level;

	public void Load(Texture2D bitmap)
	{
		LevelBitmap drawing = new LevelBitmap();
		drawing.SetBitmap(bitmap);
		Color32[] pixels = bitmap.GetPixels32();
		Width = bitmap.width;
		Height = bitmap.height;
		_level = new int[pixels.Length];
		for (int i = 0; i < pixels.Length; ++i)
		{
			Color32 c = pixels[i];
			_level[i] = (drawing.Bitmap[i / 8] >> (i % 8)) & DRAWING;
			if (c.r == 0 && c.g == 255 && c.b == 0)
			{
				BonusItemX.Add(i % Width);
				BonusItemY.Add(i / Width);
			}
			else if (c.r == 255 && c.g == 0 && c.b == 0)
			{
				FinishX = i % Width;
				FinishY = i / Width;
			}
		}
	}

	/// <summary>
	/// Null until a level is loaded.
	/// </summary>
	public int[] GetLevel()
	{
		return _level;
	}

	/// <summary>
	/// Cells outside the grid are ignored.
	/// </summary>
	public void Mark(int x, int y)
	{
		if (x >= 0 && x < Width && y >= 0 && y < Height)
		{
			_level[y * Width + x] |= SMOKE;
		}
	}

	/// <summary>
	/// Cells with drawing and smoke over cells with either.
	/// </summary>
	public float Accuracy()
	{
		return Ratio(DRAWING | SMOKE);
	}

	/// <summary>
	/// Cells with drawing and smoke over drawing cells.
	/// </summary>
	public float Completion()
	{
		return Ratio(DRAWING);
	}

	float Ratio(int of)
	{
		int both = 0;
		int total = 0;
		for (int i = 0; i < _level.Length; ++i)
		{
			if (_level[i] == (DRAWING | SMOKE))
			{
				++both;
			}
			if ((_level[i] & of) != 0)
			{
				++total;
			}
		}
		return total == 0 ? 0.0f : (float)both / total;
	}
}
