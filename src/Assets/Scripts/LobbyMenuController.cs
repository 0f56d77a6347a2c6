/*
 * Sends the lobby menu's three buttons to the host settings, join-by-code and main menu scenes.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class LobbyMenuController : MonoBehaviour
{
    public void OnHostButtonClicked() {
        SceneUtil.SwitchToScene(Scenes.lobbySetting);
    }

    public void OnJoinButtonClicked() {
        SceneUtil.SwitchToScene(Scenes.lobbyJoinRoom);
    }

    public void OnBackButtonClicked() {
        SceneUtil.SwitchToScene(Scenes.menuScreen);
    }
}
