using UnityEngine;
using Ixrito.Graphics;
using Ixrito.Persistence;

/// <summary>
/// A smoke trail store item ("SmokeSettings/SmokeNNN"): the settings given to the player's
/// MegaTrailRenderer.
/// </summary>
public class Smoke : MonoBehaviour
{
	public ItemLock Lock;
	public int AtlasIndex;
	public int TileIndex;
	public int TileOffIndex;
	public int AnimationIndex = -1;
	public float TileWidth = 1.0f;
	public MegaTrailRenderer.MODE Mode;
	public float StartWidth = 0.2f;
	public float EndWidth = 0.2f;
	public Color Col = Color.white;
	public float MinVertexDistance = 0.1f;
}
