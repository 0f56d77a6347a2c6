// The menu and lobby scenes, built in code as their scene files would hold them.
using Fusion;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static UnityPlayer;

/// <summary>
/// Builds the menu and lobby scenes (build indices 0–4) and the client controller shared by the
/// main menu and the lobby room.
/// </summary>
public static class MenuScenes
{
    public static void Register()
    {
        SceneManager.RegisterScene("menuScreen", 0, MenuScreen);
        SceneManager.RegisterScene("lobbyMenu", 1, LobbyMenu);
        SceneManager.RegisterScene("lobbySetting", 2, LobbySetting);
        SceneManager.RegisterScene("lobbyJoinRoom", 3, LobbyJoinRoom);
        SceneManager.RegisterScene("lobbyRoom", 4, LobbyRoom);
    }

    // The FusionClientController prefab: its runner prefab provides input (FusionClientInputs).
    public static FusionClientController FusionClient(GameObject client)
    {
        // The runner node is made a prefab before its components are added. The controller
        // receives that prefab's NetworkRunner, not a live runner.
        GameObject runner = PlayerLoop.AsPrefab(Node("PlayerRunner"));
        runner.AddComponent<NetworkRunner>();
        runner.AddComponent<FusionClientInputs>();
        // The caller supplies the client object: the main menu passes a prefab node, and the lobby
        // room passes a live root.
        return Set(client.AddComponent<FusionClientController>(), "playerRunnerPrefab", runner.GetComponent<NetworkRunner>());
    }

    private static void MenuScreen()
    {
        // LobbyRepository and MongoMapApi share one Services object, activated before the menu
        // canvas.
        GameObject services = Root("Services");
        services.AddComponent<LobbyRepository>();
        services.AddComponent<MongoMapApi>();
        services.SetActive(true);

        GameObject canvas = Root("Canvas");
        MainMenuController menu = canvas.AddComponent<MainMenuController>();
        Set(menu, "playerNameField", Add<TMP_InputField>("PlayerNameField", canvas.transform));
        // The controller is given to the menu as a prefab GameObject, not created in the scene.
        Set(menu, "fusionClientControllerPrefab", FusionClient(PlayerLoop.AsPrefab(Node("FusionClientController"))).gameObject);
        Button("EnterLobby", canvas.transform, menu.EnterLobby);
        Button("CustomizeMap", canvas.transform, menu.CustomizeMap);
        Button("QuickStart", canvas.transform, menu.QuickStart);
        Button("Quit", canvas.transform, menu.QuitGame);
        canvas.SetActive(true);
    }

    private static void LobbyMenu()
    {
        GameObject canvas = Root("Canvas");
        LobbyMenuController menu = canvas.AddComponent<LobbyMenuController>();
        Button("Host", canvas.transform, menu.OnHostButtonClicked);
        Button("Join", canvas.transform, menu.OnJoinButtonClicked);
        Button("Back", canvas.transform, menu.OnBackButtonClicked);
        canvas.SetActive(true);
    }

