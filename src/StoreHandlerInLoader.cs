using UnityEngine;

/// <summary>
/// The loading screen's store part: its remove-ads button shows while showRemoveAdsButton is set
/// (GUIAdsHandlerNoCountDown sets it when a full screen ad is about to be shown).
/// </summary>
public class StoreHandlerInLoader : MonoBehaviour {
	[Header("Buttons")]
	public UIButton uiButtonRemoveAds;

	public bool showRemoveAdsButton = false;

	void Update() {
		uiButtonRemoveAds.gameObject.SetActive(showRemoveAdsButton);
	}
}
