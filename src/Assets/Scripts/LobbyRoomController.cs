/*
 * Drives the lobby room screen. On Start it shows the lobby code, draws a card per user, wires the
 * buttons and subscribes to the lobby repository's heartbeat and disaster events. Each heartbeat
 * does one of three things: it sends a non-host into the host's Fusion session, returns to the
 * menu when the lobby is gone, or rebuilds the cards when the user count or id list has changed.
 * The cached usersInLobby and userIds are what that comparison checks against. The handlers that
 * switch scene call CleanUpEvents first.
 */
using System.Collections.Generic;
using Unity.Services.Lobbies.Models;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Threading.Tasks;

public class LobbyRoomController : MonoBehaviour
{
    // Lists and label to store each of the players as they pop up in game lobby
    [SerializeField]
    private Transform playerCardParent;
    [SerializeField]
    private PlayerCardController playerCardController;
    [SerializeField]
    private Transform spectatorCardParent;
    [SerializeField]
    private NameLabelController spectatorCardController;
    [SerializeField]
    private Button settingsButton;
    [SerializeField]
    private Button leaveLobbyButton;
    [SerializeField]
    private Button readyCheckbutton;
    [SerializeField]
    private Image readyCheckButtonImage;
    [SerializeField]
    private Button startGameButton;
    [SerializeField]
    private FusionClientController fusionClientController;
    [SerializeField]
    private TextMeshProUGUI gameCode;
    /// <summary>
    /// Local copy of this player's ready flag. The toggle flips it, and the button color mirrors
    /// it.
    /// </summary>
    private bool readyStatus;
    /// <summary>
    /// Together with userIds, this is the snapshot from the last complete refresh, compared on each
    /// heartbeat to detect joins, leaves or swaps.
    /// </summary>
    private int usersInLobby = 0;
    private List<string> userIds = new List<string>();

    void Start()
    {
        SetLobbyCodeLabel(LocalLobbyRepository.shared.GetLobbyCode());
        usersInLobby = LocalLobbyRepository.shared.GetUserCountInLobby();
        userIds = LocalLobbyRepository.shared.GetUserIdsInLobby();
        RefreshPlayers();

        leaveLobbyButton.onClick.AddListener(OnLeaveLobbyButtonClicked);

        SetReadyLocalState(LocalLobbyRepository.shared.IsSelfReady());
        readyCheckbutton.onClick.AddListener(OnClick_ToggleReadyStatus);

        // Non-hosts get a disabled settings button with no listener, so only the host can open
        // lobby settings.
        if (!LocalLobbyRepository.shared.IsHost()) {
            settingsButton.enabled = false;
        }
        else {
            settingsButton.onClick.AddListener(OnSettingButtonClicked);
        }

        startGameButton.onClick.AddListener(fusionClientController.HostSession);

        LobbyRepository.Instance.LobbyUpdate_Start();
        LobbyRepository.Instance.OnHeartbeatUpdate += OnHeartbeatUpdate_TestLobby;
        LobbyRepository.Instance.OnDisaster += OnDisaster_TestLobby;
    }

    private async void OnClick_ToggleReadyStatus()
    {
        await SetReadyStatus(!readyStatus);
    }


    /// <summary>
    /// The local flag and color change only after the shared lobby update completes. If that await
    /// throws, the old state is kept.
    /// </summary>
    private async Task SetReadyStatus(bool newStatus) {
        await LocalLobbyRepository.shared.UpdatePlayerReadyStatus(newStatus ? "Ready" : "No");
        SetReadyLocalState(newStatus);
    }

    private void SetReadyLocalState(bool state) {
        readyStatus = state;
        readyCheckButtonImage.color = state ? new Color(0f, 255f, 0f) : new Color(255f, 0f, 0f);
    }

    void OnDisaster_TestLobby(object sender, System.EventArgs e)
    {
        CleanUpEvents();
        SceneUtil.SwitchToScene(Scenes.menuScreen);
    }

