// The gameplay scene (build index 7) with its prefabs and the blank art placeholders the scripts load.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Fusion;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static UnityPlayer;

public static class GameplayScene
{
    /// <summary>
    /// Board width and height in cells, used for both sides of the map here and in the testing
    /// scene. The corner player cells sit at -1 and Size + 1, so with 8 they are (-1,-1), (-1,9),
    /// (9,-1) and (9,9).
    /// </summary>
    public const int Size = 8;
    /// <summary>
    /// Wall cells for the map's obstacle list, shared with the testing scene so both boards have
    /// the same layout. Each map takes them through ToList, which gives it its own new list.
    /// </summary>
    public static readonly GridPosition[] Walls = { new GridPosition(2, 5), new GridPosition(3, 5), new GridPosition(5, 2), new GridPosition(5, 3) };

    /// <summary>
    /// Builds the gameplay scene in dependency order. Art comes first so the asset paths the
    /// scripts load already have entries. The grid must be built before the main controller because
    /// the grid's wall NetworkObject comes back through its out parameter and becomes the main
    /// controller's wall prefab. Each object is activated only after its fields are set, and the
    /// canvas and console come last.
    /// </summary>
    public static void Build()
    {
        RegisterArt();

        MakerScenes.MainCamera<CameraController>().SetActive(true);
        Root("EventSystem").AddComponent<EventSystem>().gameObject.SetActive(true);

        // Carries a NetworkObject beside its controller, like the other scene-level controllers
        // here.
        GameObject pathfinding = Root("PathfindingController");
        pathfinding.AddComponent<NetworkObject>();
        pathfinding.AddComponent<PathfindingController>();
        pathfinding.SetActive(true);

        // Player cells just outside the board's corners, in the order GridController.DestroyGrid reads them.
        var map = new MapModel(null, "Demo", Size, Size, Walls.ToList())
        {
            playerPositions = new List<GridPosition> { new GridPosition(-1, -1), new GridPosition(-1, Size + 1), new GridPosition(Size + 1, -1), new GridPosition(Size + 1, Size + 1) }
        };
        // The grid's wall cell and the prefab the main controller spawns are the same object,
        // because `wall` is handed on at the "wallPrefab" step below.
        MakerScenes.Grid<GridGameplayController>(map, out NetworkObject wall).gameObject.SetActive(true);

        GameObject game = Root("MainGameplayController");
        game.AddComponent<NetworkObject>();
        MainGameplayController main = game.AddComponent<MainGameplayController>();
        Set(main, "turnDuration", (float)StaticGameProperties.TURN_DURATION);
        Set(main, "characterPrefab", Character());
        GameObject player = Root("PlayerController");
        // The field receives the NetworkObject component, not the GameObject. The controller
        // component is added to the same object afterwards, so instances of the prefab still carry
        // it.
        Set(main, "playerControllerPrefab", player.AddComponent<NetworkObject>());
        player.AddComponent<FusionGameplayPlayerController>();
        // Prefab is called after both components exist, so the template is complete when it is
        // registered.
        Prefab(player);
        Set(main, "wallPrefab", wall);
        game.SetActive(true);

        BuildCanvas();
        BuildConsole();
    }

