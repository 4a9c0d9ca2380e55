/// <summary>
/// Game events with explicit numbers, so each keeps its value if the list is reordered.
/// </summary>
public enum GameEvent {
	BoughtStarterPack = 0,
	SelectedCharacter = 1,
	UnlockedCharacter = 2
}
