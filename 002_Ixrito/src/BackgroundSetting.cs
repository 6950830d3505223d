/*
 * Holds one selectable background's unlock lock, resource file name, icon and preview sprite; it
 * has no behaviour of its own.
 */
using UnityEngine;
using Ixrito.Persistence;

public class BackgroundSetting : MonoBehaviour {
    public ItemLock Lock;
    public string BackgroundFile = "background_01";
    public Sprite Icon;
    public Sprite Preview;

    void Start() {

    }

    void Update () {
	
    }
}
