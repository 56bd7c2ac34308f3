using System.Linq;
using UnityEngine;
using Xunit;

// Endless mode and AI traffic, played from the start through the example's scenes.
public class EndlessTests {
	// Fresh engine and statics, then the first level of the tab started from the main menu.
	static void Start(string tab, string wait = "wait 1") {
		TestKit.Fresh();
		GameGlobals.gameType = 0; GameGlobals.levelState = 0; GameGlobals.isPlayingReversedMode = false; GameGlobals.isMainMenuActive = false;
		GameGlobals.endlessStartIncrementTimer = 25f; GameGlobals.playerCar = null; GameGlobals.carDamage = 0f; GameGlobals.inputMode = 0;
		GameGlobals.selectLevelMode = 0; GameGlobals.selectLevelPageIndex = 0; GameGlobals.deviceMemoryInMB = 9999999;
		WWW.serverOverride = "http://127.0.0.1:9";
		QualitySettings.SetQualityLevel(3);
		EngineHost.LoadScene("MainMenu");
		TestKit.Play("wait 1", "click Play", "click Singleplayer", "click " + tab, "click Level Button 0", "wait 6", "click Start", wait);
	}

	static string Label(string name) { return Host.FindActive(name).GetComponent<UILabel>().text; }
	static string Message() { return GameObject.Find("UI Root (2D) - In Game").GetComponent<InGameGUIHandler>().uiLabelLapCompleted.text; }
	// The other car faces this one from close ahead in its lane.
	static bool HeadOn(GameObject car, GameObject other) {
		Vector3 p = car.transform.InverseTransformPoint(other.transform.position);
		return Vector3.Dot(car.transform.forward, other.transform.forward) < -0.9f && Mathf.Abs(p.x) < 1f && p.z > 0f && p.z < 20f;
	}
	static GameObject[] Cars() { return GameObject.FindGameObjectsWithTag("AICar").Where(c => c.name != "Opponent").ToArray(); }

	[Fact]
	public void EndlessRunsOnTimeExtendedByCheckpointsAndEndsOutOfTimeWithTheDistance() {
		Start("Endless Tab");
		Assert.Equal("Endless_Straight3LaneFreeway", Application.loadedLevelName);
		Assert.Equal(1, GameGlobals.gameType);
		// The car starts where the distance score (1 + z - 10) is 1.
		Assert.StartsWith("EDY_Standard(Clone): at 0,10 ", TestKit.Play("traffic")[0]);
		int shown = int.Parse(Label("Lap Counter"));
		TestKit.Play("wait 2");
		Assert.InRange(int.Parse(Label("Lap Counter")), shown - 3, shown - 1);
		TestKit.Play("place", "wait 0.5");
		Assert.Equal("TIME EXTENDED", Message());
		Assert.Equal(24f, GameGlobals.endlessIncrementTimer);
		Assert.Equal(50f, GameGlobals.endlessTimeWhenGameOver);
		Assert.Equal(1.9f, GameGlobals.aiSpawnRate, 3);
		TestKit.Play("place", "wait 0.5");
		float[] blocks = Object.FindObjectsOfType<DestroyTerrainBlocks>().Select(b => b.transform.position.z).OrderBy(z => z).ToArray();
		Assert.Equal(new float[] { 600, 900, 1200, 1500, 1800 }, blocks);
		// The time left runs out now rather than after a minute.
		GameGlobals.endlessTimeWhenGameOver = Time.time - GameGlobals.levelStartTime;
		TestKit.Play("wait 0.5");
		Assert.Equal("OUT OF TIME!", Message());
		TestKit.Play("wait 4");
		Assert.Equal("DISTANCE: 991", Label("Time"));
		Assert.Equal("BEST: 991", Label("Best Time"));
		Assert.Equal(3, PlayerPrefs.GetInt("coins"));
		Assert.Equal(1, Levels.GetUnlockedStars(Application.loadedLevelName, 0, 1));
	}

	[Fact]
	public void HittingAnObstacleTakesTwoSecondsAndDamageCutsTheThrottle() {
		Start("Endless Tab");
		GameObject barrier = Host.FindActive("Barrier");
		TestKit.Play("place Barrier", "wait 0.1");
		Assert.Equal(23f, GameGlobals.endlessTimeWhenGameOver);
		Assert.Equal(0.3f, GameGlobals.carDamage, 3);
		Assert.Null(barrier.GetComponent<FixedJoint>());
		TestKit.Play("hold W", "wait 0.5");
		Assert.Equal(0.7f, GameGlobals.playerCar.GetComponent<EVP.VehicleController>().throttleInput, 3);
	}

