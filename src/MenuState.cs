/// <summary>
/// Indexes into Menu.menus.
/// </summary>
public enum MenuState {
	Home = 0,
	Pause
}
