/// <summary>
/// Screens of the main menu; NetworkManager sets MenuMain.curMenu to TryConnect while joining and
/// back to Multiplayer when joining stops or fails.
/// </summary>
public enum MainMenu
{
    Menu,
    Options,
    Multiplayer,
    Language,
    TryConnect,
}
