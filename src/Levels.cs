using UnityEngine;

public static class Levels {
	
	// Note: the order of the names should reflect the shown difficulty level, as this array is used for the 'next level' functionality
	// Also a do not remove any names or the unlocking will fail
	// Endless
	public static string[] levelNames = new string[] {	"Endless_Straight3LaneFreeway", "Endless_Straight_2LaneFreeway_2WayTraffic", "Endless_Straight_1LaneFreeWay_2WayTraffic", 
														// Race
														"Tutorial_City", "RaceTrackWide", "RoundHill", "Rally", "RaceTrack_Narrow" 
														};
	
	/// <summary>
	/// Only these race tracks are used for multiplayer. Endless tracks are not included.
	/// </summary>
	public static string[] multiplayerLevelNames = new string[] { "Tutorial_City", "RoundHill", "RaceTrackWide", "Rally", "RaceTrack_Narrow" };
	
	//***************************************** public static int GetNumberOfLaps(string levelName) *****************************************
	
	public static int GetNumberOfLaps(string levelName) {
		// Race tracks use 2 laps, and everything else, including endless tracks, uses 1. This
		// value is part of the record key, so changing it hides stored best times.
		if(levelName == "Tutorial_City") {
			return 2;
		}
		if(levelName == "RoundHill") {
			return 2;
		}
		if(levelName == "RaceTrackWide") {
			return 2;
		}	
		if(levelName == "Rally") {
			return 2;
		}
		if(levelName == "RaceTrack_Narrow") {
			return 2;
		}			
		
		// All other levels
		return 1;
	}

	//***************************************** public static string GetUserFriendlyLevelName(string levelName) *****************************************
	
	public static string GetUserFriendlyLevelName(string levelName) {
		string levelNameUserFriendly = "Level name not assigned";
		
		if(levelName == "Tutorial_City") {
			levelNameUserFriendly = "Concrete City";
		}
		else if(levelName == "RoundHill") {
			levelNameUserFriendly = "Round Hill";
		}
		else if(levelName == "Rally") {
			levelNameUserFriendly = "Rally";
		}		
		else if(levelName == "RaceTrack_Narrow") {
			levelNameUserFriendly = "Pontis";
		}	
		else if(levelName == "RaceTrackWide") {
			levelNameUserFriendly = "Vega";
		}			
		
		
		// Endless
		else if(levelName == "Endless_Straight3LaneFreeway") {
			levelNameUserFriendly = "Countryside Crusing";
		}		
		else if(levelName == "Endless_Straight_2LaneFreeway_2WayTraffic") {
			levelNameUserFriendly = "Desert Crusing";			
		}	
		else if(levelName == "Endless_Straight_1LaneFreeWay_2WayTraffic") {
			levelNameUserFriendly = "Desert Wreckless";			
		}			


		return levelNameUserFriendly;
	}
	
	//***************************************** public static int GetUnlockedStars(string levelName, int thisRaceTime, int gameType) *****************************************
	
	public static int GetUnlockedStars(string levelName, int thisRaceTime = 0, int gameType = GameTypes.GAMETYPE_TIMETRIAL) {
		int numberOfStarsUnlocked			= 0;

		// Get timings from helper function
		float time1Star = 0.0f, time2Star= 0.0f, time3Star = 0.0f;
		GetRequirementsForLevel(levelName, out time1Star, out time2Star, out time3Star);
		
		// Construct game + level name, build gamelevel name for this game with score type 0 (could level type be included?)
		string gameAndLevelName				= GameGlobals.gameName + "_" + levelName + "_" + gameType + "_" + GetNumberOfLaps(levelName) + "_" + 0;		

		// Check stars
		if(gameType == GameTypes.GAMETYPE_TIMETRIAL) {
			int bestRaceTime				= PlayerPrefs.GetInt("BestTime_" + gameAndLevelName);
			
			// Check current race to see if it will replace record
			if(thisRaceTime != 0) {
				// A nonzero current result is rated instead of the stored best. It replaces the
				// best even if it is worse.
				bestRaceTime = thisRaceTime;
			}
			
			if(bestRaceTime == 0) {
				// No stored time means no stars.
				bestRaceTime = 1000000; // Huge number, effectively giving no stars
			}
			
			// For races, lower is better. For example, a 70 second Tutorial_City time misses 64
			// but is within 90, so it earns 2 stars.
			if(bestRaceTime <= time3Star) {
				numberOfStarsUnlocked = 3;
			} else if(bestRaceTime <= time2Star) {
				numberOfStarsUnlocked = 2;
			} else if(bestRaceTime <= time1Star) {
				numberOfStarsUnlocked = 1;
			}
		}
		else if(gameType == GameTypes.GAMETYPE_ENDLESS) {
			int bestRaceDist				= PlayerPrefs.GetInt("BestDist_" + gameAndLevelName);
			
			// Check current race to see if it will replace record
			if(thisRaceTime != 0) {
				bestRaceDist = thisRaceTime;
			}			
			
			// Distance 1 is below every endless threshold, so no result means no stars.
			if(bestRaceDist == 0) {
				bestRaceDist = 1;
			}
		
			// For endless, farther is better. For example, 9000 on Endless_Straight3LaneFreeway
			// earns 2 stars.
			if(bestRaceDist >= time3Star) {
				numberOfStarsUnlocked = 3;
			} else if(bestRaceDist >= time2Star) {
				numberOfStarsUnlocked = 2;
			} else if(bestRaceDist >= time1Star) {
				numberOfStarsUnlocked = 1;
			}			
		}
		
		return numberOfStarsUnlocked;
	}	
	
