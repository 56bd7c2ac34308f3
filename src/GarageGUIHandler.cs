/*
 * Runs the garage screen. Awake puts the six car objects into carObjects in a fixed order and
 * selects the car saved under "SelectedCar". OnNextCar and OnPreviousCar step through the list,
 * and each step goes through UpdateCar. UpdateCar shows the current car and either saves it as the
 * selection or shows its unlock price. Unlocking, painting and coin balances are all kept in
 * PlayerPrefs. OnCloseGarage goes back to the saved car when the car on display is still locked.
 */
using UnityEngine;
using DeltaDNA;

public class GarageGUIHandler : MonoBehaviour {

	[Header("Cars")]
	public BetterList<GameObject> carObjects = new BetterList<GameObject>();
	public GameObject maxiCarGameObject;
	public GameObject beastCarObject;
	public GameObject standardCarObject;
	public GameObject widowmakerCarObject;
	public GameObject prezaCarObject;
	public GameObject porshCarObject;
	
	[Header("Labels")]
	public UILabel uiLabelCarName;
	
	[Header("Unlock")]
	public UIWidget uiWidgetUnlockControl;
	public UILabel uiLabelUnlockCost;
	
	[Header("Ads")]
	public UIWidget uiWidgetViewAd;
	public TweenColor tweenColorWidgetViewAd;
	
	[Header("Paint")]
	public GameObject gameObjectPaintTools;
	
	[Header("Audio")]
	public AudioSource audioSpray;
	public AudioSource audioPayment;
	public AudioSource audioNegative;
	
	[Header("Store")]
	public TweenColor tweenColorNoMoney;
	
	/// <summary>
	/// Index into carObjects of the car on display; UpdateCar wraps it into range.
	/// </summary>
	private int carIndex = 0;
	private string carNameFriendlyName;
	
	/// <summary>
	/// Lets the UpdateCar call from Awake skip setting the car-name label; only later calls write
	/// it.
	/// </summary>
	private bool firstTimeOpenGarage = true;
	
	
	void Awake()
	{
		// This order sets the indices: index 0, the standard car, is the fallback when nothing is
		// saved.
		carObjects.Add(standardCarObject);
		carObjects.Add(maxiCarGameObject);
		carObjects.Add(beastCarObject);	
		carObjects.Add(prezaCarObject);
		carObjects.Add(porshCarObject);
		carObjects.Add(widowmakerCarObject);
		SetupCorrectCarInGarage();
		UpdateCar();
		
		Utils.DebugLog("GarageGUIHandler Awake done!");
		
		// The setup above must run before this line, which hides the garage until it is opened.
		gameObject.SetActive(false);
		
		GameGlobals.carDamage = 0;
		
	}
	
	void Start()
	{
		
	}
	
	void Update()
	{
		// The view-ad widget is shown only while the unlock control is visible and either ad
		// source reports an ad ready. It is hidden whenever the unlock control is hidden.
		if(uiWidgetUnlockControl.gameObject.activeInHierarchy)
		{
			if(GameGlobals.isTapDAQAdAvailable && !uiWidgetViewAd.gameObject.activeInHierarchy)
			{
				uiWidgetViewAd.gameObject.SetActive(true);
			}
			
			if(GoogleAdsHandler.interstitialAd.IsLoaded() && !uiWidgetViewAd.gameObject.activeInHierarchy)
			{
				uiWidgetViewAd.gameObject.SetActive(true);
			}
		}
		else
		{
			uiWidgetViewAd.gameObject.SetActive(false);
		}
	}
	
	public void OnNextCar()
	{	
		carIndex ++;
		UpdateCar();
	}
	
	public void OnPreviousCar()
	{
		carIndex --;
		UpdateCar();
	}
	
