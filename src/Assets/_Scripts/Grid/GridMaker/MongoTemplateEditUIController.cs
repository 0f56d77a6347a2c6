/*
 * Fills a scroll list with one ExistingMapUIController tile per map from MongoMapApi. The list is
 * built once when the maps first load and again after every refresh event. If the deleted map is
 * the one loaded in the grid maker, the grid is reset to a blank 4 by 4 map.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MongoTemplateEditUIController : MonoBehaviour
{
    [SerializeField]
    private Transform parent;
    [SerializeField]
    private ExistingMapUIController editTile;

    private List<Map> listMaps = null;

    private void Start()
    {
        MongoMapApi.Instance.OnRefresh += OnRefresh_MongoMapApi;
    }

    private void OnDestroy() => MongoMapApi.Instance.OnRefresh -= OnRefresh_MongoMapApi;

    private void Update()
    {
        // listMaps stays null until the first build, so this runs once, when the maps first become
        // available.
        if (MongoMapApi.Instance.GetMaps() != null && listMaps == null)
            OnRefresh();
    }

    private void OnRefresh_MongoMapApi(object sender, MapCrud e)
    {
        if (e.action == Action.DELETE && e.mapId == GridMakerController.Instance.GetId())
        {
            GridMakerController.Instance.SetMapModel(new MapModel("", "", 4, 4, new List<GridPosition>()), UpdateMethod.DELETE);
        }
        OnRefresh();
    }

    private void ClearContent()
    {
        foreach (Transform child in parent)
        {
            Destroy(child.gameObject);
        }
    }

    public void OnRefresh()
    {
        listMaps = MongoMapApi.Instance.GetMaps();
        ClearContent();
        for (int i = 0; i < listMaps.Count; i++)
        {
            ExistingMapUIController newTile = Instantiate(editTile, parent);
            newTile.SetMap(listMaps[i]);
        }

        RectTransform rt = parent.GetComponent<RectTransform>();
        // The content height grows by 125 per tile plus 75. For example, 3 maps give 3 × 125 + 75
        // = 450.
        rt.sizeDelta = new Vector2(rt.sizeDelta.x, (listMaps.Count * 125) + 75);

    }
}