    void OnHeartbeatUpdate_TestLobby(object sender, Lobby e) {
        // When the fusion session is started by the host, then join the session
        if (!LocalLobbyRepository.shared.IsHost()) {
            string fusionId = LocalLobbyRepository.shared.GetFusionSessionId();
            if (!string.IsNullOrEmpty(fusionId)) {
                Debug.Log("Session has been started by the host of the server, joining session now.");
                fusionClientController.JoinSession(fusionId);
                return;
            }
        }

        Debug.Log("Lobby_Heartbeat");
        // If lobby is null, return to main menu
        if (e == null) {
            CleanUpEvents();
            SceneUtil.SwitchToScene(Scenes.menuScreen);
        }
        // Check to see if there are any new users by comparing users counts and ids
        else {
            // The rebuild is skipped only when both the count and the id list match the snapshot.
            // If one user replaces another, the count stays the same but the ids differ, so
            // RefreshPlayers still runs.
            if (LocalLobbyRepository.shared.IsUserCountSame(usersInLobby) && LocalLobbyRepository.shared.AreUserIdsSame(userIds)) {
                return;
            }
            else {
                RefreshPlayers();
            }
        }
    }

    /// <summary>
    /// Rebuilds every card from the repository, placing each user under the spectator or the player
    /// parent by role. The snapshot is updated only after a full rebuild.
    /// </summary>
    private void RefreshPlayers() {
        int userCountInLobby = LocalLobbyRepository.shared.GetUserCountInLobby();
        List<string> userIdsInLobby = LocalLobbyRepository.shared.GetUserIdsInLobby();
        List<string> usernamesInLobby = LocalLobbyRepository.shared.GetUsernamesInLobby();

        if (usernamesInLobby.Count > 1) {
            Debug.Log("Lobby users " + usernamesInLobby[0] + " and " + usernamesInLobby[1]);
        }

        // The three lists are read separately and may disagree. On a mismatch the old cards and
        // snapshot are kept, so the snapshot still differs from the repository and the next
        // heartbeat tries again.
        if (userCountInLobby != userIdsInLobby.Count || userCountInLobby != usernamesInLobby.Count) {
            return;
        }

        DestroyAllInParent(playerCardParent);
        DestroyAllInParent(spectatorCardParent);

        // Index i reads both the id list and the username list, so the two must share the same
        // order.
        for (int i = 0; i < userCountInLobby; i++) {
            if (LocalLobbyRepository.shared.IsUserSpectator(userIdsInLobby[i])) {
                NameLabelController specatatorCard = Instantiate(spectatorCardController, spectatorCardParent);
                specatatorCard.SetNameLabel(usernamesInLobby[i]);
            }
            else {
                PlayerCardController playerCard = Instantiate(playerCardController, playerCardParent);
                playerCard.SetPlayerNameLabel(usernamesInLobby[i]);
            }
        }

        usersInLobby = userCountInLobby;
        userIds = userIdsInLobby;
    }

    private void DestroyAllInParent(Transform parent) {
        // Any exception ends the loop but is swallowed, so RefreshPlayers still goes on to build
        // the new cards.
        try {
            foreach (Transform child in parent)
            {
                if (child != null)
                    Destroy(child.gameObject);
            }
        }
        catch (System.Exception){}
        
    }

    /// <summary>
    /// Only the host has this listener. It detaches events and clears this player's ready flag
    /// before leaving for the settings scene.
    /// </summary>
    private async void OnSettingButtonClicked()
    {
        CleanUpEvents();
        await SetReadyStatus(false);
        SceneUtil.SwitchToScene(Scenes.lobbySetting);
    }

    private void OnPlayButtonClicked()
    {
        CleanUpEvents();
    }

    private async void OnLeaveLobbyButtonClicked()
    {
        Debug.Log("Leaving Lobby, deleting all lobby-related gameobjects");
        CleanUpEvents();
        // Events are detached and updates stopped before the awaited leave, so no heartbeat
        // handler runs for this screen while the player is leaving.
        LobbyRepository.Instance.LobbyUpdate_Stop();
        fusionClientController.LeaveUnityLobby();
        await LobbyRepository.Instance.LeaveLobby();
        SceneUtil.SwitchToScene(Scenes.menuScreen);
    }

    private void SetLobbyCodeLabel(string code) => gameCode.text = "Lobby Code: "+code;

    public void CleanUpEvents()
    {
        LobbyRepository.Instance.OnHeartbeatUpdate -= OnHeartbeatUpdate_TestLobby;
        LobbyRepository.Instance.OnDisaster -= OnDisaster_TestLobby;
    }


    /// <summary>
    /// Counterpart to CleanUpEvents. Calling this twice without a cleanup in between subscribes
    /// each handler twice.
    /// </summary>
    public void ReattachEvents() {
        LobbyRepository.Instance.OnHeartbeatUpdate += OnHeartbeatUpdate_TestLobby;
        LobbyRepository.Instance.OnDisaster += OnDisaster_TestLobby;
    }

}
