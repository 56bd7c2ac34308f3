/*
 * Shared static helpers for a Unity game: a fixed color palette, debug logging gated by
 * GameGlobals.isDebugEnabled, conversion of colors to and from an "r=..,g=..,b=.." text form and
 * from hex, a check of the stored player ID against a fixed list, and a random name pick.
 * ConverToStringColorFormat and ConverFromStringColorFormat form a round trip, and both use the
 * invariant culture so a saved string reads back the same under any locale.
 */
using UnityEngine;
using System;

public static class Utils
{
	/// <summary>
	/// Each channel is a hex byte divided by 255f to map it into Unity's 0–1 float range, so 0xFE
	/// becomes about 0.996.
	/// </summary>
	public static Color[] distinctColors = new Color[]{
		//ROT #FE2712
		new Color(0xFE/255f, 0x27/255f, 0x12/255f), 
		//GRÜN #66B032
		new Color(0x66/255f, 0xB0/255f, 0x32/255f), 
		//BLAU #0247FE
		new Color(0x02/255f, 0x47/255f, 0xFE/255f),
		//ORANGE #FB9902
		new Color(0xFB/255f, 0x99/255f, 0x02/255f),
		//VIOLETT #8601AF
		new Color(0x86/255f, 0x01/255f, 0xAF/255f),
		//GELB #FEFE33
		new Color(0xFE/255f, 0xFE/255f, 0x33/255f),
		//GELB #FEFE33
		new Color(0xFE/255f, 0xFE/255f, 0x33/255f),
		//ORANGE #FD5308
		new Color(0xFD/255f, 0x53/255f, 0x08/255f),
		//TÜRKIS #0392CE
		new Color(0x03/255f, 0x92/255f, 0xCE/255f),
		//GELBGRÜN #D0EA2B
		new Color(0xD0/255f, 0xEA/255f, 0x2B/255f),
		//VIOLETT #A7194B
		new Color(0xA7/255f, 0x19/255f, 0x4B/255f),
		//VIOLETT #3D01A4
		new Color(0x3D/255f, 0x01/255f, 0xA4/255f),
		//ORANGE #FABC02
		new Color(0xFA/255f, 0xBC/255f, 0x02/255f)
	};
										
	/// <summary>
	/// When debug is off, messages are dropped entirely, so calls made through DebugLogError are
	/// silent in that case too.
	/// </summary>
	public static void DebugLog(string log)
	{
        if (GameGlobals.isDebugEnabled == true)
        {
            Debug.Log(log);
        }
	}
	public static void DebugLogError(string log)
	{
        if (GameGlobals.isDebugEnabled == true)
        {
            Debug.LogError(log);
        }
	}
	public static string ConverToStringColorFormat(Color color)
	{
		//"r=1,g=1,b=1"; returns white	
		System.Globalization.CultureInfo invariant = System.Globalization.CultureInfo.InvariantCulture;
		// Alpha is not written, and the reader always restores it as 1.
		string colorSetting = "r=" + color.r.ToString(invariant) + ",g=" + color.g.ToString(invariant) + ",b=" + color.b.ToString(invariant);
		return colorSetting;
	}
	public static Color ConverFromStringColorFormat(string colorString)
	{
		if(colorString.Length == 0)
		{
			DebugLog("ConverFromStringColorFormat failed: colorString zero");
			return Color.black;	
		}

		// Splitting on commas gives pieces such as "r=0.5". Pieces are read by position, not by
		// their label, so "g=1,r=0,b=0" yields red 1. Pieces after the third are ignored.
		string[] inputValues = colorString.Split(',');				
		if(inputValues.Length < 3)
		{
			DebugLog("ConverFromStringColorFormat failed: wrong input format used?");
			return Color.black;	
		}		
		string[] tempR = inputValues[0].Split('=');	
		string[] tempG = inputValues[1].Split('=');	
		string[] tempB = inputValues[2].Split('=');
		
		float valueR = 0;
		float valueG = 0;
		float valueB = 0;
		
		// A piece without '=' or with bad number text throws inside this block. Channels parsed
		// before the failure keep their values and the rest stay 0, so the caller gets a partly
		// black color instead of an exception.
		try
		{
			valueR = System.Convert.ToSingle(tempR[1], System.Globalization.CultureInfo.InvariantCulture);
			valueG = System.Convert.ToSingle(tempG[1], System.Globalization.CultureInfo.InvariantCulture);
			valueB = System.Convert.ToSingle(tempB[1], System.Globalization.CultureInfo.InvariantCulture);
		}
		catch(System.Exception)
		{
			DebugLog("Color Parse FAILED!");
		}
		
		return new Color(valueR, valueG, valueB, 1f);
	}
	
	public static bool isTestDevice()
	{
		string ownID = PlayerPrefs.GetString("playerUniqueID");
		// Returns true only when the stored ID matches one of three fixed strings exactly.
		if(ownID == "f054fb3d013265608a9b21f68704ac2023749174")
		{
			return true;
		}
		else if(ownID == "c5c93fac816268bfd3694982ac64d748e445c2be")
		{
			return true;
		}
		else if(ownID == "9e2a51733441c44424e98bdcab3373a9550024da")
		{
			return true;
		}
		return false;
	}

	public static string CreateRandomName()
	{
		string[] fancyNames = new string[]{"Fred", "Lukas", "Linus", "Franca", "Eva", "Peter", "Maria", 
			"Dilek", "Fevzi", "Per", "Alex", "Jens","Jimmi", "Jimmy", "Bad driver", "Bad Santa", "Good Santa", "George", "Lucia",
			"Ronaldo", "Zlatan", "Zeynel", "Jackson", "Fast", "Turbo", "Squid", "Squirrel", "Liam", "Lucas", "Rocker", 
			"Smithers", "Prost", "Michael", "Schumacher", "Svennis", "Mario", "Andretti", "Cristiano Ronaldo", "Lionel Messi", "Messi", 
		    "Ronaldo", "Neymar", "Robin van Persie", "Wayne Rooney", "Andres Iniesta", "Zlatan", "Ibra", "Sam", "Sammy", "Samuel",
			"Bud", "Bud Light", "Lightning McQueen", "McQueen", "Lightning", "Mack", "Chuck", "Harv", "The King", "King", "I rule",
			"Tex Dinoco", "Chick Hicks", "Hicks", "Mater", "Sally", "Doc", "Sheriff", "Luigi", "Guido", "Ramone", "Flo", "Fillmore",
			"Sarge", "Lizzie", "Red", "Stanley", "Bessie", "Mia", "Finn McMissile", "Holley Shiftwell", "Theodorius", "Siddeley", 
			"Stephenson", "Leland Turbo", "Sir Axlerod", "Professor", "Ivan"};
		// The integer overload of Random.Range excludes its maximum, so the index stays within
		// 0..Length-1. Names listed twice, such as "Ronaldo", are twice as likely to be picked.
		return fancyNames[UnityEngine.Random.Range(0, fancyNames.Length)];
	}

	public static Color HexToColor(string hex)
	{
		// Input must start with six hex digits and no leading '#'. For example, "FE2712" gives
		// r=254, g=39, b=18, while a shorter string makes Substring throw.
		byte r = byte.Parse(hex.Substring(0,2), System.Globalization.NumberStyles.HexNumber);
		byte g = byte.Parse(hex.Substring(2,2), System.Globalization.NumberStyles.HexNumber);
		byte b = byte.Parse(hex.Substring(4,2), System.Globalization.NumberStyles.HexNumber);
		return new Color32(r,g,b, 255);
	}
}