    /// <summary>
    /// Wires the gameplay canvas controller. It gets four text labels, an end-turn button with its
    /// image, three rows of slot anchors (7 hand, 3 pick, 16 player) and two card templates. A
    /// player-card template and a hidden toast follow.
    /// </summary>
    private static void BuildCanvas()
    {
        GameObject canvas = Root("Canvas");
        GameplayCanvasController ui = canvas.AddComponent<GameplayCanvasController>();
        Set(ui, "mainCanvas", canvas.AddComponent<Canvas>());
        Set(ui, "currentPlayerText", Text("CurrentTurn", canvas.transform));
        Set(ui, "turnTimer", Text("TurnTimer", canvas.transform));
        Set(ui, "currentSelectedCardText", Text("SelectedCard", canvas.transform));
        Set(ui, "currentStaminaText", Text("Stamina", canvas.transform));
        Button endTurn = Button("EndTurn", canvas.transform);
        Set(ui, "endTurnButton", endTurn);
        Set(ui, "endTurnImage", endTurn.gameObject.AddComponent<Image>());
        // Gives Hand0 through Hand6 under a HandSlots parent; the two rows below follow the same
        // pattern with 3 and 16 slots.
        Set(ui, "cardPositionArray", Slots("Hand", 7, canvas.transform));
        Set(ui, "initialSelectionCardPositionArray", Slots("Pick", 3, canvas.transform));
        Set(ui, "playerCardPositionArray", Slots("Player", 16, canvas.transform));
        // Every label name after the first argument becomes a field "card" + name + "TextLabel",
        // for example AttackRange becomes cardAttackRangeTextLabel. The unit card gets nine
        // labels; the action card gets five and has no stat labels.
        Set(ui, "cardTemplatePrefab", Card("UnitCard", "Level", "Name", "Class", "Attack", "AttackRange", "Health", "MovementRange", "TitleDescription", "Description"));
        Set(ui, "actionCardTemplatePrefab", Card("ActionCard", "Level", "Name", "Class", "TitleDescription", "Description"));

        GameObject card = Root("PlayerCard");
        PlayerCardInterfaceController playerCard = card.AddComponent<PlayerCardInterfaceController>();
        Set(playerCard, "button", card.AddComponent<Button>());
        Set(playerCard, "avatarNameTextLabel", Text("Name", card.transform));
        Set(playerCard, "handTextLabel", Text("Hand", card.transform));
        Set(playerCard, "deckTextLabel", Text("Deck", card.transform));
        Set(playerCard, "staminaTextLabel", Text("Stamina", card.transform));
        Set(playerCard, "avatarBackgroundGraphic", Add<Image>("Background", card.transform));
        Set(playerCard, "avatarGraphic", Add<Image>("Avatar", card.transform));
        Set(playerCard, "avatarIndicator", Add<Image>("Indicator", card.transform));
        // The valid-target label starts inactive and is stored as a GameObject, so the controller
        // has to show it on its own.
        GameObject valid = Text("Targetable", card.transform, "valid target").gameObject;
        valid.SetActive(false);
        Set(playerCard, "cardValid", valid);
        // Prefab returns the root GameObject, so the field gets the whole template rather than its
        // controller.
        Set(ui, "playerCardTemplatePrefab", Prefab(card));

        GameObject toast = Node("Toast", canvas.transform);
        Set(ui, "toastTextBox", Text("ToastText", toast.transform));
        Set(ui, "toastGameObject", toast);
        // The toast is hidden before the canvas is activated, so it never shows at start.
        toast.SetActive(false);
        canvas.SetActive(true);
    }

    // The debug console: ConsolePrint's log overlay (U) and ConsoleCommands' field (Y focuses it, Return runs it).
    public static void BuildConsole()
    {
        GameObject console = Root("DebugConsole");
        ConsolePrint print = console.AddComponent<ConsolePrint>();
        GameObject background = Add<Image>("LogBackground", console.transform).gameObject;
        TextMeshProUGUI log = Text("Log", console.transform);
        Set(print, "text", log);
        Set(print, "imgGO", background);
        Set(print, "textGO", log.gameObject);
        // Log background and text both start hidden; ConsolePrint holds both GameObjects so it can
        // show or hide them.
        background.SetActive(false);
        log.gameObject.SetActive(false);
        ConsoleCommands commands = console.AddComponent<ConsoleCommands>();
        TMP_InputField field = Add<TMP_InputField>("ConsoleField", console.transform);
        // UIElement is the whole console object, not only the input field.
        Set(commands, "UIElement", console);
        Set(commands, "inputField", field);
        Set(commands, "consoleCommandBackground", field.gameObject.AddComponent<Image>());
        console.SetActive(true);
    }

