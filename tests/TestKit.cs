using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A fresh engine, PlayerPrefs file and scene set for each test, and the example's commands with their output.
public static class TestKit {
	public static readonly List<string> output = new List<string>();

	public static void Fresh() {
		EngineHost.Reset();
		PlayerPrefs.filePath = Path.Combine(Path.GetTempPath(), "prefs-" + System.Guid.NewGuid() + ".txt");
		Application.platform = RuntimePlatform.LinuxPlayer;
		Application.dataPath = Path.GetTempPath();
		output.Clear();
		Host.output = output.Add;
		Scenes.RegisterAll();
	}

	// A new run of the app: PlayerPrefs kept, the engine and scenes fresh.
	public static void Restart() {
		PlayerPrefs.Save();
		EngineHost.Reset();
		Scenes.RegisterAll();
	}

	// Runs the commands, then "show"; returns all they printed as one text.
	public static string Show(params string[] lines) {
		return string.Join("\n", Play(lines.Concat(new[] { "show" }).ToArray()));
	}

	// Runs each command as typed at the example's start; returns what they printed.
	public static List<string> Play(params string[] lines) {
		output.Clear();
		foreach(string line in lines) {
			Host.Execute(line);
		}
		return new List<string>(output);
	}
}
