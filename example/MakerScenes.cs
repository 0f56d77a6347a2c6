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
        GameObject go = Root(name);
        T cell = go.AddComponent<T>();
        Material plain = new Material { name = "null" };
        MeshRenderer mesh = go.AddComponent<MeshRenderer>();
        mesh.material = plain;
        Set(Set(cell, "meshRenderer", mesh), "nullVisual", plain);
        foreach (string visual in new[] { "ally", "enemy", "special", "selected" })
        {
            Set(cell, visual + "Visual", new Material { name = visual });
        }
        GameObject mouseover = Node("MouseOver", go.transform);
        mouseover.SetActive(false);
        Set(cell, "mouseoverVisual", mouseover);
        if (cell is GridCellPlayer)
        {
            Set(cell, "highlightVisual", Node("Highlight", go.transform));
            Set(cell, "model", Node("Model", go.transform));
        }
        Prefab(go);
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
        TextMeshProUGUI publishText = publish.GetComponentInChildren<TextMeshProUGUI>(true);
        publishText.text = GridMakerConstants.publish;
        Set(edit, "publishButtonText", publishText);
        Set(edit, "destroyButton", Button("ClearWalls", canvas.transform, edit.OnDeleteClicked));
        Set(edit, "backButton", Button("Back", canvas.transform, edit.OnBackClicked));
        Button("NewMap", canvas.transform, edit.OnGenerateClicked);

        MongoTemplateEditUIController list = canvas.AddComponent<MongoTemplateEditUIController>();
        GameObject mapList = new GameObject("MapList", typeof(RectTransform));
        mapList.transform.SetParent(canvas.transform);
        mapList.AddComponent<MapTileNames>();
        Set(list, "parent", mapList.transform);
        GameObject tile = Root("ExistingMap");
        ExistingMapUIController tileController = tile.AddComponent<ExistingMapUIController>();
        Button editMap = Button("EditMap", tile.transform, tileController.OnEditClicked);
        editMap.gameObject.AddComponent<Image>();
        editMap.GetComponentInChildren<TextMeshProUGUI>(true).text = GridMakerConstants.edit;
        Button("DeleteMap", tile.transform, tileController.OnDeleteClicked);
        Set(tileController, "editButton", editMap);
        Set(tileController, "mapNameText", Text("ExistingMapName", tile.transform));
        Set(tileController, "mapHeightAndWidth", Text("ExistingMapSize", tile.transform));
        Set(list, "editTile", Prefab(tile).GetComponent<ExistingMapUIController>());

        camera.SetActive(true);
        maker.gameObject.SetActive(true);
        canvas.SetActive(true);
        // As Fusion's debug start: a runner in Single mode adopts this scene and spawns its NetworkObjects.
        Node("NetworkRunner").AddComponent<NetworkRunner>().StartGame(new StartGameArgs { GameMode = GameMode.Single });
    }

    // Built inactive, then made a prefab asset (active, so its clones are).
    public static GameObject Prefab(GameObject root)
    {
        PlayerLoop.AsPrefab(root).SetActive(true);
        return root;
    }

    private static Slider Size(string name, Transform parent, UnityEngine.Events.UnityAction changed)
    {
        Slider slider = MenuScenes.Slider(name, parent, 2, 12);
        slider.wholeNumbers = true;
        slider.SetValueWithoutNotify(4);
        slider.onValueChanged.AddListener(_ => changed());
        return slider;
    }

    // The testing scene: TestingStagingController hosts "dummy session" on this scene, whose NetworkObjects it then spawns;
    // the console's SPAWN X Y ID spawns a unit through TestingMainController.
    private static void Testing()
    {
        RegisterAnimations();
        GameObject camera = MainCamera<TestSceneCameraController>();
        GameObject events = Root("EventSystem");
        events.AddComponent<EventSystem>();
        GameObject pathfinding = Root("PathfindingController");
        pathfinding.AddComponent<NetworkObject>();
        pathfinding.AddComponent<PathfindingController>();
        int size = GameplayScene.Size;
        var map = new MapModel("", "Testing", size, size, GameplayScene.Walls.ToList())
        {
            playerPositions = new List<GridPosition> { new GridPosition(-1, -1), new GridPosition(-1, size + 1), new GridPosition(size + 1, -1), new GridPosition(size + 1, size + 1) }
        };
        GridGameplayController grid = Grid<GridGameplayController>(map);
        GameObject main = Root("TestingMainController");
        main.AddComponent<NetworkObject>();
        Set(main.AddComponent<TestingMainController>(), "characterPrefab", Character());
        GameObject runner = Root("PlayerRunner");
        runner.AddComponent<NetworkRunner>();
        GameObject staging = Root("TestingStagingController");
        Set(staging.AddComponent<TestingStagingController>(), "playerRunnerPrefab", Prefab(runner).GetComponent<NetworkRunner>());

        GameObject console = Root("DebugConsole");
        ConsolePrint print = console.AddComponent<ConsolePrint>();
        TextMeshProUGUI log = Text("Log", console.transform);
        GameObject background = Add<Image>("LogBackground", console.transform).gameObject;
        Set(Set(Set(print, "text", log), "imgGO", background), "textGO", log.gameObject);
        log.gameObject.SetActive(false);
        background.SetActive(false);
        ConsoleCommands commands = console.AddComponent<ConsoleCommands>();
        TMP_InputField field = Add<TMP_InputField>("ConsoleField", console.transform);
        Set(Set(Set(commands, "UIElement", console), "inputField", field), "consoleCommandBackground", field.gameObject.AddComponent<Image>());

        foreach (GameObject go in new[] { camera, events, pathfinding, grid.gameObject, main, staging, console })
        {
            go.SetActive(true);
        }
    }

    // The character prefab: model, animator with its seven default clips, name/attack/range/health labels.
    private static NetworkObject Character()
    {
        GameObject unit = Root("Character");
        NetworkObject networkObject = unit.AddComponent<NetworkObject>();
        WelbevexCharacterController character = unit.AddComponent<WelbevexCharacterController>();
        Set(character, "welbevexNetworkTransform", unit.AddComponent<NetworkTransform>());
        GameObject model = Node("Model", unit.transform);
        Set(character, "welbevexModel", model.transform);
        Set(character, "characterRenderer", Renderer("Body", model.transform));
        Animator animator = model.AddComponent<Animator>();
        AnimationClip[] clips = new[] { "Idle", "Move", "Attack", "Special", "Hurt", "Death", "Entry" }.Select(n => Clip(n + " Generic")).ToArray();
        animator.runtimeAnimatorController = new RuntimeAnimatorController { name = "Welbevex", animationClips = clips };
        Set(Set(character, "welbevexAnimator", animator), "defaultClipRefs", clips);
        GameObject labels = Node("Labels", unit.transform);
        WelbevexInterfaceController ui = labels.AddComponent<WelbevexInterfaceController>();
        Set(ui, "character", character);
        foreach (string label in new[] { "name", "attackDamage", "attackRange", "health" })
        {
            Set(ui, label + "Value", Add<TextMeshPro>("Unit" + char.ToUpper(label[0]) + label.Substring(1), labels.transform));
        }
        Set(ui, "nameBackgroundMesh", Renderer("NameBackground", labels.transform));
        Set(character, "interfaceController", ui);
        Prefab(unit);
        return networkObject;
    }

    private static MeshRenderer Renderer(string name, Transform parent)
    {
        MeshRenderer renderer = Add<MeshRenderer>(name, parent);
        renderer.material = new Material { name = name };
        return renderer;
    }

    private static AnimationClip Clip(string name) => new AnimationClip { name = name, length = 0.5f };

    // The units' animation bundles are missing art: blank clips named as the scripts expect (MOV, ATK, SPC, IDL).
    private static void RegisterAnimations()
    {
        foreach (string unit in new[] { "martialartist", "musician", "dancer", "magician" })
        {
            AssetBundle.Register(Path.Combine(Application.streamingAssetsPath, "AssetBundles/animations/" + unit),
                new[] { "MOV", "ATK", "SPC", "IDL" }.Select(key => (Object)Clip(key + "_" + unit)).ToArray());
        }
    }
}

// Names each map tile's buttons after its map (EditArena, DeleteArena), so a player can press them by name.
public class MapTileNames : MonoBehaviour
{
    private void LateUpdate()
    {
        foreach (Transform tile in transform)
        {
            string map = tile.GetComponentsInChildren<TMP_Text>(true).First(t => t.name == "ExistingMapName").text.Replace(" ", "");
            Button[] buttons = tile.GetComponentsInChildren<Button>(true);
            buttons[0].name = "Edit" + map;
            buttons[1].name = "Delete" + map;
        }
    }
}
