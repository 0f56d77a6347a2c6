/*
 * Binds the grid editor's name field, size sliders and buttons to GridMakerController. Slider
 * changes rebuild the grid while keeping the current id and obstacles, and Generate starts a blank
 * 4 by 4 map. Publish updates the stored map when the label reads SAVE, and otherwise writes a new
 * map. A new grid pushes its id and name back into the fields, and for EDIT or DELETE it also
 * pushes its size. An ADD refresh stores the new id, so later publishes update instead of insert.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GridEditUIController : MonoBehaviour
{
    [SerializeField]
    private TMP_InputField mapNameField;
    [SerializeField]
    private Slider widthField;
    [SerializeField]
    private Slider heightField;
    [SerializeField]
    private Button publishButton;
    [SerializeField]
    private Button destroyButton;
    [SerializeField]
    private Button backButton;
    [SerializeField]
    private TextMeshProUGUI publishButtonText;
    [SerializeField]
    private TextMeshProUGUI widthLabel;
    [SerializeField]
    private TextMeshProUGUI heightLabel;

    void Start()
    {
        // Disable publish button if no map name exists
        if (mapNameField.text == "") publishButton.interactable = false;

        // Subscribe to events
        GridMakerController.Instance.OnNewGridSet += OnNewGridSet_GridMakerController;
        MongoMapApi.Instance.OnRefresh += OnRefresh_MongoMapApi;
    }

    void OnDestroy() => MongoMapApi.Instance.OnRefresh -= OnRefresh_MongoMapApi;

    void Update()
    {
        // The clear button shows only while the grid holds at least one obstacle.
        if (GridMakerController.Instance.GetObstacles().Count > 0)
        {
            destroyButton.gameObject.SetActive(true);
        }
        else if (GridMakerController.Instance.GetObstacles().Count == 0)
        {
            destroyButton.gameObject.SetActive(false);
        }
    }

    private void OnRefresh_MongoMapApi(object sender, MapCrud e)
    {
        // Only an insert matters here. The new database id is stored on the grid and switches the
        // button to SAVE.
        if (e.action == Action.ADD)
        {
            GridMakerController.Instance.SetMapId(e.mapId);
            SetPublishText(e.mapId);
        }
    }

    private void OnNewGridSet_GridMakerController(object sender, GridUpdateMethod e)
    {
        SetPublishText(e.grid.id);
        SetMapNameField(e.grid.mapName);

        // For NEW and GENERATE the sliders already hold the size. Only EDIT and DELETE copy the
        // grid's width and height back into the labels and sliders.
        if (e.updateMethod != UpdateMethod.DELETE && e.updateMethod != UpdateMethod.EDIT)
            return;

        SetWidthLabel(e.grid.width.ToString());
        SetHeightLabel(e.grid.height.ToString());
        SetSliderWidthWithoutNotify(e.grid.width);
        SetSliderHeightWithoutNotify(e.grid.height);
    }

    public void OnGenerateClicked()
    {
        // Resets the name and size to a blank 4 by 4 map, then builds the new map from the UI with
        // an empty id and no obstacles.
        SetMapNameField("");
        SetSliderWidth(4);
        SetSliderHeight(4);
        GridMakerController.Instance.SetMapModel(GetMapModelFromUI(), UpdateMethod.NEW);
    }

    public void OnDeleteClicked()
    {
        GridMakerController.Instance.SetMapModel(GetMapModelFromUI(GridMakerController.Instance.GetId()), UpdateMethod.DELETE);
    }

    public void OnBackClicked()
    {
        SceneUtil.SwitchToScene(Scenes.menuScreen);
    }

    public async void OnPublishClicked()
    {
        string id = GridMakerController.Instance.GetId();
        // Updates only when the label is SAVE and an id exists. Otherwise it writes a new copy
        // with a null id, and the ADD refresh that follows supplies the id.
        if (publishButtonText.text == GridMakerConstants.save && id != "")
        {
            await MongoMapApi.Instance.UpdateToMapsCollection(GridMakerController.Instance.GetTemplateMap(id));
        }
        else
        {
            await MongoMapApi.Instance.WriteToMapsCollection(GridMakerController.Instance.GetTemplateMap(null));
        }
    }

    /// <summary>
    /// SetMapModel's GENERATE path then drops any obstacle whose x or y falls outside the new width
    /// or height.
    /// </summary>
    private void OnChange() => GridMakerController.Instance.SetMapModel(GetMapModelFromUI(GridMakerController.Instance.GetId(), GridMakerController.Instance.GetObstacles()), UpdateMethod.GENERATE);

    private MapModel GetMapModelFromUI(string id = "", List<GridPosition> obstacles = null)
    {
        // Slider values are truncated to ints, and a null obstacle list becomes an empty one.
        return new MapModel(id, mapNameField.text, (int)widthField.value, (int)heightField.value, obstacles == null ? new List<GridPosition>() : obstacles);
    }

    public void OnMapNameChanged()
    {
        GridMakerController.Instance.SetMapName(mapNameField.text);
        publishButton.interactable = mapNameField.text != "";
    }

    public void OnWidthChanged()
    {
        widthLabel.text = "WIDTH: " + widthField.value.ToString();
        OnChange();
    }

    public void OnHeightChanged()
    {
        heightLabel.text = "HEIGHT: " + heightField.value.ToString();
        OnChange();
    }

    /// <summary>
    /// An empty id means the map is not stored yet, so the button offers PUBLISH.
    /// </summary>
    private void SetPublishText(string id) => publishButtonText.text = id != "" ? GridMakerConstants.save : GridMakerConstants.publish;
    private void SetMapNameField(string mapName) => mapNameField.text = mapName;
    private void SetWidthLabel(string label) => widthLabel.text = "WIDTH: " + label;
    private void SetHeightLabel(string label) => heightLabel.text = "HEIGHT: " + label;
    private void SetSliderWidth(float width) => widthField.value = (int)width;
    private void SetSliderHeight(float height) => heightField.value = (int)height;
    private void SetSliderWidthWithoutNotify(float width) => widthField.SetValueWithoutNotify(width);
    private void SetSliderHeightWithoutNotify(float height) => heightField.SetValueWithoutNotify(height);
}