    // The character prefab: the unit with its model, animator and name/attack/range/health labels.
    public static NetworkObject Character()
    {
        GameObject unit = Root("Character");
        // This NetworkObject is what Character returns and what the main and testing controllers
        // receive as their character prefab.
        NetworkObject networkObject = unit.AddComponent<NetworkObject>();
        WelbevexCharacterController character = unit.AddComponent<WelbevexCharacterController>();
        Set(character, "welbevexNetworkTransform", unit.AddComponent<NetworkTransform>());
        GameObject model = Node("Model", unit.transform);
        Set(character, "welbevexModel", model.transform);
        Set(character, "characterRenderer", Renderer("Body", model.transform));
        Animator animator = model.AddComponent<Animator>();
        // Seven clips named like "Idle Generic", each 0.5 s long from Clip's default. The same
        // array goes to both the animator controller and defaultClipRefs, so the character's
        // references are the exact clips the controller holds.
        AnimationClip[] clips = new[] { "Idle", "Move", "Attack", "Special", "Hurt", "Death", "Entry" }.Select(n => Clip(n + " Generic")).ToArray();
        animator.runtimeAnimatorController = new RuntimeAnimatorController { name = "Welbevex", animationClips = clips };
        Set(character, "welbevexAnimator", animator);
        Set(character, "defaultClipRefs", clips);

        GameObject labels = Node("Labels", unit.transform);
        WelbevexInterfaceController ui = labels.AddComponent<WelbevexInterfaceController>();
        // The label controller and the character point at each other: `ui.character` here and
        // `character.interfaceController` below.
        Set(ui, "character", character);
        Set(ui, "nameValue", Add<TextMeshPro>("UnitName", labels.transform));
        Set(ui, "attackDamageValue", Add<TextMeshPro>("UnitAttack", labels.transform));
        Set(ui, "attackRangeValue", Add<TextMeshPro>("UnitRange", labels.transform));
        Set(ui, "healthValue", Add<TextMeshPro>("UnitHealth", labels.transform));
        Set(ui, "nameBackgroundMesh", Renderer("NameBackground", labels.transform));
        Set(character, "interfaceController", ui);
        // Registered as a prefab only after every field is wired.
        Prefab(unit);
        return networkObject;
    }

    /// <summary>
    /// The parent (for example "PickSlots") gets SlotNames, which renames whatever lands in the
    /// slots. Only the slot children are returned, not the parent.
    /// </summary>
    private static GameObject[] Slots(string name, int count, Transform canvas)
    {
        GameObject parent = Node(name + "Slots", canvas);
        parent.AddComponent<SlotNames>();
        return Enumerable.Range(0, count).Select(i => Node(name + i, parent.transform)).ToArray();
    }

    private static GameObject Card(string name, params string[] labels)
    {
        GameObject card = Root(name);
        CardInterfaceScript script = card.AddComponent<CardInterfaceScript>();
        Set(script, "cardButton", card.AddComponent<Button>());
        Set(script, "cardGraphicImage", Add<Image>("Graphic", card.transform));
        Set(script, "greenlight", Add<Image>("Greenlight", card.transform));
        foreach (string label in labels)
        {
            // Each label gets its own text object named after the label, so names repeat across
            // the two card templates but not within one.
            Set(script, "card" + label + "TextLabel", Text(label, card.transform));
        }
        return Prefab(card);
    }

    public static MeshRenderer Renderer(string name, Transform parent)
    {
        MeshRenderer renderer = Add<MeshRenderer>(name, parent);
        // Each renderer gets its own new material, named after its object.
        renderer.material = new Material { name = name };
        return renderer;
    }

    /// <summary>
    /// Defaults to 0.5 s; RegisterArt passes 1.5 s for the attack clips.
    /// </summary>
    public static AnimationClip Clip(string name, float length = 0.5f) => new AnimationClip { name = name, length = length };

