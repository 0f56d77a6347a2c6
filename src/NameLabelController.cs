/*
 * Shows a given name by writing it into one serialized TextMeshPro label.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NameLabelController : MonoBehaviour
{

    [SerializeField] private TextMeshProUGUI nameLabel;
    public void SetNameLabel(string name) {
        nameLabel.text = name;
    }
}