	[Fact]
	public void EndlessTrafficSpawnsAheadInLanesAndIsRecycledBehindThePlayer() {
		Start("Endless Tab");
		TestKit.Play("wait 3");
		GameObject[] cars = Cars();
		Assert.NotEmpty(cars);
		foreach(GameObject car in cars) {
			Assert.InRange(car.transform.position.x, -5f, 5f);
			Assert.InRange(car.transform.position.z, 250f, 400f);
			Assert.True(car.transform.forward.z > 0.9f);
		}
		Assert.Equal(cars.Length, TestKit.Play("traffic").Count(l => l.StartsWith("AI_") && l.Contains(" heading ")));
		TestKit.Play("place", "place", "wait 2.5");
		Assert.All(cars, c => Assert.True(c.tag == "AICar_Available" || c.transform.position.z > 1100f));
		Assert.All(Cars(), c => Assert.True(c.transform.position.z > 1100f));
	}

	[Fact]
	public void RaceTrafficSpawnsOnThePathsAwayFromThePlayerAndDrivesThem() {
		Start("Race Tab", "wait 0.1");
		Assert.Equal("Tutorial_City", Application.loadedLevelName);
		GameObject[] cars = Cars();
		Assert.InRange(cars.Length, 5, 8);
		foreach(GameObject car in cars) {
			AI_BasicCar ai = car.GetComponent<AI_BasicCar>();
			Assert.StartsWith("AIPath", ai.wayPointRoot.name);
			Assert.True((car.transform.position - GameGlobals.playerCar.transform.position).magnitude > 14f);
			Assert.All(cars.Where(o => o != car), o => Assert.True((o.transform.position - car.transform.position).magnitude > 19f));
		}
		Vector3[] from = cars.Select(c => c.transform.position).ToArray();
		// None meets another head-on: the reverse path lies a lane beside the forward one.
		for(int i = 0; i < 12; i++) {
			TestKit.Play("wait 1");
			Assert.DoesNotContain(cars, c => cars.Any(o => HeadOn(c, o)));
		}
		Assert.All(cars, c => Assert.True((c.transform.position - from[System.Array.IndexOf(cars, c)]).magnitude > 10f));
		Assert.Contains(cars, c => c.GetComponent<AI_BasicCar>().speed > 15f);
		// Cars beyond the track's maximum distance go back to the pool; recycled onto a waypoint, they drive on from there.
		float maxDistance = GameGlobals.aiMaxDistanceSqr;
		GameGlobals.aiMaxDistanceSqr = 1f;
		TestKit.Play("wait 2.5");
		Assert.Contains(cars, c => c.tag == "AICar_Available" && !c.activeSelf);
		GameGlobals.aiMaxDistanceSqr = maxDistance;
		TestKit.Play("wait 5");
		Assert.DoesNotContain("NaN", string.Join("\n", TestKit.Play("traffic")));
		// Once the race is over the traffic brakes to a stop and holds still.
		GameGlobals.levelState = 2;
		TestKit.Play("wait 16");
		Assert.All(Cars(), c => Assert.True(c.GetComponent<AI_BasicCar>().speed < 1f));
		// Something closer than 3 units ahead gives full brake.
		AI_BasicCar stopped = Cars()[0].GetComponent<AI_BasicCar>();
		GameObject wreck = new GameObject("Wreck");
		wreck.tag = "Obstacle";
		wreck.layer = 9;
		wreck.transform.position = stopped.transform.position + stopped.transform.forward * 2.5f + Vector3.up;
		wreck.AddComponent<BoxCollider>();
		TestKit.Play("wait 0.6");
		Assert.Equal(-1f, stopped.throttleInput);
	}

	[Fact]
	public void TheRaceOpponentStartsOnItsOwnGridSlotAndDrivesRoundTheRacingLineOnEveryRaceTrack() {
		Start("Race Tab", "wait 0.1");
		// Beside the player's slot, clear of the online players' (3 to the right and 8 back).
		Assert.Contains(TestKit.Play("traffic"), l => l.StartsWith("Opponent: at -3,-15 "));
		AI_RaceCar_Edy opponent = Host.FindActive("Opponent").GetComponent<AI_RaceCar_Edy>();
		EVP.VehicleController controller = opponent.GetComponent<EVP.VehicleController>();
		// It brakes for the corners, and lets the throttle go while it does.
		bool braked = false;
		for(int i = 0; i < 42; i++) {
			TestKit.Play("wait 0.5");
			braked = braked || controller.brakeInput > 0f;
			Assert.False(controller.brakeInput > 0f && controller.throttleInput > 0f);
		}
		Assert.True(braked);
		Assert.True(opponent.currentWaypoint > 2);
		Assert.True(opponent.transform.position.x > 50f);
		EngineHost.LoadScene("RaceTrackWide");
		TestKit.Play("wait 21");
		Assert.True(Host.FindActive("Opponent").transform.position.x > 50f);
	}
}
