/// <summary>
/// States of a play session, each pinned to an explicit number, from playing to menu.
/// </summary>
public enum GameplayState {
	playing = 0,
	ressurect = 1,
	died = 2,
	endSession = 3,
	restart = 4,
	menu = 5
}
