using UnityEngine;

/// <summary>
/// Shows or hides the share UI and relays NativeShare completion as OnShareComplete.
/// </summary>
public class ShareMenu : MonoBehaviour {
	[SerializeField] private NativeShare _nativeShare;
	[SerializeField] private GameObject _ui;
	public System.Action OnShareComplete;

	// Use this for initialization
	void Start () {
		_nativeShare.OnSharingComplete += ShareComplete;
	}

	public void Show(bool show) {
		if (show) {
			_ui.SetActive(true);
		} else {
			_ui.SetActive(false);
		}
	}

	public void Share() {
		_nativeShare.Share();
	}

	void ShareComplete() {
		if (OnShareComplete != null) {
			OnShareComplete();
		}
	}
}
