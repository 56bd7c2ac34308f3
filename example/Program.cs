using System;
using UnityEngine;

// Plays the engine host's part: registers the scenes, loads the first and runs frames on the typed commands.
public static class Program {
	public static void Main() {
		Scenes.RegisterAll();
		EngineHost.LoadScene("PreIntro");
		Console.WriteLine("Commands: press/hold/release <key>, click <button>, type <input> <text>, wait <seconds>, show, quit (README lists the rest)");
		string line;
		while((line = Console.ReadLine()) != null) {
			if(!Host.Execute(line)) {
				break;
			}
		}
		PlayerPrefs.Save();
	}
}
