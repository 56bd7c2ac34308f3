// The int codes held in GameGlobals.gameType, levelState and inputMode.
public static class GameTypes { public const int GAMETYPE_TIMETRIAL = 0, GAMETYPE_ENDLESS = 1, GAMETYPE_CUSTOM = 2, GAMETYPE_MULTIPLAYER = 3; }
public static class GameGlobalsLevelState { public const int INGAME = 1, FINISHED = 2; }
public static class InputMode { public const int KEYBOARD = 0, TILT = 1, TOUCH = 2; }
