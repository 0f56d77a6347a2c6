/*
 * Main menu actions: loads a saved name into the input field, stores the chosen or a random name
 * before opening the lobby menu, and QuickStart creates a lobby with fixed settings and then hosts
 * a Fusion session.
 */
using UnityEngine;
using TMPro;

public class MainMenuController : MonoBehaviour
{
    [SerializeField]
    private TMP_InputField playerNameField;

    [SerializeField]
    private GameObject fusionClientControllerPrefab;

    // Start is called before the first frame update
    void Start()
    {
        playerNameField.text = PlayerPrefs.GetString(PlayerObjectDataKey.name, string.Empty);
    }

    public void CustomizeMap()
    {
        SceneUtil.SwitchToScene(Scenes.gridMaker);
    }

    public void EnterLobby()
    {
        //If there was a name in the name field
        string pName;
        if(!string.IsNullOrWhiteSpace(playerNameField.text)) 
        {
            pName = playerNameField.text;
            PlayerPrefs.SetString(PlayerPrefsKeys.PlayerNameDefafult, playerNameField.text);
        } else
        {
            // A blank name gets a random suffix from 10 to 996, since integer Random.Range
            // excludes the upper bound.
            pName = "Welbevex" + Random.Range(10, 997).ToString(); 
        }

        Debug.Assert(!string.IsNullOrWhiteSpace(pName), "Menu Debug Assert: Player Name string is empty.");

        PlayerInformation.PlayerName = pName;
        SceneUtil.SwitchToScene(Scenes.lobbyMenu);
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    public async void QuickStart()
    {
        // Four players, four rounds, 60 per turn and ready status "No".
        LobbyObject lobbyObject = new LobbyObject(4,4,60,"DummyMap","Lobby Name","No", "");

        PlayerInformation.PlayerName = "QuickstartName";

        // Awaited so the lobby exists before HostSession checks IsHost.
        await LocalLobbyRepository.shared.CreateLobby(lobbyObject); //Joining lobby as host is done in LocalLobbyRepository

        FusionClientController fcc = Instantiate(fusionClientControllerPrefab).GetComponent<FusionClientController>();
        fcc.HostSession();
    }
}
