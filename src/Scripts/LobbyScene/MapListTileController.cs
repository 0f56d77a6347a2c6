/*
 * Represents one tile in a map list: SetMap stores a Map and shows its name and a width by height
 * label such as "30 x 20", and onClick, wired to the tile's UI, raises OnClick with that stored
 * Map.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MapListTileController : MonoBehaviour
{

    public event EventHandler<Map> OnClick;
    [SerializeField] private TextMeshProUGUI mapName;
    [SerializeField] private TextMeshProUGUI mapSize;
    Map map;
    public void onClick() {
        OnClick(this, map);
    }

    public void SetMap(Map map) {
        // set reference to map that tile represents
        this.map = map;

        // set labels
        SetMapNameLabel(map.MapName);
        SetMapSizeLabel(map.Width.ToString() + " x " + map.Height.ToString());
    }
    public void SetMapNameLabel(string label) {
        mapName.text = label;
    }

    public void SetMapSizeLabel(string label) {
        mapSize.text = label;
    }
}
