/*
 * Stores the player name in Unity PlayerPrefs under one key; reading returns a fallback name when
 * none was saved.
 */
using UnityEngine;

public class PlayerPrefsRepository
{
    private string PLAYER_NAME = "PlayerName";
    
    public static PlayerPrefsRepository shared = new PlayerPrefsRepository();
    
    public string GetPlayerName() => PlayerPrefs.GetString(PLAYER_NAME, "Welbevex");
    public void SetPlayerName(string playerName) => PlayerPrefs.SetString(PLAYER_NAME, playerName);
}
