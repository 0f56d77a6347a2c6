// The grid maker scene and the developers' testing scene (9).
using System.Collections.Generic;
using Fusion;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static UnityPlayer;

public static class MakerScenes
{
    public static void Register()
    {
        SceneManager.RegisterScene("gridMaker", 5, GridMaker);
        SceneManager.RegisterScene("testing", 9, Testing);
    }

    // A grid cell prefab: its renderer, highlight materials and mouse-over visual (and a player cell's highlight and model).
    public static T Cell<T>(string name) where T : GridCell
    {
        GameObject go = Node(name);
        T cell = go.AddComponent<T>();
        MeshRenderer mesh = go.AddComponent<MeshRenderer>();
        mesh.material = new Material { name = "Floor" };
        Set(cell, "meshRenderer", mesh);
        Set(cell, "mouseoverVisual", Node("MouseOver", go.transform));
        foreach (string visual in new[] { "allyVisual", "enemyVisual", "specialVisual", "selectedVisual", "nullVisual" })
        {
            Set(cell, visual, visual == "nullVisual" ? mesh.material : new Material { name = visual });
        }
        if (cell is GridCellPlayer)
        {
            Set(cell, "highlightVisual", Node("Highlight", go.transform));
            Set(cell, "model", Node("Model", go.transform));
        }
        PlayerLoop.AsPrefab(go);
        return cell;
    }

    // A scene NetworkObject holding a GridController with its cell prefabs and map.
    public static T Grid<T>(MapModel map) where T : GridController
    {
        GameObject go = Root(typeof(T).Name);
        go.AddComponent<NetworkObject>();
        T grid = go.AddComponent<T>();
        Set(grid, "map", map);
        Set(grid, "floorCube", Cell<GridCell>("FloorCell"));
        Set(grid, "floorCubePlayer", Cell<GridCellPlayer>("PlayerCell"));
        return Set(grid, "wall", Cell<GridCell>("WallCell"));
    }

    public static GameObject MainCamera<T>() where T : CameraController
    {
        GameObject go = Root("Main Camera");
        go.tag = "MainCamera";
        go.AddComponent<Camera>();
        go.AddComponent<T>();
        return go;
    }

    private static void GridMaker()
    {
        GameObject camera = MainCamera<CameraController>();
        GridMakerController maker = Grid<GridMakerController>(new MapModel("", "", 4, 4, new List<GridPosition>()));

        GameObject canvas = Root("Canvas");
        GridEditUIController edit = canvas.AddComponent<GridEditUIController>();
        TMP_InputField mapName = Add<TMP_InputField>("MapName", canvas.transform);
        mapName.onValueChanged.AddListener(_ => edit.OnMapNameChanged());
        Set(edit, "mapNameField", mapName);
        Set(edit, "widthField", Size("Width", canvas.transform, edit.OnWidthChanged));
        Set(edit, "heightField", Size("Height", canvas.transform, edit.OnHeightChanged));
        Set(edit, "widthLabel", Text("WidthLabel", canvas.transform, "WIDTH: 4"));
        Set(edit, "heightLabel", Text("HeightLabel", canvas.transform, "HEIGHT: 4"));
        Button publish = Button("Publish", canvas.transform, edit.OnPublishClicked);
        Set(edit, "publishButton", publish);
        Set(edit, "publishButtonText", publish.GetComponentInChildren<TextMeshProUGUI>());
        publish.GetComponentInChildren<TextMeshProUGUI>().text = GridMakerConstants.publish;
        Set(edit, "destroyButton", Button("ClearWalls", canvas.transform, edit.OnDeleteClicked));
        Set(edit, "backButton", Button("Back", canvas.transform, edit.OnBackClicked));
        Button("NewMap", canvas.transform, edit.OnGenerateClicked);

        MongoTemplateEditUIController list = canvas.AddComponent<MongoTemplateEditUIController>();
        GameObject mapList = new GameObject("MapList", typeof(RectTransform));
        mapList.transform.SetParent(canvas.transform);
        Set(list, "parent", mapList.transform);
        GameObject tile = Node("ExistingMap");
        ExistingMapUIController tileController = tile.AddComponent<ExistingMapUIController>();
        Button editMap = Button("EditMap", tile.transform, tileController.OnEditClicked);
        editMap.gameObject.AddComponent<Image>();
        editMap.GetComponentInChildren<TextMeshProUGUI>().text = GridMakerConstants.edit;
        Button("DeleteMap", tile.transform, tileController.OnDeleteClicked);
        Set(tileController, "editButton", editMap);
        Set(tileController, "mapNameText", Text("ExistingMapName", tile.transform));
        Set(tileController, "mapHeightAndWidth", Text("ExistingMapSize", tile.transform));
        Set(list, "editTile", PlayerLoop.AsPrefab(tile).GetComponent<ExistingMapUIController>());

        camera.SetActive(true);
        maker.gameObject.SetActive(true);
        canvas.SetActive(true);
        Node("NetworkRunner").AddComponent<NetworkRunner>().StartGame(new StartGameArgs { GameMode = GameMode.Single });
    }

    private static Slider Size(string name, Transform parent, UnityEngine.Events.UnityAction changed)
    {
        Slider slider = MenuScenes.Slider(name, parent, 2, 12);
        slider.wholeNumbers = true;
        slider.SetValueWithoutNotify(4);
        slider.onValueChanged.AddListener(_ => changed());
        return slider;
    }

    private static void Testing()
    {
    }
}
