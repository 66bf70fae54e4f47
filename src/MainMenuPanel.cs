/// <summary>
/// Main menu screens to switch between: main, garage and tracks.
/// </summary>
public enum MainMenuPanel
{
	main,
	garage,
	tracks
}
