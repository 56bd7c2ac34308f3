using UnityEngine;

/// <summary>
/// Forwards a click on a reward row to the coins window, passing the row's label text as the reward
/// id.
/// </summary>
public class GetMoreCoinsButtonCommunicationFix : MonoBehaviour {

	public UILabel uiLabelReward;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void OnClick()
	{
		// The handler matches on the exact label text, so "WRITE REVIEW" and "VIEW AD" must stay
		// as written.
		GameObject.Find("WindowPanel - GetMoreCoins").SendMessage("OnRewardClicked", uiLabelReward.text);
		
		// Disabled after one click so a reward is granted once per row. The rows are rebuilt when
		// an ad becomes available again.
		gameObject.GetComponent<UIButton>().isEnabled = false;
		
	}

}
