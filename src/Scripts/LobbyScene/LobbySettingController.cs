using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Settings screen that either creates a lobby or edits the game metadata of the one already
/// joined.
/// </summary>
public class LobbySettingController : MonoBehaviour
{
    [SerializeField] private Button backButton;
    [SerializeField] private Button hostButton;
    [SerializeField] private TextMeshProUGUI hostButtonText;

    [SerializeField] private Slider maxPlayerSlider;
    [SerializeField] private Slider maxRoundSlider;
    [SerializeField] private Slider maxTimelimitSlider;

    [SerializeField] private TextMeshProUGUI selectedMapLabel;

    [SerializeField] private MapListTileController mapListTileControllerPrefab;
    [SerializeField] private Transform mapListContent;
    private List<Map> listMaps;
    private Map selectedMap;

    private string savedMapId;

    // Start is called before the first frame update
    void Start()
    {
        backButton.onClick.AddListener(OnBackButtonClicked);
        hostButton.onClick.AddListener(OnHostButtonClicked);

        // if the lobby already exists, load metadata from the lobby repo and hide the back button
        if (LocalLobbyRepository.shared.LobbyExists()) {
            LoadGameMetadata();
            hostButtonText.text = "Back to Lobby";
            backButton.gameObject.SetActive(false);
        } else {
            // load metadata from playerprefs
            LoadGameMetadataFromPlayerPrefs();
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Lobby creation or update is awaited before saving and switching scenes, so the lobby room
    /// scene starts with the lobby already set.
    /// </summary>
    private async void OnHostButtonClicked() {
        // either we are transitioning to lobby existing scene or creating new lobby
        // both processes starts by saving the game metadata, either as a data member for the active game,
        // or within PlayerPrefs to remember settings for next time

        if (LocalLobbyRepository.shared.LobbyExists()) { // update
            // Value order must match the key order in UpdateAllGameMetadata: max players, rounds,
            // time per turn, map. The int casts drop any fraction.
            await LocalLobbyRepository.shared.UpdateAllGameMetadata(new String[] {
                ((int)maxPlayerSlider.value).ToString(), ((int)maxRoundSlider.value).ToString(),
                ((int)maxTimelimitSlider.value).ToString(), "DummyMap"
            });
        } else { // create new
            LobbyObject lobbyObject = new LobbyObject((int)maxPlayerSlider.value, (int)maxRoundSlider.value, (int)maxTimelimitSlider.value,
                "DummyMap", "Lobby Name", "No", ""
            );
            await LocalLobbyRepository.shared.CreateLobby(lobbyObject);
        }

        SaveGameMetadata();
        SceneUtil.SwitchToScene(Scenes.lobbyRoom);
    }

    /// <summary>
    /// Writes GameMetadata for the current game and PlayerPrefs as defaults for the next time no
    /// lobby exists.
    /// </summary>
    private void SaveGameMetadata() {
        GameMetadata.maxPlayers = (int)maxPlayerSlider.value;
        GameMetadata.maxRound = (int)maxRoundSlider.value;
        GameMetadata.turnTimeLimit = (int)maxTimelimitSlider.value;
        GameMetadata.mapId = "DummyMap";

        
        PlayerPrefs.SetInt(PlayerPrefsKeys.LobbyMaxPlayerDefault, (int)maxPlayerSlider.value);
        PlayerPrefs.SetInt(PlayerPrefsKeys.LobbyMaxRoundDefault, (int)maxRoundSlider.value);
        PlayerPrefs.SetInt(PlayerPrefsKeys.LobbyTurnTimeLimitDefault, (int)maxTimelimitSlider.value);

        // save map id in player pref 

        PlayerPrefs.SetString(PlayerPrefsKeys.MapIdDefault, "DummyMap");
    }

    private void LoadGameMetadata() {
        
        // load metadata and set sliders
        maxPlayerSlider.value = GameMetadata.maxPlayers;
        maxRoundSlider.value = GameMetadata.maxRound;
        maxTimelimitSlider.value = GameMetadata.turnTimeLimit;

        // remember current map
        savedMapId = GameMetadata.mapId;
    }

    private void LoadGameMetadataFromPlayerPrefs() {
        // A missing key gives 0, which the slider clamps to its minimum.
        maxPlayerSlider.value = PlayerPrefs.GetInt(PlayerPrefsKeys.LobbyMaxPlayerDefault);
        maxRoundSlider.value = PlayerPrefs.GetInt(PlayerPrefsKeys.LobbyMaxRoundDefault);
        maxTimelimitSlider.value = PlayerPrefs.GetInt(PlayerPrefsKeys.LobbyTurnTimeLimitDefault);

        // remember current map
        savedMapId = PlayerPrefs.GetString(PlayerPrefsKeys.MapIdDefault);
    }

    private void OnBackButtonClicked() {
        SceneUtil.SwitchToScene(Scenes.lobbyMenu);
    }

    /// <summary>
    /// Rebuilds the tiles from MongoMapApi on each call, so earlier tiles are removed first.
    /// </summary>
    public void GenerateMapListContent() {
        // load maps from MOnGO DEV
        listMaps = MongoMapApi.Instance.GetMaps();


        // delete previously spawned items, stored in gamemapcontent
        foreach(Transform child in mapListContent) {
            // Destroy takes effect at the end of the frame, so old tiles are still children during
            // the rest of this frame.
            Destroy(child.gameObject);
        }

        // generate the prefabs as childern
        for (int i=0; i<listMaps.Count; ++i) {
            // instantiate
            var mapTileInstance = Instantiate(mapListTileControllerPrefab, mapListContent);
            // send data
            mapTileInstance.SetMap(listMaps[i]);
            // register callback
            mapTileInstance.OnClick += MapListTileController_OnClick;
        }
        
        RectTransform rectTransform = mapListContent.GetComponent<RectTransform>();
        // Height is 125 per tile plus 75; for example, 4 maps give 575.
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, listMaps.Count*125 + 75);

        // highlight selection
        if (listMaps.Count < 1) { // no maps error :(
            Debug.LogError("No maps succesfully loaded from MongoDB, perhaps something wrong with the DB load");
            return;
        }
        // With no saved id the first map is selected, and a saved id not in the list also falls
        // back to the first map.
        if (savedMapId == null) { 
            HighlightMapSelection(0);
        }
        else { 
            for (int i=0; i<listMaps.Count; ++i) { // find the saved map in loaded list and set as current
                if (listMaps[i].Id.ToString() == savedMapId) {
                    HighlightMapSelection(i);
                    return;
                }
                
            }
            HighlightMapSelection(0); // default to first element
        }

    }

    /// <summary>
    /// index must be valid; callers reach this only after checking that the list is not empty.
    /// </summary>
    private void HighlightMapSelection(int index) {
        selectedMap = listMaps[index];
        SetSelectedMapLabel(listMaps[index].MapName);
    }

    /// <summary>
    /// A tile click replaces the selection, and any exception here is swallowed.
    /// </summary>
    private void MapListTileController_OnClick(object sender, Map e)
    {
        try {
            selectedMap = e;
            SetSelectedMapLabel(e.MapName);
        }
        catch (Exception) {

        }
    }

    private void SetSelectedMapLabel(string mapName) {
        selectedMapLabel.text = "Selected: " + mapName;
    }
}
