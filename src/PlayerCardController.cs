/*
 * Sets a player card's name by writing the given string into its serialized TextMeshPro label.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class PlayerCardController : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI playerNameLabel;

    public void SetPlayerNameLabel(string name) {
        playerNameLabel.text = name;
    }
}
