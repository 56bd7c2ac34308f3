/*
 * Tracks three tiered achievements whose levels, 0 to 3, are stored in PlayerPrefs under the
 * achievement names. It also keeps counters for completed single player races and local records.
 * The check methods compare a counter against the thresholds and call AchivementCompleted for a
 * newly reached tier. AchivementCompleted queues an alert, saves the level, reloads all state and
 * records an analytics event through DDNA.Instance.
 */
using DeltaDNA;
using UnityEngine;

public static class Achievements
{

    /// <summary>
    /// Holds "name|level" strings for completed achievements. Nothing in this class removes them.
    /// </summary>
    public static BetterList<string> achivementsAlerts = new BetterList<string>();

    public static int numberOfSinglePlayerRacesCompleted = 0;
    public static int numberOfLocalRecordsSet = 0;

    public static int achivementLevel_DriverLicense = 0;
    public static int achivementLevel_WelcomeBack = 0;
    public static int achivementLevel_TimeBandit = 0;

    /// <summary>
    /// This equals the highest sum CountUnlockedAchivements can reach, with all three achievements
    /// at level 3.
    /// </summary>
    public static int numberOfTotalAchievements = 9;
    public static int numberOfUnlockedAchievements = 0;

    /// <summary>
    /// Load achievement levels...
    /// </summary>
    public static void LoadAchivements()
    {
        numberOfUnlockedAchievements = 0;

        // PlayerPrefs.GetInt returns 0 for missing keys, so a new player starts with every level
        // and counter at 0.
        achivementLevel_DriverLicense = PlayerPrefs.GetInt("Driver License");
        achivementLevel_WelcomeBack = PlayerPrefs.GetInt("Welcome Back");
        achivementLevel_TimeBandit = PlayerPrefs.GetInt("Time Bandit");

        numberOfUnlockedAchievements = CountUnlockedAchivements();

        numberOfSinglePlayerRacesCompleted = PlayerPrefs.GetInt("numberOfSinglePlayerRacesCompleted");
        numberOfLocalRecordsSet = PlayerPrefs.GetInt("numberOfLocalRecordsSet");
    }

    /// <summary>
    /// Sums the levels, so it counts reached tiers: levels 3, 1 and 0 give 4.
    /// </summary>
    public static int CountUnlockedAchivements()
    {
        int unlockCount = 0;
        unlockCount += achivementLevel_DriverLicense;
        unlockCount += achivementLevel_WelcomeBack;
        unlockCount += achivementLevel_TimeBandit;

        return unlockCount;
    }

    /// <summary>
    /// Save achievements...
    /// </summary>
    public static void AchivementCompleted(string achivementName, int level)
    {
        achivementsAlerts.Add(achivementName + "|" + level);

        PlayerPrefs.SetInt(achivementName, level);

        //Refresh... 
        LoadAchivements();

        //Track completed achivement in DDNA
        EventBuilder builder = new EventBuilder();
        // The event carries the name, the new level and the refreshed tier count.
        var event_builder = builder
            .AddParam("achievementName", achivementName)
            .AddParam("achievementLevel", level)
            .AddParam("achievementsTotalUnlocked", CountUnlockedAchivements());        

        DDNA.Instance.RecordEvent("achievementCustom", event_builder);
    }

    public static void CheckAchivementCompletedSinglePlayerRace()
    {
        // LoadAchivements must have run first; otherwise the count starts from 0 and overwrites
        // the saved total.
        numberOfSinglePlayerRacesCompleted++;
        // Saved before the checks: AchivementCompleted reloads this counter from PlayerPrefs.
        PlayerPrefs.SetInt("numberOfSinglePlayerRacesCompleted", numberOfSinglePlayerRacesCompleted);

        // Thresholds are checked from the highest down, and a level is awarded only when it
        // differs from the stored one, so each tier fires once.
        if (numberOfSinglePlayerRacesCompleted >= 50)
        {
            if (achivementLevel_DriverLicense != 3)
                AchivementCompleted("Driver License", 3);
        }
        else if (numberOfSinglePlayerRacesCompleted >= 10)
        {
            if (achivementLevel_DriverLicense != 2)
                AchivementCompleted("Driver License", 2);
        }
        else if (numberOfSinglePlayerRacesCompleted >= 1)
        {
            if (achivementLevel_DriverLicense != 1)
                AchivementCompleted("Driver License", 1);
        }
    }

    public static void CheckAchivementAnyRaceStart()
    {
        // numberOfTimesPlayed is read from PlayerPrefs and is never written in this class.
        Utils.DebugLog("Number of times played in CheckAchivementAnyRaceStart: " + PlayerPrefs.GetInt("numberOfTimesPlayed"));

        if (PlayerPrefs.GetInt("numberOfTimesPlayed") >= 50)
        {
            if (achivementLevel_WelcomeBack != 3)
                AchivementCompleted("Welcome Back", 3);
        }
        else if (PlayerPrefs.GetInt("numberOfTimesPlayed") >= 10)
        {
            if (achivementLevel_WelcomeBack != 2)
                AchivementCompleted("Welcome Back", 2);
        }
        else if (PlayerPrefs.GetInt("numberOfTimesPlayed") > 1) //To compensate for the PPE1 issue, we set this to  >1 play as it will give 1 extra bonus if player has played once during the PPE1 period since it was calculated as 2 plays.
        {
            if (achivementLevel_WelcomeBack != 1)
                AchivementCompleted("Welcome Back", 1);
        }
    }

    public static void OnLocalNewRecord()
    {
        numberOfLocalRecordsSet++;
        // Saved before the checks: AchivementCompleted reloads this counter from PlayerPrefs.
        PlayerPrefs.SetInt("numberOfLocalRecordsSet", numberOfLocalRecordsSet);

        // Levels are reached at 1, 15 and 30 local records.
        if (numberOfLocalRecordsSet >= 30)
        {
            if (achivementLevel_TimeBandit != 3)
                AchivementCompleted("Time Bandit", 3);
        }
        else if (numberOfLocalRecordsSet >= 15)
        {
            if (achivementLevel_TimeBandit != 2)
                AchivementCompleted("Time Bandit", 2);
        }
        else if (numberOfLocalRecordsSet >= 1)
        {
            if (achivementLevel_TimeBandit != 1)
                AchivementCompleted("Time Bandit", 1);
        }
    }
}
