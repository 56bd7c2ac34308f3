using UnityEngine;

public static class Cars
{
	/// <summary>
	/// Compared against GetNumberOfCarsUnlocked, which checks the five unlockable cars' keys.
	/// </summary>
	private static int numberOfUnlockableCars = 5; // Remember to increase total number if adding a new car!
	
	/// <summary>
	/// Unknown object names return "Not found: " plus the input rather than null, so callers always
	/// get a string.
	/// </summary>
	public static string GameObjectToCarName(string gameObject)
	{
		string carName = "Not found: "+gameObject;
		
		if (gameObject == "EDY_MiniCooper" )
		{
			carName = "MAXI";
		}
		else if (gameObject == "EDY_Car60_ClassicMuscles")
		{
			carName = "BEAST";
		}
		else if (gameObject == "EDY_Standard")
		{
			carName = "STOOGE";
		}
		else if (gameObject == "EDY_SuperCar_MCP1")
		{
			carName = "THE WIDOWMAKER";
		}
		else if (gameObject == "EDY_Preza")
		{
			carName = "PREZA";
		}
		else if (gameObject == "EDY_Porsche")
		{
			carName = "PORSH";
		}
		
		return carName;
	}
	
	
	// Checks PlayerPrefs to find out how many cars the player has unlocked
	public static int GetNumberOfCarsUnlocked()
	{
		// Counts only key presence; the stored value is never read. STOOGE has no key checked
		// here.
		int numberOfUnlockedCars = 0;
		
		if (PlayerPrefs.HasKey("MAXI_unlocked"))
		{
			numberOfUnlockedCars++;
		}
		if (PlayerPrefs.HasKey("BEAST_unlocked"))
		{
			numberOfUnlockedCars++;
		}
		if (PlayerPrefs.HasKey("THE WIDOWMAKER_unlocked"))
		{
			numberOfUnlockedCars++;
		}
		if (PlayerPrefs.HasKey("PREZA_unlocked"))
		{
			numberOfUnlockedCars++;
		}
		if (PlayerPrefs.HasKey("PORSH_unlocked"))
		{
			numberOfUnlockedCars++;
		}
		
		return numberOfUnlockedCars;
	}
	
	/// <summary>
	/// Unknown names log an error and return "Not found"; the two mappings must be kept in step by
	/// hand.
	/// </summary>
	public static string FriendlyCarNameToObjectName(string friendlyCarName)
	{
		string returnString = "Not found";
		
		if (friendlyCarName == "MAXI")
		{
			returnString = "EDY_MiniCooper";
		}
		else if (friendlyCarName == "BEAST")
		{
			returnString = "EDY_Car60_ClassicMuscles";
		}
		else if (friendlyCarName == "STOOGE")
		{
			returnString = "EDY_Standard";
		}
		else if (friendlyCarName == "THE WIDOWMAKER")
		{
			returnString = "EDY_SuperCar_MCP1";
		}
		else if (friendlyCarName == "PREZA")
		{
			returnString = "EDY_Preza";
		}
		else if (friendlyCarName == "PORSH")
		{
			returnString = "EDY_Porsche";
		}
		else
		{
			Utils.DebugLogError("Cannot find car object name based on friendly name: " + friendlyCarName);
		}
		
		return returnString;
	}
	
	public static int GetCarUnlockCost(string friendlyCarName)
	{
		// Any name not listed, including STOOGE, costs 10000.
		int returnCost = 10000;
		
		if (friendlyCarName == "MAXI")
		{
			returnCost = 100;
		}
		else if (friendlyCarName == "BEAST")
		{
			returnCost = 200;
		}
		else if (friendlyCarName == "PREZA")
		{
			returnCost = 300;
		}
		else if (friendlyCarName == "PORSH")
		{
			returnCost = 400;
		}
		else if (friendlyCarName == "THE WIDOWMAKER")
		{
			returnCost = 500;
		}
		
		return returnCost;
	}
	
	// Returns the number of cars the user need to unlock in order to have a full collection. Cars already unlocked are not included
	public static int GetNumberOfCarsUnlocksLeft()
	{
		// Example: 5 unlockable minus 2 unlocked gives 3.
		return numberOfUnlockableCars - GetNumberOfCarsUnlocked();
	}
}
