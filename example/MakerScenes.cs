// The grid maker scene and the developers' testing scene (9).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Fusion;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static UnityPlayer;

/// <summary>
/// Builds the grid maker and testing scenes and supplies the cell, grid and camera builders that
/// the gameplay scene reuses.
/// </summary>
public static class MakerScenes
{
    /// <summary>
    /// Pairs each scene name and build index with the method that builds it.
    /// </summary>
    public static void Register()
    {
        SceneManager.RegisterScene("gridMaker", 5, GridMaker);
        SceneManager.RegisterScene("testing", 9, Testing);
    }

    // A grid cell prefab: its renderer, highlight materials and mouse-over visual (and a player cell's highlight and model).
    public static T Cell<T>(string name) where T : GridCell
    {
        GameObject go = Root(name);
        T cell = go.AddComponent<T>();
        // One material is both the renderer's starting material and nullVisual, so the cell's
        // "null" look is the one it starts with.
        Material plain = new Material { name = "null" };
        MeshRenderer mesh = go.AddComponent<MeshRenderer>();
        mesh.material = plain;
        Set(Set(cell, "meshRenderer", mesh), "nullVisual", plain);
        foreach (string visual in new[] { "ally", "enemy", "special", "selected" })
        {
            // Four more materials go to fields such as "allyVisual" and "selectedVisual", each
            // named after its state.
            Set(cell, visual + "Visual", new Material { name = visual });
        }
        GameObject mouseover = Node("MouseOver", go.transform);
        // The mouse-over child starts hidden.
        mouseover.SetActive(false);
        Set(cell, "mouseoverVisual", mouseover);
        // Only player cells get the Highlight and Model children.
        if (cell is GridCellPlayer)
        {
            Set(cell, "highlightVisual", Node("Highlight", go.transform));
            Set(cell, "model", Node("Model", go.transform));
        }
        GameplayScene.Prefab(go);
        return cell;
    }

    // A scene NetworkObject holding a GridController with its cell prefabs and map.
    public static T Grid<T>(MapModel map, out NetworkObject wall) where T : GridController
    {
        // The object is named after the controller type, for example "GridGameplayController".
        GameObject go = Root(typeof(T).Name);
        go.AddComponent<NetworkObject>();
        T grid = go.AddComponent<T>();
        Set(grid, "map", map);
        Set(grid, "floorCube", Cell<GridCell>("FloorCell"));
        Set(grid, "floorCubePlayer", Cell<GridCellPlayer>("PlayerCell"));
        // Only the wall cell gets a NetworkObject, and it is handed back through `wall`. The floor
        // cells have none.
        GridCell wallCell = Cell<GridCell>("WallCell");
        wall = wallCell.gameObject.AddComponent<NetworkObject>();
        // Set returns the grid itself, so the typed controller is returned.
        return Set(grid, "wall", wallCell);
    }

    public static GameObject MainCamera<T>() where T : CameraController
    {
        GameObject go = Root("Main Camera");
        // The "MainCamera" tag is what Unity's Camera.main looks up. The object is left for the
        // caller to activate.
        go.tag = "MainCamera";
        go.AddComponent<Camera>();
        go.AddComponent<T>();
        return go;
    }

    private static void GridMaker()
    {
        GameObject camera = MainCamera<CameraController>();
        Root("EventSystem").AddComponent<EventSystem>().gameObject.SetActive(true);
        // The map starts at 4 by 4 with no walls, matching the "WIDTH: 4" and "HEIGHT: 4" labels
        // and the sliders' starting value.
        GridMakerController maker = Grid<GridMakerController>(new MapModel("", "", 4, 4, new List<GridPosition>()), out _);

        GameObject canvas = Root("Canvas");
        GridEditUIController edit = canvas.AddComponent<GridEditUIController>();
        TMP_InputField mapName = Add<TMP_InputField>("MapName", canvas.transform);
        // The new text is dropped; the listener only calls OnMapNameChanged.
        mapName.onValueChanged.AddListener(_ => edit.OnMapNameChanged());
        Set(edit, "mapNameField", mapName);
        Set(edit, "widthField", Size("Width", canvas.transform, edit.OnWidthChanged));
        Set(edit, "heightField", Size("Height", canvas.transform, edit.OnHeightChanged));
        Set(edit, "widthLabel", Text("WidthLabel", canvas.transform, "WIDTH: 4"));
        Set(edit, "heightLabel", Text("HeightLabel", canvas.transform, "HEIGHT: 4"));
        Button publish = Button("Publish", canvas.transform, edit.OnPublishClicked);
        Set(edit, "publishButton", publish);
        TextMeshProUGUI publishText = publish.GetComponentInChildren<TextMeshProUGUI>(true);
        publishText.text = GridMakerConstants.publish;
        Set(edit, "publishButtonText", publishText);
        Set(edit, "destroyButton", Button("ClearWalls", canvas.transform, edit.OnDeleteClicked));
        Set(edit, "backButton", Button("Back", canvas.transform, edit.OnBackClicked));
        Button("NewMap", canvas.transform, edit.OnGenerateClicked);

        MongoTemplateEditUIController list = canvas.AddComponent<MongoTemplateEditUIController>();
        // The list is a bare RectTransform parented to the canvas. MapTileNames renames the
        // buttons of each tile placed in it.
        GameObject mapList = new GameObject("MapList", typeof(RectTransform));
        mapList.transform.SetParent(canvas.transform);
        mapList.AddComponent<MapTileNames>();
        Set(list, "parent", mapList.transform);
        GameObject tile = Root("ExistingMap");
        ExistingMapUIController tileController = tile.AddComponent<ExistingMapUIController>();
        // EditMap is created before DeleteMap, so it comes first in GetComponentsInChildren order
        // and takes MapTileNames' "Edit" name. A tile showing "Big Arena" gets buttons
        // EditBigArena and DeleteBigArena.
        Button editMap = Button("EditMap", tile.transform, tileController.OnEditClicked);
        editMap.gameObject.AddComponent<Image>();
        editMap.GetComponentInChildren<TextMeshProUGUI>(true).text = GridMakerConstants.edit;
        Button("DeleteMap", tile.transform, tileController.OnDeleteClicked);
        Set(tileController, "editButton", editMap);
        Set(tileController, "mapNameText", Text("ExistingMapName", tile.transform));
        Set(tileController, "mapHeightAndWidth", Text("ExistingMapSize", tile.transform));
        Set(list, "editTile", GameplayScene.Prefab(tile).GetComponent<ExistingMapUIController>());

        // Activation comes after all wiring; the runner below starts last, once the scene's
        // objects exist.
        camera.SetActive(true);
        maker.gameObject.SetActive(true);
        canvas.SetActive(true);
        // As Fusion's debug start: a runner in Single mode adopts this scene and spawns its NetworkObjects.
        Node("NetworkRunner").AddComponent<NetworkRunner>().StartGame(new StartGameArgs { GameMode = GameMode.Single });
    }

