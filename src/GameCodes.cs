// The int codes held in GameGlobals.gameType, levelState and inputMode.
public static class GameTypes {
	public const int GAMETYPE_TIMETRIAL		= 0;
	public const int GAMETYPE_ENDLESS		= 1;
	public const int GAMETYPE_CUSTOM		= 2;
	public const int GAMETYPE_MULTIPLAYER	= 3;
}

public static class GameGlobalsLevelState {
	public const int INGAME		= 1;
	public const int FINISHED	= 2;
}

public static class InputMode {
	public const int KEYBOARD	= 0; // steer/keys
	public const int TILT		= 1;
	public const int TOUCH		= 2;
}