    private static void LobbySetting()
    {
        GameObject canvas = Root("Canvas");
        LobbySettingController settings = canvas.AddComponent<LobbySettingController>();
        // The back and host buttons get no listener here; only the controller's fields point at
        // them.
        Set(settings, "backButton", Button("Back", canvas.transform));
        Button host = Button("HostLobby", canvas.transform);
        Set(settings, "hostButton", host);
        Set(settings, "hostButtonText", host.GetComponentInChildren<TextMeshProUGUI>(true));
        // Ranges: 2–4 players, 1–10 rounds, 30–120 for the turn time limit. Unlike the grid maker
        // sliders, these are not set to whole numbers.
        Set(settings, "maxPlayerSlider", Slider("MaxPlayers", canvas.transform, 2, 4));
        Set(settings, "maxRoundSlider", Slider("MaxRounds", canvas.transform, 1, 10));
        Set(settings, "maxTimelimitSlider", Slider("TurnTimeLimit", canvas.transform, 30, 120));
        Set(settings, "selectedMapLabel", Text("SelectedMap", canvas.transform));
        GameObject tile = Node("MapTile");
        MapListTileController tileController = tile.AddComponent<MapListTileController>();
        Set(tileController, "mapName", Text("MapTileName", tile.transform));
        Set(tileController, "mapSize", Text("MapTileSize", tile.transform));
        // Clicking the tile's own Button calls its controller's onClick.
        tile.AddComponent<Button>().onClick.AddListener(tileController.onClick);
        PlayerLoop.AsPrefab(tile);
        Set(settings, "mapListTileControllerPrefab", tileController);
        GameObject list = new GameObject("MapList", typeof(RectTransform));
        list.transform.SetParent(canvas.transform);
        // With only "MapTile" in names, each tile's first button becomes "MapTile" plus the text
        // of its MapTileName label. For example, "Big Arena" becomes MapTileBigArena.
        Set(list.AddComponent<MapTileNames>(), "names", new[] { "MapTile" });
        Set(settings, "mapListContent", list.transform);
        // The "Maps" button fills the list by calling GenerateMapListContent.
        Button("Maps", canvas.transform, settings.GenerateMapListContent);
        canvas.SetActive(true);
    }

    private static void LobbyJoinRoom()
    {
        GameObject canvas = Root("Canvas");
        LobbyJoinRoomController join = canvas.AddComponent<LobbyJoinRoomController>();
        Set(join, "lobbyCodeField", Add<TMP_InputField>("LobbyCodeField", canvas.transform));
        Button("Join", canvas.transform, join.OnJoinButtonClicked);
        Button("Back", canvas.transform, join.OnBackButtonClicked);
        canvas.SetActive(true);
    }

    private static void LobbyRoom()
    {
        GameObject canvas = Root("Canvas");
        LobbyRoomController room = canvas.AddComponent<LobbyRoomController>();
        // Players and spectators each get a parent node and a template prefab for their cards.
        Set(room, "playerCardParent", Node("Players", canvas.transform).transform);
        GameObject playerCard = Node("PlayerCard");
        Set(playerCard.AddComponent<PlayerCardController>(), "playerNameLabel", Text("PlayerName", playerCard.transform));
        PlayerLoop.AsPrefab(playerCard);
        Set(room, "playerCardController", playerCard.GetComponent<PlayerCardController>());
        Set(room, "spectatorCardParent", Node("Spectators", canvas.transform).transform);
        GameObject spectatorCard = Node("SpectatorCard");
        Set(spectatorCard.AddComponent<NameLabelController>(), "nameLabel", Text("SpectatorName", spectatorCard.transform));
        PlayerLoop.AsPrefab(spectatorCard);
        Set(room, "spectatorCardController", spectatorCard.GetComponent<NameLabelController>());
        Set(room, "settingsButton", Button("Settings", canvas.transform));
        Set(room, "leaveLobbyButton", Button("Leave", canvas.transform));
        Button ready = Button("Ready", canvas.transform);
        Set(room, "readyCheckbutton", ready);
        Set(room, "readyCheckButtonImage", ready.gameObject.AddComponent<Image>());
        Set(room, "startGameButton", Button("Start", canvas.transform));
        Set(room, "gameCode", Text("LobbyCode", canvas.transform));
        GameObject client = Root("FusionClientController");
        // Room and client controller reference each other: the client's lobbyRoomController is the
        // room, and the room's fusionClientController is the client.
        Set(room, "fusionClientController", Set(FusionClient(client), "lobbyRoomController", room));
        // The client is activated before the canvas.
        client.SetActive(true);
        canvas.SetActive(true);
    }

    /// <summary>
    /// Sets only the bounds; callers choose the whole-number mode and the starting value.
    /// </summary>
    public static Slider Slider(string name, Transform parent, float min, float max)
    {
        Slider slider = Add<Slider>(name, parent);
        slider.minValue = min;
        slider.maxValue = max;
        return slider;
    }
}
