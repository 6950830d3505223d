using UnityEngine;

using Ixrito.Persistence;

/// <summary>
/// Data for one plane skin: its lock, material, menu icon and text key.
/// </summary>
public class PaintJob : MonoBehaviour 
{
	public ItemLock Lock;
	public Material Skin;
	public Sprite Icon;
	public Ixrito.Language.Texts.TEXTS Name;
}