	public void UpdateCar()
	{
		// Wraps both ways. For six cars, stepping past index 5 gives 0, and stepping below 0 gives
		// 5.
		if(carIndex > carObjects.size - 1)
		{
			carIndex = 0;
		}
		else if (carIndex < 0)
		{
			carIndex = carObjects.size - 1;
		}
		
		for (int i = 0; i < carObjects.size; i++) 
		{
			carObjects[i].SetActive(false);
		}
		
		carObjects[carIndex].SetActive(true);
		carNameFriendlyName = Cars.GameObjectToCarName(carObjects[carIndex].name);
		// The first call is Awake's, so the label keeps its existing text until the player first
		// changes car.
		if(firstTimeOpenGarage)
		{
			firstTimeOpenGarage = false;
		}	else
		{
			uiLabelCarName.text = carNameFriendlyName;
		}
		
		// A car counts as usable if the all-inclusive purchase is owned, if a "<name>_unlocked"
		// key exists, or if it is "STOOGE". Only usable cars are saved as the selection. A locked
		// car shows its cost and hides the paint tools.
		if(GameGlobals.isAllInclusiveIAPowned)
		{
			PlayerPrefs.SetString("SelectedCar",carNameFriendlyName);
			PlayerPrefs.Save();
			uiWidgetUnlockControl.gameObject.SetActive(false);
			gameObjectPaintTools.SetActive(true);
		}	else if (PlayerPrefs.HasKey( carNameFriendlyName + "_unlocked"))
		{
			PlayerPrefs.SetString("SelectedCar",carNameFriendlyName);
			PlayerPrefs.Save();
			uiWidgetUnlockControl.gameObject.SetActive(false);
			gameObjectPaintTools.SetActive(true);
		}
		else if (carNameFriendlyName == "STOOGE")
		{
			PlayerPrefs.SetString("SelectedCar",carNameFriendlyName);
			PlayerPrefs.Save();
			uiWidgetUnlockControl.gameObject.SetActive(false);
			gameObjectPaintTools.SetActive(true);
		}
		else 
		{
			uiWidgetUnlockControl.gameObject.SetActive(true);
			uiLabelUnlockCost.text = Cars.GetCarUnlockCost(carNameFriendlyName).ToString();
			gameObjectPaintTools.SetActive(false);
		}
	}
	
	public void SetupCorrectCarInGarage()
	{	
		// The loop does not stop at the first match, so the last match wins. If no car matches the
		// saved name, carIndex keeps its current value.
		if(PlayerPrefs.HasKey("SelectedCar"))
		{
			for (int i = 0; i < carObjects.size; i++) 
			{
				string carName = Cars.GameObjectToCarName(carObjects[i].name);	
				if(carName == PlayerPrefs.GetString("SelectedCar"))
				{
					carIndex = i;
				}
			}
		}	else
		{
			carIndex = 0;
		}
	}
	
	public void OnCloseGarage()
	{
		if(carNameFriendlyName == "STOOGE")
		{
			return;
		}
		// When the car on display is locked, the saved selection is restored, because a locked car
		// is never written to "SelectedCar".
		if(!PlayerPrefs.HasKey( carNameFriendlyName + "_unlocked"))
		{
			SetupCorrectCarInGarage();
			UpdateCar();
		}
	}
	
	public void OnCarColorChange(string hexCarColor)
	{
		int coins = PlayerPrefs.GetInt("coins");
		
		// Each paint costs 10 coins, unless the all-inclusive purchase is owned. The color is
		// saved under the selected car's name with "_color" added.
		if(coins >= 10 || GameGlobals.isAllInclusiveIAPowned)
		{
			carObjects[carIndex].SendMessage("SetColor",Utils.HexToColor(hexCarColor));
			PlayerPrefs.SetString(PlayerPrefs.GetString("SelectedCar") + "_color" ,hexCarColor);
			audioSpray.Play();
			if(!GameGlobals.isAllInclusiveIAPowned)
			{
				PlayerPrefs.SetInt("coins",coins - 10);
			}
		}
		else
		{
			audioNegative.Play();
			tweenColorNoMoney.ResetToBeginning();
			tweenColorNoMoney.PlayForward();
		}
	}
	
	public void OnUnlockCar()
	{
		int coins = PlayerPrefs.GetInt("coins");
		int carUnlockCost = Cars.GetCarUnlockCost(carNameFriendlyName);
		// On success, coins are deducted, the unlock key is set (only its presence is checked
		// elsewhere), the car becomes the selection, and an "unlockCar" analytics event records
		// the car name. On failure, both the no-money and the view-ad tweens replay to point the
		// player at the ad.
		if(coins >= carUnlockCost)
		{
			PlayerPrefs.SetInt("coins",coins - carUnlockCost);
			PlayerPrefs.SetInt(carNameFriendlyName + "_unlocked",1);
			PlayerPrefs.SetString("SelectedCar",carNameFriendlyName);
			uiWidgetUnlockControl.gameObject.SetActive(false);
			gameObjectPaintTools.SetActive(true);
			audioPayment.Play();
			
			//DeltaDNA
			EventBuilder builder = new EventBuilder()
			.AddParam("carName", carNameFriendlyName);
			DDNA.Instance.RecordEvent("unlockCar", builder);
			
		}
		else
		{
			audioNegative.Play();
			tweenColorNoMoney.ResetToBeginning();
			tweenColorNoMoney.PlayForward();
			tweenColorWidgetViewAd.ResetToBeginning();
			tweenColorWidgetViewAd.PlayForward();
		}
	}
}