    /// <summary>
    /// Passes root to PlayerLoop.AsPrefab and activates the object that call returns. It returns
    /// root as given, so callers can chain GetComponent on it.
    /// </summary>
    public static GameObject Prefab(GameObject root)
    {
        PlayerLoop.AsPrefab(root).SetActive(true);
        return root;
    }

    /// <summary>
    /// For example "prefabs/coffee" becomes streamingAssetsPath combined with
    /// "AssetBundles/prefabs/coffee".
    /// </summary>
    private static string Asset(string path) => Path.Combine(Application.streamingAssetsPath, "AssetBundles/" + path);

    // The asset bundles are missing art: blank placeholders for each path the scripts load.
    public static void RegisterArt()
    {
        // For each of the four units, one bundle at "animations/<unit>" with clips MOV, ATK, SPC
        // and IDL, such as "ATK_dancer". ATK clips last 1.5 s and the rest 0.5 s.
        foreach (string unit in new[] { "martialartist", "musician", "dancer", "magician" })
        {
            AssetBundle.Register(Asset("animations/" + unit), new[] { "MOV", "ATK", "SPC", "IDL" }.Select(key => (Object)Clip(key + "_" + unit, key == "ATK" ? 1.5f : 0.5f)).ToArray());
        }
        // Coffee and alarm clock share one controller type, and so do dim sum and durian. Each
        // gets its own prefab and path.
        Effect<Coffee_ActionController>("coffee");
        Effect<Coffee_ActionController>("alarmclock");
        Effect<DimSum_ActionController>("dimsum");
        Effect<DimSum_ActionController>("durian");
        Effect<Spotlight_ActionController>("spotlight");

        // The projectile carries a NetworkObject, is wired with particles and a model renderer,
        // and is registered under "projectiles/musicianbasic".
        GameObject projectile = Root("MusicianProjectile");
        projectile.AddComponent<NetworkObject>();
        Projectile script = projectile.AddComponent<Projectile>();
        Set(script, "particles", Add<ParticleSystem>("Particles", projectile.transform));
        Set(script, "model", Renderer("Model", projectile.transform));
        AssetBundle.Register(Asset("projectiles/musicianbasic"), Prefab(projectile));
    }

    /// <summary>
    /// The MonoBehaviour constraint lets AddComponent take T. Every effect's "duration" is set to 1
    /// second.
    /// </summary>
    private static void Effect<T>(string name) where T : MonoBehaviour
    {
        GameObject effect = Root(name);
        Set(effect.AddComponent<T>(), "duration", 1f);
        AssetBundle.Register(Asset("prefabs/" + name), Prefab(effect));
    }
}

// Names each card a slot holds after the slot (Hand0..Hand6, Pick0..Pick2, Player0..Player15; its labels e.g. Hand0Name),
// so a player can press it and read it with show: the canvas instantiates its cards from shared templates.
public class SlotNames : MonoBehaviour
{
    /// <summary>
    /// Runs in LateUpdate, after every Update of the frame, so cards instantiated into a slot are
    /// renamed in the same frame.
    /// </summary>
    private void LateUpdate()
    {
        foreach (Transform slot in transform)
        {
            // GetComponentsInChildren includes the slot itself, which the Where filter drops;
            // inactive children are included.
            foreach (Transform t in slot.GetComponentsInChildren<Transform>(true).Where(t => t != slot))
            {
                // Buttons take the slot name exactly, and other objects get the slot name as a
                // prefix once. For example, "Name" under Hand0 becomes "Hand0Name". On later
                // frames the StartsWith check leaves it alone, so the prefix never doubles.
                t.name = t.GetComponent<Button>() != null ? slot.name : t.name.StartsWith(slot.name) ? t.name : slot.name + t.name;
            }
        }
    }
}
