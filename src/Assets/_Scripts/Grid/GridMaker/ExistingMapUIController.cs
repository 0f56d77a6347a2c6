/*
 * Shows one stored map as a list tile with its name, its size, an edit/save button and a delete
 * action. The button reads SAVE while this map is the one loaded in the grid maker and EDIT
 * otherwise. Clicking it either saves the loaded map or loads this tile's map for editing.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ExistingMapUIController : MonoBehaviour
{
    [SerializeField]
    private Button editButton;
    [SerializeField]
    private TextMeshProUGUI mapNameText;
    [SerializeField]
    private TextMeshProUGUI mapHeightAndWidth;

    private Map map;

    private Image buttonImage;
    private TextMeshProUGUI buttonText;

    private Color darkGreen = new Color32(16, 166, 0, 255);
    private Color darkBlue = new Color32(0, 116, 171, 255);
    private Color lightBlue = new Color32(215, 243, 254, 255);

    // Start is called before the first frame update
    void Start()
    {
        buttonImage = editButton.GetComponent<Image>();
        buttonText = editButton.GetComponentInChildren<TextMeshProUGUI>();

        buttonImage.color = lightBlue;
        buttonText.color = darkBlue;
    }

    // Update is called once per frame
    void LateUpdate()
    {
        // Compares the grid maker's id with this map's ObjectId as text, so only the tile of the
        // currently loaded map turns into a green SAVE button.
        if (map.IsValid && GridMakerController.Instance.GetId() == map.Id.ToString())
        {
            buttonImage.color = darkGreen;
            buttonText.color = lightBlue;
            buttonText.text = "SAVE";
        }
        else if (buttonText != null && buttonImage != null && buttonImage.color != lightBlue)
        {
            buttonImage.color = lightBlue;
            buttonText.color = darkBlue;
            buttonText.text = "EDIT";
        }
    }

    public async void OnEditClicked()
    {
        if (map == null)
            return;

        string id = GridMakerController.Instance.GetId();
        // The label that LateUpdate chose decides the action. SAVE writes the grid maker's current
        // map back under its id, and EDIT loads this tile's map in EDIT mode.
        if (buttonText.text == "SAVE")
        {
            await MongoMapApi.Instance.UpdateToMapsCollection(GridMakerController.Instance.GetTemplateMap(id));
        }
        else
        {
            GridMakerController.Instance.SetMapModel(MapModel.FromGridMap(map), UpdateMethod.EDIT);
        }
    }

    public async void OnDeleteClicked()
    {
        await MongoMapApi.Instance.DeleteFomMapsCollection(map);
    }
    

    public void SetMap(Map newMap)
    {
        map = newMap;
        SetMapName();
        SetMapHeightAndWidth();
    }

    private void SetMapName() => mapNameText.text = map.MapName != null ? map.MapName : "";

    private void SetMapHeightAndWidth() => mapHeightAndWidth.text = map.Width.ToString() + " x " + map.Height.ToString();
}
