/// <summary>
/// Seven game states, running from Loading through Menu and Action to LevelEnd.
/// </summary>
public enum GameState {
	Loading,
	Menu,
	Action,
	Pause,
	Dialog,
	HighScore,
	LevelEnd
}
