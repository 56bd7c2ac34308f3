using UnityEngine;
using static SceneKit;

// The main menu's garage (with the coins window) and store, as the scene holds them.
public static partial class Scenes {
	static readonly string[] paintColors = { "FE2712", "66B032", "0247FE", "FB9902", "8601AF", "FEFE33" };

	static partial void Garage(GameObject panel, MainMenuGUIHandler menu) {
		GarageGUIHandler garage = menu.garageGUIHandler;
		// The cars stand at the spot the menu camera circles, so the shown one stays in view when the panel closes.
		GameObject cars = menu.vehicleControllerMainMenu.target.gameObject;
		garage.standardCarObject = Car(cars, "EDY_Standard");
		garage.maxiCarGameObject = Car(cars, "EDY_MiniCooper");
		garage.beastCarObject = Car(cars, "EDY_Car60_ClassicMuscles");
		garage.prezaCarObject = Car(cars, "EDY_Preza");
		garage.porshCarObject = Car(cars, "EDY_Porsche");
		garage.widowmakerCarObject = Car(cars, "EDY_SuperCar_MCP1");
		garage.uiLabelCarName = Label(panel, "CarNameLabel", string.Empty);
		Button(panel, "PreviousCarButton", garage.OnPreviousCar);
		Button(panel, "NextCarButton", garage.OnNextCar);
		garage.uiWidgetUnlockControl = Add<UIWidget>(panel, "UnlockControl");
		garage.uiLabelUnlockCost = Label(garage.uiWidgetUnlockControl.gameObject, "UnlockCostLabel", string.Empty);
		Button(garage.uiWidgetUnlockControl.gameObject, "UnlockButton", garage.OnUnlockCar);
		garage.uiWidgetViewAd = Add<UIWidget>(panel, "ViewAdWidget", false);
		garage.tweenColorWidgetViewAd = Flash(garage.uiWidgetViewAd.gameObject);
		Button(garage.uiWidgetViewAd.gameObject, "ViewAdButton", () => GameObject.Find("StoreHandler").GetComponent<StoreHandler>().OnViewFullScreenAdClicked());
		garage.gameObjectPaintTools = Child(panel, "PaintTools");
		foreach(string hex in paintColors) {
			Button(garage.gameObjectPaintTools, "Paint " + hex, () => garage.OnCarColorChange(hex));
		}
		garage.tweenColorNoMoney = Flash(Sprite(panel, "CoinIcon", "Coin").gameObject);
		garage.audioSpray = Sound(panel, "AudioSpray");
		garage.audioPayment = Sound(panel, "AudioPayment");
		garage.audioNegative = Sound(panel, "AudioNegative");
		// NGUI opens and closes the coins window by the buttons' own activate tweens; no script handler.
		GameObject window = CoinsWindow(panel.transform.parent.gameObject);
		Button(panel, "GetMoreCoinsButton", () => window.SetActive(true));
		commands["car"] = arg => {
			for(int i = 0; garage != null && i < garage.carObjects.size; i++) {
				if(garage.carObjects[i].activeSelf) {
					Host.output("Car: " + garage.carObjects[i].name + " colour " + Host.Hex(garage.carObjects[i].GetComponent<CarColorFK>().carRenderer.materials[0].color));
				}
			}
		};
	}

	static partial void Store(GameObject panel, MainMenuGUIHandler menu) {
		// The handler stays on beside the panels: from load it sets up purchasing and the interstitial that the garage's view-ad uses.
		StoreHandler store = Child(panel.transform.parent.gameObject, "StoreHandler").AddComponent<StoreHandler>();
		store.uiLabelIAPPrice = Label(panel, "PriceLabel", string.Empty);
		store.uiLabelDebug = Add<UILabel>(panel, "DebugLabel", false);
		store.uiButtonIAP = Button(panel, "BuyAllInclusiveButton", store.OnBuy).GetComponent<UIButton>();
		store.uiButtonViewAd = Button(panel, "StoreViewAdButton", store.OnViewFullScreenAdClicked).GetComponent<UIButton>();
		store.uiButtonViewAd.gameObject.SetActive(false);
		store.uiWidgetViewAd = menu.garageGUIHandler.uiWidgetViewAd;
		store.audioSourceCashReward = Sound(panel, "AudioCashReward");
	}

	// The coins window ("WindowPanel - GetMoreCoins", the name its reward rows send to), closed at first.
	static GameObject CoinsWindow(GameObject parent) {
		GameObject window = Child(parent, "WindowPanel - GetMoreCoins", false);
		window.AddComponent<UIPanel>();
		GetMoreCoinsHandler coins = window.AddComponent<GetMoreCoinsHandler>();
		coins.uiLabelCoinsLeft = Label(window, "CoinsLeftLabel", string.Empty);
		coins.uiWidgetCoinsWon = Add<UIWidget>(window, "CoinsWon", false);
		Label(coins.uiWidgetCoinsWon.gameObject, "CoinsWonLabel", "+5");
		coins.tweenPositionCoinsWon = coins.uiWidgetCoinsWon.gameObject.AddComponent<TweenPosition>();
		coins.tweenPositionCoinsWon.to = new Vector3(0f, 100f, 0f);
		coins.tweenPositionCoinsWon.enabled = false;
		coins.audioCoinsWon = Sound(window, "AudioCoinsWon");
		coins.musicAudioSource = GameObject.Find("Music Object").GetComponentInChildren<AudioSource>();
		coins.uiGrid = Add<UIGrid>(window, "Grid");
		coins.uiLabelNoRewardsAvailable = Label(window, "NoRewardsLabel", "No rewards available right now");
		GameObject row = new GameObject("RewardRow");
		row.SetActive(false);
		row.AddComponent<UIButton>();
		row.AddComponent<GetMoreCoinsButtonCommunicationFix>().uiLabelReward = Label(row, "RewardNameLabel", string.Empty);
		Resources.Register("RewardRow", row);
		coins.gameObjectRewardMission = row;
		Button(window, "CloseCoinsButton", () => window.SetActive(false));
		return window;
	}

	static GameObject Car(GameObject parent, string name) {
		GameObject car = Child(parent, name);
		car.AddComponent<CarColorFK>().carRenderer = Add<MeshRenderer>(car, "Body");
		return car;
	}

	// A colour flash that waits until the script plays it.
	static TweenColor Flash(GameObject target) {
		TweenColor tween = target.AddComponent<TweenColor>();
		tween.to = Color.red;
		tween.duration = 0.5f;
		tween.enabled = false;
		return tween;
	}
}
