/// <summary>
/// The menu scenes, by the name they are registered under.
/// </summary>
public enum Scenes
{
    menuScreen,
    lobbyMenu,
    lobbySetting,
    lobbyJoinRoom,
    lobbyRoom,
    gridMaker
}
