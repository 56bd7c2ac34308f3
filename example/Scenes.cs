using System;
using System.Collections.Generic;
using UnityEngine;
using static SceneKit;

// The scenes the scripts load, each built by a builder as its scene file would hold it.
public static partial class Scenes {
	// Commands that belong to the scenes' play, by their word.
	private static readonly Dictionary<string, Action<string>> commands = new Dictionary<string, Action<string>>();

	// The platform shell's side of OSCommunication, as the app around the game answers it on a device: a full screen ad is always
	// ready, and one shown counts as viewed and lets the menu music play again; the other events are logged. Joined once a run,
	// however often the scenes are registered.
	static Scenes() {
		OSCommunication.RequestFullScreenAd += (s, e) => OSCommunication.FullScreenAdAvailable();
		OSCommunication.ShowFullScreenAd += (s, e) => {
			Debug.Log("Shell: full screen ad shown and viewed");
			GameGlobals.isFullScreenViewed = true;
			GameGlobals.isMainMenuMusicPaused = false;
		};
		OSCommunication.ShowAds += (s, e) => Debug.Log("Shell: ShowAds");
		OSCommunication.HideAds += (s, e) => Debug.Log("Shell: HideAds");
		OSCommunication.ShowReview += (s, e) => Debug.Log("Shell: ShowReview");
		OSCommunication.RequestReview += (s, e) => Debug.Log("Shell: RequestReview");
		OSCommunication.ScheduleNotification += (s, e) => Debug.Log("Shell: ScheduleNotification");
	}

	public static void RegisterAll() {
		EngineHost.RegisterScene("PreIntro", PreIntro);
		EngineHost.RegisterScene("Intro", Intro);
		RegisterMenus();
		RegisterRace();
		RegisterEndless();
	}

	static partial void RegisterMenus();
	static partial void RegisterRace();
	static partial void RegisterEndless();

	// False when no scene knows the word.
	public static bool Command(string word, string arg) {
		Action<string> command;
		if(!commands.TryGetValue(word, out command)) {
			return false;
		}
		command(arg);
		return true;
	}

	private static void PreIntro() {
		GameObject setup = Root("Setup");
		setup.AddComponent<TrafficRace3DSetup>();
		setup.AddComponent<PreIntroHandler>();
	}

	// The intro animation's end calls OnAnimationComplete.
	private static void Intro() {
		GameObject gui = Root("UI Root (2D) - Intro");
		IntroGUIHandler intro = gui.AddComponent<IntroGUIHandler>();
		gui.AddComponent<DetectInputType>();
		Add<UIPanel>(gui, "IntroPanel");
		intro.Invoke("OnAnimationComplete", 2.0f);
	}
}
