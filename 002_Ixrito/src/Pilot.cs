/*
 * Holds a pilot's lock and outfit names; SetOutFit swaps the body material, and StartAnimation
 * enables the CharacterAnimator so its Update starts moving the head and arm.
 */
using UnityEngine;

using Ixrito.Persistence;

public class Pilot : MonoBehaviour 
{
	// member vars
	[SerializeField] Renderer _renderer;

	public ItemLock Lock;
	[SerializeField] public string[] Outfits;

	[SerializeField] CharacterAnimator _animator;

	void Start () 
	{
		
	}

	// Update is called once per frame
	void Update () 
	{
	}

	public void SetOutFit(Material mat)
	{
		_renderer.sharedMaterial = mat;
	}

	public void StartAnimation()
	{
		_animator.enabled = true;
	}
}