	//***************************************** public static int GetTotalUnlockedStars() *****************************************
	
	public static int GetTotalUnlockedStars() {
		int numberOfStarsTotal = 0;
		
		for(int i = 0; i < levelNames.Length; i++) {
			if(levelNames[i].Contains("Endless")) {
				// Endless levels are detected by name, and their records use the endless game type.
				numberOfStarsTotal+= GetUnlockedStars(levelNames[i], 0, GameTypes.GAMETYPE_ENDLESS); // Send endless as game mode as this is an endless level
			} else {
				numberOfStarsTotal+= GetUnlockedStars(levelNames[i], 0, GameTypes.GAMETYPE_TIMETRIAL); // Send time trial as game mode as this is a regular (race) level
			}
		}

		return numberOfStarsTotal;
	}
	
	//***************************************** public static int GetTotalAvailableStars() *****************************************
	
	public static int GetTotalAvailableStars() {
		int totalAvailableStars = 0;
		
		foreach(string levelName in levelNames) {
			// Each listed level is worth 3 stars. With the 8 current levels the total is 24.
			totalAvailableStars+= 3;
		}
		
		return totalAvailableStars;
	}
	
	//***************************************** public static bool IsLevelUnlocked(string levelName) *****************************************
	
	public static bool IsLevelUnlocked(string levelName) {
		// Unlocking depends only on the total stars earned, not on which levels were completed.
		if(GetTotalUnlockedStars() >= GetStarsRequiredToUnlock(levelName)) {
			return true;
		}
		
		return false;
	}
	
	//***************************************** public static int GetLevelNumber(string levelName) *****************************************
	
	public static int GetLevelNumber(string levelName) {
		int levelNum = -1;
		
		// Returns -1 when the name is not in levelNames.
		for(int i = 0; i < levelNames.Length; i++) {
			if(levelNames[i] == levelName) {
				levelNum = i;
			}
		}
		
		return levelNum;
	}
	
	//***************************************** public static void GetRequirementsForLevel(string levelName, out float time1Star, out float time2Star, out float time3Star) *****************************************
	
	public static void GetRequirementsForLevel(string levelName, out float time1Star, out float time2Star, out float time3Star) {
		// Unknown levels get 100000 for every star. No race time reaches that, but an endless
		// distance of 100000 would.
		time1Star = 100000.0f;
		time2Star = 100000.0f;
		time3Star = 100000.0f;
		
		// Setup time for missions here (manually)
		if(levelName == "Tutorial_City") {
			time1Star = 200.0f;
			time2Star = 90.0f;
			time3Star = 64.0f;
		}
		else if(levelName == "RoundHill") {
			time1Star = 150.0f;
			time2Star = 110.0f;
			time3Star = 77.0f;
		}
		else if(levelName == "RaceTrackWide") {
			time1Star = 160.0f;
			time2Star = 115.0f;
			time3Star = 95.0f;
		}
		else if(levelName == "Rally") {
			time1Star = 170.0f;
			time2Star = 115.0f;
			time3Star = 100.0f;
		}	
		else if(levelName == "RaceTrack_Narrow") {
			time1Star = 180.0f;
			time2Star = 125.0f;
			time3Star = 115.0f;
		}		
		else if(levelName == "CheckPointsTest") {
			time1Star = 15.0f;
			time2Star = 10.0f;
			time3Star = 5.0f;
		}
		
		// Requirements for stars in endless mode are distance travelled
		else if(levelName == "Endless_Straight3LaneFreeway") {
			time1Star = 200.0f;
			time2Star = 8500.0f;
			time3Star = 14000.0f;
		}
		else if(levelName == "Endless_Straight_2LaneFreeway_2WayTraffic") {
			time1Star = 400.0f;
			time2Star = 8500.0f;
			time3Star = 14000.0f;
		}
		else if(levelName == "Endless_Straight_1LaneFreeWay_2WayTraffic") {
			time1Star = 600.0f;
			time2Star = 8500.0f;
			time3Star = 14000.0f;
		}		
	}
	
	//***************************************** public static int GetStarsRequiredToUnlock(string levelName) *****************************************
	
	public static int GetStarsRequiredToUnlock(string levelName) {
		// Levels not listed here need 0 stars, so they are always unlocked.
		if(levelName == "Endless_Straight3LaneFreeway") {
			return 0;
		}	
		if(levelName == "Endless_Straight_2LaneFreeway_2WayTraffic") {
			return 1;
		}	
		if(levelName == "Endless_Straight_1LaneFreeWay_2WayTraffic") {
			return 2;
		}			
		
		// Race
		if(levelName == "Tutorial_City") {
			return 0;
		}
		if(levelName == "RaceTrackWide") {
			return 1;
		}
		if(levelName == "RoundHill") {
			return 2;
		}
		if(levelName == "Rally") {
			return 3;
		}
		if(levelName == "RaceTrack_Narrow") {
			return 4;
		}		
		else if(levelName == "CheckPointsTest") {
			return 7;
		}
		
		return 0;
	}	
}
