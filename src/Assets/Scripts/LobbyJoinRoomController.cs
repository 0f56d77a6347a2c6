using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LobbyJoinRoomController : MonoBehaviour
{
    [SerializeField]
    private TMP_InputField lobbyCodeField;

    public void OnBackButtonClicked()
    {
        SceneUtil.SwitchToScene(Scenes.lobbyMenu);
    }

    /// <summary>
    /// Any code that is not exactly 6 characters is ignored without feedback.
    /// </summary>
    public async void OnJoinButtonClicked()
    {
        // If lobby code not 6 digits, don't allow
        if (lobbyCodeField.text.Length != 6)
            return;

        await LocalLobbyRepository.shared.JoinLobbyWithCode(lobbyCodeField.text);
        // If no lobby resulted from the join, stay on this screen.
        if (!LocalLobbyRepository.shared.LobbyExists()) return;
        // If we've hit the max number of players in the lobby, join as a spectator
        if (!LocalLobbyRepository.shared.AllowMorePlayers()) {
            // A full lobby is still joined, but the role is switched to spectator before the scene
            // changes.
            await LocalLobbyRepository.shared.UpdatePlayerRoleToSpectator();
        }
        SceneUtil.SwitchToScene(Scenes.lobbyRoom);
    }
}
