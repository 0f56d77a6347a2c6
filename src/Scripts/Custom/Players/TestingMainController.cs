/*
 * Spawns networked characters on a grid and keeps a lookup from each spawned NetworkObject to its
 * character controller. Awake makes the first instance the static Instance and destroys later
 * copies. SpawnCharacter proceeds only on the state authority and only for a free cell; Fusion
 * then runs the before-spawn initializer, which copies the card's stats into the controller,
 * colours it by owning player and registers it in the pathfinding grid.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fusion;

public class TestingMainController : NetworkBehaviour
{
    public static TestingMainController Instance { get; private set; }

    [SerializeField]
    private NetworkObject characterPrefab;

    /// <summary>
    /// Filled by the before-spawn initializer; created in Awake only on the instance that becomes
    /// Instance.
    /// </summary>
    private Dictionary<NetworkObject, WelbevexCharacterController> welbevexCharacterControllerReferences;

    private void Awake()
    {
        if(Instance != null)
        {
            Debug.Log("More that one MainGameplayController");
            // Destroying the duplicate keeps Instance pointing at the first one.
            Destroy(gameObject);
        } else
        {
            Instance = this;

            welbevexCharacterControllerReferences = new Dictionary<NetworkObject, WelbevexCharacterController>();
        }
    }

    public override void Spawned ()
    {
        
    }

    private void Update()
    {
        
    }

    public NetworkObject SpawnCharacter(GridPosition gp, PlayerRef pref, int characterId)
    {
        if(!HasStateAuthority)
        {
            Log.Debug("Non-State Authority attempting to spawn a unit (not inherently wrong, but wrong in this context)");
            return null;
        }

        if(PathfindingController.Instance.IsOccupiedPrimitive(gp)) 
        {
            Log.Debug("You can't spawn a unit on an occupied gridPosition");
            return null;
        }
        // Position is cell index times cell size at height 1, so with a cell size of 2 cell (3,4)
        // spawns at (6,1,8); the lambda runs before Spawned is called on the new object.
        NetworkObject character = Runner.Spawn(characterPrefab,
            new Vector3(gp.x * GridMakerConstants.cellSize, 1, gp.y * GridMakerConstants.cellSize), 
            Quaternion.identity, 
            pref, 
            (runner, obj) => CharacterControllerInitialize_BeforeSpawn(runner, obj, gp, pref, characterId));

        return character;
    }

    private void CharacterControllerInitialize_BeforeSpawn(NetworkRunner runner, NetworkObject obj, GridPosition gp, PlayerRef pref, int charId)
    {
        WelbevexCharacterController script = obj.GetComponent<WelbevexCharacterController>(); 
        CardModel cm = CardModel.GetCardData(charId);
        script.SetGridPosition(new GridPositionFusion(gp));

        // The owner's raw PlayerRef value becomes the faction and also picks the colour below.
        script.Faction = pref.RawEncoded;

        script.SetMaxStamina(StaticGameProperties.CHARACTER_STAMINA);
        script.SetCurrentStamina(StaticGameProperties.CHARACTER_STAMINA);

        script.CharacterId = charId;
        script.Name = cm.Name;
        script.ClassName = cm.ClassName;
        script.MovementType = cm.MovementStats.MovementId;
        script.MovementRange = cm.MovementStats.MovementRange;
        // Base values keep the card's stats beside the current ones, which start out equal.
        script.BaseMovementRange = cm.MovementStats.MovementRange;
        script.MovementBlockedCharacter = false;
        script.AttackType = cm.AttackStats.AttackId;
        script.AttackDamage = cm.AttackStats.AttackPower;
        script.AttackRange = cm.AttackStats.AttackRange;
        script.BaseAttackDamage = cm.AttackStats.AttackPower;
        script.BaseAttackRange = cm.AttackStats.AttackRange;
        script.AttackBlockedCharacter = false;
        script.SpecialType = cm.SpecialStats.SpecialId;
        script.SpecialBlockedCharacter = false;
        script.HealthType = cm.HealthStats.HealthId;
        script.BaseMaxHealth = cm.HealthStats.MaxHealth;
        script.CurrentHealth = cm.HealthStats.MaxHealth;      //When initalized, show full health
        script.CurrentMaxHealth = cm.HealthStats.MaxHealth;

        script.CurrentAuraId = cm.AuraStats.AuraId;

        script.EntryId = cm.EntryStats.EntryId;

        script.EncoreId = cm.EncoreStats.EncoreId;

        // The indexer overwrites an existing entry for the same object instead of throwing.
        welbevexCharacterControllerReferences[obj] = script;

        // Raw values 1, 2 and 3 give green, magenta and red at 200/255 ≈ 0.78 intensity; any other
        // value gives black.
        switch(pref.RawEncoded){
            case 1:
                script.characterColor = new Color(0f,200f / 255f,0f);
                break;
            case 2:
                script.characterColor = new Color(200f / 255f, 0f, 200f / 255f);
                break;
            case 3:
                script.characterColor = new Color(200f / 255f, 0f, 0f);
                break;
            default:
                script.characterColor = new Color(0f,0f,0f);
                break;
        }

        // Registers the object's network id at its starting cell in the pathfinding grid.
        PathfindingController.Instance.CharacterInitialSpawnOnGrid(gp, obj.Id);
    }

    /// <summary>
    /// Lets callers without a MonoBehaviour start a coroutine that runs on this object.
    /// </summary>
    public void RunCoroutine(IEnumerator coroutine)
    {
        StartCoroutine(coroutine);
    }
}