    /// <summary>
    /// A width or height slider from 2 to 12 in whole steps. It starts at 4 without notifying, so
    /// the change handler does not run while the scene is built. The listener drops the slider
    /// value.
    /// </summary>
    private static Slider Size(string name, Transform parent, UnityEngine.Events.UnityAction changed)
    {
        Slider slider = MenuScenes.Slider(name, parent, 2, 12);
        slider.wholeNumbers = true;
        slider.SetValueWithoutNotify(4);
        slider.onValueChanged.AddListener(_ => changed());
        return slider;
    }

    // The testing scene: TestingStagingController hosts "dummy session" on this scene, whose NetworkObjects it then spawns;
    // the console's SPAWN X Y ID spawns a unit through TestingMainController. Its camera also flies free (TestingCameraController).
    private static void Testing()
    {
        // Art is registered first, as in the gameplay build, so effect and animation loads find
        // their entries.
        GameplayScene.RegisterArt();
        GameObject camera = MainCamera<TestSceneCameraController>();
        // The camera is tilted 45 degrees about the x axis.
        camera.transform.rotation = Quaternion.Euler(45f, 0f, 0f);
        Set(camera.AddComponent<TestingCameraController>(), "mainTransform", camera.transform);
        GameObject events = Root("EventSystem");
        events.AddComponent<EventSystem>();
        GameObject pathfinding = Root("PathfindingController");
        pathfinding.AddComponent<NetworkObject>();
        pathfinding.AddComponent<PathfindingController>();
        // Same size, walls and corner player cells as the gameplay map.
        int size = GameplayScene.Size;
        var map = new MapModel("", "Testing", size, size, GameplayScene.Walls.ToList())
        {
            playerPositions = new List<GridPosition> { new GridPosition(-1, -1), new GridPosition(-1, size + 1), new GridPosition(size + 1, -1), new GridPosition(size + 1, size + 1) }
        };
        GridGameplayController grid = Grid<GridGameplayController>(map, out _);
        GameObject main = Root("TestingMainController");
        main.AddComponent<NetworkObject>();
        Set(main.AddComponent<TestingMainController>(), "characterPrefab", GameplayScene.Character());
        GameObject runner = Root("PlayerRunner");
        runner.AddComponent<NetworkRunner>();
        GameObject staging = Root("TestingStagingController");
        // The runner becomes a prefab, and its NetworkRunner is given to the staging controller.
        // It is not in the activation list below because Prefab already activates it.
        Set(staging.AddComponent<TestingStagingController>(), "playerRunnerPrefab", GameplayScene.Prefab(runner).GetComponent<NetworkRunner>());

        // The six scene objects are activated together after every field is set.
        foreach (GameObject go in new[] { camera, events, pathfinding, grid.gameObject, main, staging })
        {
            go.SetActive(true);
        }
        GameplayScene.BuildConsole();
    }

}

// Names each map tile's buttons after its map (EditArena, DeleteArena; MapTileArena in the lobby settings), so a player can press them by name.
public class MapTileNames : MonoBehaviour
{
    /// <summary>
    /// Default names for a grid maker tile's first two buttons. The lobby settings scene replaces
    /// them with the single name "MapTile".
    /// </summary>
    [SerializeField] private string[] names = { "Edit", "Delete" };

    private void LateUpdate()
    {
        foreach (Transform tile in transform)
        {
            // The map name comes from the first text whose object name ends in "Name", with spaces
            // removed. A tile without such a text makes First throw.
            string map = tile.GetComponentsInChildren<TMP_Text>(true).First(t => t.name.EndsWith("Name")).text.Replace(" ", "");
            Button[] buttons = tile.GetComponentsInChildren<Button>(true);
            // Only as many buttons as there are names get renamed, so each tile needs at least
            // that many buttons.
            for (int i = 0; i < names.Length; i++)
            {
                buttons[i].name = names[i] + map;
            }
        }
    }
}
