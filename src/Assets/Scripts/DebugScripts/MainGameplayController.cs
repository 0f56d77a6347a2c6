/*
 * Runs a turn-based grid match over Photon Fusion, and all game rules run on the state authority.
 * On spawn the authority builds the turn order from the staging server's player list and spawns
 * one player controller per active player plus the reserved walls. It then waits in
 * FixedUpdateNetwork until every player has sent a ready RPC, and ends the opening turn to start
 * play. Clients send action RPCs (move, attack, special, card, buff), and each one checks that the
 * sender owns the current turn before checking blocks and stamina. RPC_EndTurn advances the turn
 * system, handles turn-zero unit placement and forfeits, refills stamina and draws cards. Queued
 * animations hold back IsInputValid and pause the turn timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Fusion;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Rendering;

/**
 * MainGameplayController exists for the 'tossing around helpful variables' goal
 *
 * Currently:
 * - Holds player turn state
 * - Holds a reference to the map of available tiles and which characters are at them
 */
public class MainGameplayController : NetworkBehaviour, ITurnSystem
{
    [SerializeField] private float turnDuration;
    /// <summary>
    /// Network prefab spawned by SpawnCharacter for every unit placed on the grid, with input
    /// authority given to the owning player.
    /// </summary>
    [SerializeField] private NetworkObject characterPrefab;
    /// <summary>
    /// Network prefab spawned once per active player in Spawned; its initialization runs in
    /// PlayerControllerInitialize_BeforeSpawn.
    /// </summary>
    [SerializeField] private NetworkObject playerControllerPrefab;
    /// <summary>
    /// Network prefab spawned once for each reserved wall position the grid controller reports.
    /// </summary>
    [SerializeField] private NetworkObject wallPrefab;

    // Player Properties
    public float TurnTimeRemaining(NetworkRunner runner)
    {
        // RemainingTime gives null when the timer isn't running, for example after
        // FixedUpdateNetwork sets it to TickTimer.None on expiry.
        var turnTimeRemaining = TurnTimer.RemainingTime(runner);
        if (turnTimeRemaining != null)
        {
            return turnTimeRemaining.Value;;
        }

        // -1 tells callers there is no running timer, since a real remaining time is never
        // negative.
        return -1;
    }

    // Spawned References
    private Dictionary<NetworkObject, WelbevexCharacterController> welbevexCharacterControllerReferences; // CharacterReferences reference only on server
    /// <summary>
    /// Filled by PlayerControllerInitialize_BeforeSpawn. Every RPC reads it with the indexer, so a
    /// PlayerRef that never got a controller throws KeyNotFoundException.
    /// </summary>
    private Dictionary<PlayerRef, FusionGameplayPlayerController> playerControllerReferences; // CharacterReferences reference only on server

    // FusionGameplayPlayerController References
    private Dictionary<int, List<PlayerRef>> factionPlayerMap;

    // Turn System
    private TurnSystem turnSystem;

    /// <summary>
    /// Networked, so every peer sees the new value, and each change runs OnTurnChange on each peer.
    /// The authority writes it at the end of RPC_EndTurn, and on the turn-zero path inside it.
    /// </summary>
    [Networked(OnChanged = nameof(OnTurnChange))] public PlayerRef CurrentPlayerTurn { get; set; } = default;
    /// <summary>
    /// Holds -1 until the first full RPC_EndTurn copies the turn system's cycle count into it.
    /// </summary>
    [Networked] public int CurrentTurnCycle { get; set; } = -1;
    /// <summary>
    /// Restarted with TURN_DURATION whenever a turn begins, stretched tick by tick while animations
    /// play, and reset to None once it expires.
    /// </summary>
    [Networked] public TickTimer TurnTimer { get; set; }
    /// <summary>
    /// Stays false until every ready check passes. While false, FixedUpdateNetwork only polls
    /// readiness and runs no animation or timer logic.
    /// </summary>
    private bool gameStarted = false;

    /// <summary>
    /// Non-null while a sequential animation wrapper is running. RunAnimation clears it when the
    /// inner coroutine ends, which is how FixedUpdateNetwork detects that the animation finished.
    /// </summary>
    private IEnumerator animationSequentialHandler;

    // IsInputValid is use by every LocationActionBehaviour to determine if we need to turn on listener
    // And is used by this class to control when to end the turn (hint it starts as the listener is turned off)
    [SerializeField] [Networked(OnChanged = nameof(OnAnimationResolvePrimitive))] public NetworkBool IsInputValid {  get; private set; }

    /// <summary>
    /// Raised on the authority in RPC_EndTurn after the new player's stamina is refilled. On the
    /// normal path this happens before CurrentPlayerTurn is reassigned, so handlers should read the
    /// players from the event args.
    /// </summary>
    public event EventHandler<TurnChangeEventArgs> OnTurnStart;
    /// <summary>
    /// Raised before the turn system passes the turn; the args carry the outgoing player's faction
    /// and remaining stamina.
    /// </summary>
    public event EventHandler<TurnChangeEventArgs> OnTurnEnd;
    /// <summary>
    /// Raised after the turn system has advanced. On the turn-zero path, CurrentPlayerTurn is
    /// already updated when it fires.
    /// </summary>
    public event EventHandler<TurnChangeEventArgs> OnTurnEndResolve;
    /// <summary>
    /// Raised on each peer by OnTurnChange, carrying the old and new player refs as integers.
    /// </summary>
    public event EventHandler<TurnChangeEventPrimitiveArgs> OnTurnEndPrimitive;
    /// <summary>
    /// Raised by OnAnimationResolvePrimitive only when IsInputValid changes from false to true.
    /// </summary>
    public event EventHandler OnAnimationsResolve;

    // Animation Logic
    private Queue<IEnumerator> animationSequentialQueue = new Queue<IEnumerator>();
    /// <summary>
    /// Recomputed at the start of every authority tick from animationSequentialHandler.
    /// </summary>
    private bool IsSequentialAnimating = false;
    private Queue<IEnumerator> animationConcurrentQueue = new Queue<IEnumerator>();
    /// <summary>
    /// Counts concurrent animations that are still running. Any value above zero counts as busy,
    /// which freezes the timer and blocks input.
    /// </summary>
    private int concurrentAnimationCount = 0;
    private bool IsConcurrentAnimating = false;
    /// <summary>
    /// Only queues the animation. FixedUpdateNetwork starts queued animations one at a time, and
    /// only when nothing else is animating.
    /// </summary>
    public void EnqueueSequentialAnimation(IEnumerator animationCoroutine) => animationSequentialQueue.Enqueue(animationCoroutine);

    public void EnqueueConcurrentAnimation(IEnumerator animationCoroutine)
    {
        // The count rises before the coroutine starts, so the next tick already treats this
        // animation as active.
        concurrentAnimationCount++;
        // Concurrent animations start at once, overlapping each other and any sequential animation
        // that is running.
        StartCoroutine(RunConcurrentAnimation(animationCoroutine));
    }

    private IEnumerator RunAnimation(IEnumerator animationCoroutine)
    {
        // yield return on a nested StartCoroutine suspends this wrapper until the inner animation
        // completes.
        yield return StartCoroutine(animationCoroutine);
        // Clearing the handler is the only signal that lets the next queued sequential animation
        // start.
        animationSequentialHandler = null;
    }

    private IEnumerator RunConcurrentAnimation(IEnumerator animationCoroutine)
    {
        yield return StartCoroutine(animationCoroutine);
        // Decrements only after the inner coroutine ends, so a coroutine that never finishes keeps
        // the count above zero.
        concurrentAnimationCount--;
    }

    //RpcSources.Proxies (Client Auth requests RPC), RpcTargets.StateAuthority
    //RpcSources.InputAuthority (Server Auth requests RPC), RpcTargets.StateAuthority
    //RpcSources.StateAuthority (Server Auth requests RPC), RpcTargets.InputAuthority
    //RpcSources.All (Server/Client Auth requests RPC), RpcTargets.All

    //RpcProxy -> Server/RpcState (get permission for action) ->
    //RpcState -> Proxy (animate?)
    //RpcState -> Input (animate?)

    private Dictionary<PlayerRef, bool> gameStartReadyCheck;
    /// <summary>
    /// Card ids offered to the player placing a unit on turn zero. RPC_EndTurn sets them from
    /// InitialFindUnits; RPC_PlayInitialUnit checks requests against them, and the random fallback
    /// picks from them.
    /// </summary>
    private int[] pregameUnitIds;
    /// <summary>
    /// Set when the turn-zero player places a unit, and reset for each new turn-zero player.
    /// RPC_EndTurn reads it to decide whether to place a random unit.
    /// </summary>
    private bool pregameUnitSelected = false;

    /// <summary>
    /// Points to the first instance that woke; other scripts reach the controller through it.
    /// </summary>
    public static MainGameplayController Instance { get; private set; }

    private void Awake()
    {
        // A second instance destroys its own GameObject, leaving Instance pointing at the first.
        if (Instance != null)
        {
            Debug.Log($"More that one {nameof(MainGameplayController)}");
            Destroy(this.gameObject);
        }
        else
        {
            Instance = this;
        }
    }

    public override void Spawned()
    {
        base.Spawned();
        // Clients stop here, so turnSystem and all reference dictionaries exist only on the state
        // authority.
        if (!HasStateAuthority) return;

        // The turn order comes from the staging server's player map, and the first current player
        // is read from it right away.
        turnSystem = new TurnSystem(FusionStagingServerController.Instance.GetPlayerListMap());
        CurrentPlayerTurn = turnSystem.GetCurrentPlayerTurn();
        TurnTimer = TickTimer.CreateFromSeconds(Runner, StaticGameProperties.TURN_DURATION);

        welbevexCharacterControllerReferences = new Dictionary<NetworkObject, WelbevexCharacterController>();
        factionPlayerMap = new Dictionary<int, List<PlayerRef>>();
        gameStartReadyCheck = new Dictionary<PlayerRef, bool>();
        playerControllerReferences = new Dictionary<PlayerRef, FusionGameplayPlayerController>();

        var activePlayerRefs = turnSystem.GetActivePlayers();
        var playerInfo = FusionStagingServerController.Instance.GetPlayerListMap();
        var playerSpawnPositions = GridGameplayController.Instance.GetReservedPlayerPositions;
        // The i-th active player takes the i-th reserved spawn position, so the reserved list
        // needs at least as many entries as there are players.
        for (int i = 0; i < activePlayerRefs.Length; i++)
        {
            // Every player starts not ready; RPC_PlayerControllerReadyCheck flips the flag once
            // that player's controller reports in.
            gameStartReadyCheck[activePlayerRefs[i]] = false;
            SpawnPlayer(activePlayerRefs[i], playerInfo, playerSpawnPositions[i]);
        }

        var wallPositions = GridGameplayController.Instance.ReservedWallPositions;
        foreach (var wallPosition in wallPositions)
        {
            SpawnWall(wallPosition);
        }

        // The first tick then runs the ready check instead of the gameplay branch.
        gameStarted = false;
    }

    public override void FixedUpdateNetwork()
    {
        // Turn flow, animation scheduling and the timer run only on the authority; clients see the
        // results through networked properties.
        if (!HasStateAuthority) return;

        // if game is in 'starting the game' mode
        if (!gameStarted)
        {
            // ANDs every ready flag together. An empty dictionary leaves it true, so the game
            // would start at once.
            var gameReadyCheck = true;
            foreach (var readyCheck in gameStartReadyCheck.Values)
            {
                gameReadyCheck &= readyCheck;
            }

            if (gameReadyCheck)
            {
                // Passes CurrentPlayerTurn as the sender, so the call clears RPC_EndTurn's turn
                // check and opens the first real turn.
                RPC_EndTurn(CurrentPlayerTurn);
                gameStarted = true;
            }
        }
        else
        {
            // Both flags are recomputed from live state every tick rather than trusted from the
            // last tick.
            IsConcurrentAnimating = concurrentAnimationCount > 0;
            IsSequentialAnimating = animationSequentialHandler != null;

            // if no animations are playing, check if one is in our queue and start it
            if (!IsSequentialAnimating && !IsConcurrentAnimating)
            {
                // At most one sequential animation starts per tick, and none starts while a
                // concurrent animation runs.
                if (animationSequentialQueue.Count > 0)
                {
                    var animation = animationSequentialQueue.Dequeue();
                    animationSequentialHandler = RunAnimation(animation);

                    StartCoroutine(animationSequentialHandler);
                    // Set at once so the input and timer checks below treat this tick as busy.
                    IsSequentialAnimating = true;
                }
            }

            // set IsInputValid to true if there are no active animations
            IsInputValid = !IsSequentialAnimating && !IsConcurrentAnimating;

            // extend turn timer if there is an active animation
            if (IsSequentialAnimating || IsConcurrentAnimating)
            {
                // The timer is recreated with its remaining time plus one tick, which freezes the
                // countdown during animations. For example, 12.0 s left with a 1/60 s delta gives
                // a fresh 12.0167 s timer, so about 12.0 s remain next tick.
                var timerLeftover = TurnTimer.RemainingTime(Runner);
                if (timerLeftover != null)
                {
                    TurnTimer = TickTimer.CreateFromSeconds(Runner, timerLeftover.Value + Runner.Simulation.DeltaTime);
                }
            }

            // if the turn timer expires, end the player's turn
            if (TurnTimer.Expired(Runner))
            {
                // Cleared first, because a None timer never reports Expired, so the force-end
                // request goes out only once.
                TurnTimer = TickTimer.None;
                // The turn ends through the current player's controller RPC, not by calling
                // RPC_EndTurn directly.
                playerControllerReferences[CurrentPlayerTurn].RPC_ForceEndTurn();
            }
        }
    }

    public bool IsLocalPlayerTurn()
    {
        // Works on any peer because CurrentPlayerTurn is networked; each peer compares it with its
        // own local player.
        return CurrentPlayerTurn == Runner.LocalPlayer;
    }

    public PlayerRef GetCurrentPlayerRef()
    {
        return CurrentPlayerTurn;
    }

    [Rpc(RpcSources.InputAuthority | RpcSources.Proxies | RpcSources.StateAuthority, RpcTargets.StateAuthority)]
    public void RPC_SpawnUnit(GridPositionFusion gpf, PlayerRef sender, int characterId)
    {
        // Only the player whose turn it is may spawn. The request is logged and dropped otherwise.
        if (sender != CurrentPlayerTurn)
        {
            Log.Debug(
                $"Player attempting to create unit on grid when its not their turn. Not a valid input.");
        }
        else
        {
            // SpawnCharacter returns null without spawning when the cell is occupied, and that
            // result is ignored here.
            SpawnCharacter(new GridPosition(gpf), sender, characterId);
        }
    }

    [Rpc(RpcSources.InputAuthority | RpcSources.Proxies | RpcSources.StateAuthority, RpcTargets.StateAuthority)]
    public void RPC_MoveUnit(NetworkObject source, GridPositionFusion[] gpfs, PlayerRef sender)
    {
        if (sender != CurrentPlayerTurn)
        {
            Log.Debug(
                "Player attempting to call move action from a character when its not their turn. Not a valid input.");
        }
        else
        {
            // Checks run in a fixed order: turn, action present, faction, ValidateAction, unit
            // block, unit stamina, player block, player stamina. The first failure logs an error
            // and changes nothing.
            var senderPlayerController = playerControllerReferences[sender];
            var characterController = welbevexCharacterControllerReferences[source];
            var movementAction = welbevexCharacterControllerReferences[source].GetAction(ActionKeys.MOVEMENT);
            // The joined cell list is used only in error messages.
            var moveGpcString = String.Join(" | ", gpfs.Select(gpf => gpf.ToString()));
            if (movementAction == null)
            {
                Log.DebugError(
                    "Player attempting to call a move action on a unit without an attached move action. Input should not be possible on a legitimate client");
            }
            else
            {
                var movementGps = gpfs.Select(gpf => new GridPosition(gpf)).ToArray();
                // Factions come from the owner's PlayerRef.RawEncoded, so this rejects moving
                // another player's unit.
                if (characterController.Faction != senderPlayerController.Faction)
                {
                    Debug.LogError("Player attempting to move a unit that isn't theirs. Not a valid input.");
                }
                else if (!movementAction.ValidateAction( movementGps))
                {
                    Debug.LogError(
                        $"Server failed to validate user request to move to {moveGpcString}. Check Previous LogError for Reason.");
                }
                else if (characterController.MovementBlockedCharacter)
                {
                    Debug.LogError(
                        $"Unit is Movement Locked, this input should not have been possible");
                }
                else if (characterController.CurrentStamina < movementAction.StaminaCost)
                {
                    Debug.LogError(
                        $"Insufficient Stamina on the unit");
                }
                else if (senderPlayerController.MovementBlockedPlayer)
                {
                    Debug.LogError(
                        $"Player Controller is movement blocked, they should not be able to issue a move order on this turn");
                }
                else if (senderPlayerController.CurrentStamina < movementAction.StaminaCost)
                {
                    Debug.LogError(
                        $"Player Controller has insufficient stamina to carry out this request to move to {moveGpcString}.");
                }
                else
                {
                    // The cost is charged to both the player and the unit. With cost 2, player
                    // stamina 5 and unit stamina 3, they end at 3 and 1. Stamina is deducted
                    // before the action runs.
                    senderPlayerController.SetCurrentStamina(senderPlayerController.CurrentStamina - movementAction.StaminaCost);
                    characterController.SetCurrentStamina(characterController.CurrentStamina - movementAction.StaminaCost);
                    movementAction.Invoke(movementGps);
                }
            }
        }
    }

    [Rpc(RpcSources.InputAuthority | RpcSources.Proxies | RpcSources.StateAuthority, RpcTargets.StateAuthority)]
    public void RPC_AttackUnit(NetworkObject source, GridPositionFusion[] gpfs, PlayerRef sender)
    {
        if (sender != CurrentPlayerTurn)
        {
            Debug.LogError("Player attempting to call attack action from a character when its not their turn. Not a valid input.");
        }
        else
        {
            // Follows the same validation order and dual stamina charge as RPC_MoveUnit, but uses
            // the attack action and attack blocks.
            var senderPlayerController = playerControllerReferences[sender];
            var characterController = welbevexCharacterControllerReferences[source];
            var attackAction = welbevexCharacterControllerReferences[source].GetAction(ActionKeys.ATTACK);
            var attackGpcString = String.Join(" | ", gpfs.Select(gpf => gpf.ToString()));
            if (attackAction == null)
            {
                Log.DebugError("Player attempting to call an attack action on a unit without an attached move action. Input should not be possible on a legitimate client");
            }
            else
            {
                var attackGps = gpfs.Select(gpf => new GridPosition(gpf)).ToArray();
                if (characterController.Faction != senderPlayerController.Faction)
                {
                    Debug.LogError("Player attempting to attack a unit that isn't theirs. Not a valid input.");
                }
                else if (!attackAction.ValidateAction(attackGps))
                {
                    Debug.LogError($"Server failed to validate user request to attack {attackGpcString}. Perhaps there is no valid enemy to attack there?  Likely Desync");
                }
                else if (characterController.AttackBlockedCharacter)
                {
                    Debug.LogError($"Unit is Attack Locked, this input should not have been possible");
                }
                else if (characterController.CurrentStamina < attackAction.StaminaCost)
                {
                    Debug.LogError($"Insufficient Stamina on the unit");
                }
                else if (senderPlayerController.AttackBlockedPlayer)
                {
                    Debug.LogError($"Player Controller is attack blocked, they should not be able to issue an attack order on this turn");
                }
                else if (senderPlayerController.CurrentStamina < attackAction.StaminaCost)
                {
                    Debug.LogError($"Player Controller has insufficient stamina to carry out this request to move to {attackGpcString}.");
                }
                else
                {
                    // The attack cost comes off both pools before Invoke, so handlers that read
                    // stamina see the reduced values.
                    senderPlayerController.SetCurrentStamina(senderPlayerController.CurrentStamina - attackAction.StaminaCost);
                    characterController.SetCurrentStamina(characterController.CurrentStamina - attackAction.StaminaCost);
                    attackAction.Invoke(attackGps);
                }
            }
        }
    }

    [Rpc(RpcSources.InputAuthority | RpcSources.Proxies | RpcSources.StateAuthority, RpcTargets.StateAuthority)]
    public void RPC_SpecialUnit(NetworkObject source, GridPositionFusion[] gpfs, PlayerRef sender)
    {
        if (sender != CurrentPlayerTurn)
        {
            Debug.LogError("Player attempting to call special action from a character when its not their turn. Not a valid input.");
        }
        else
        {
            // Mirrors RPC_MoveUnit for the unit's special action, checking the special block flags
            // on the unit and the player.
            var senderPlayerController = playerControllerReferences[sender];
            var characterController = welbevexCharacterControllerReferences[source];
            var specialAction = welbevexCharacterControllerReferences[source].GetAction(ActionKeys.SPECIAL);
            var specialGpcString = String.Join(" | ", gpfs.Select(gpf => gpf.ToString()));
            if (specialAction == null)
            {
                Log.DebugError("Player attempting to call a special action on a unit without an attached move action. Input should not be possible on a legitimate client");
            }
            else
            {
                var specialGps = gpfs.Select(gpf => new GridPosition(gpf)).ToArray();
                if (characterController.Faction != senderPlayerController.Faction)
                {
                    Debug.LogError("Player attempting to special a unit that isn't theirs. Not a valid input.");
                }
                else if (!specialAction.ValidateAction(specialGps))
                {
                    Debug.LogError($"Server failed to validate user request to special attack on {specialGpcString}. Perhaps it isn't a valid square? Likely Desync");
                }
                else if (characterController.SpecialBlockedCharacter)
                {
                    Debug.LogError($"Unit is Special Locked, this input should not have been possible");
                }
                else if (characterController.CurrentStamina < specialAction.StaminaCost)
                {
                    Debug.LogError($"Insufficient Stamina on the unit");
                }
                else if (senderPlayerController.SpecialBlockedPlayer)
                {
                    Debug.LogError($"Player Controller is special action is blocked, player should not be able to issue a special order on this turn");
                }
                else if (senderPlayerController.CurrentStamina < specialAction.StaminaCost)
                {
                    Debug.LogError($"Player Controller has insufficient stamina to carry out this request to move to {specialGpcString}.");
                }
                else
                {
                    // Both the player and the unit pay the special action's cost before it runs.
                    senderPlayerController.SetCurrentStamina(senderPlayerController.CurrentStamina - specialAction.StaminaCost);
                    characterController.SetCurrentStamina(characterController.CurrentStamina - specialAction.StaminaCost);
                    specialAction.Invoke(specialGps);
                }
            }
        }
    }

    [Rpc(RpcSources.InputAuthority | RpcSources.Proxies | RpcSources.StateAuthority, RpcTargets.StateAuthority)]
    public void RPC_PlayCard(PlayerRef sender, GridPositionFusion[] targetGridPositions, int cardPosition)
    {
        if (sender != CurrentPlayerTurn)
        {
            Debug.LogError(
                    "Player attempting to call special action from a character when its not their turn. Not a valid input.");
        }
        else
        {
            // Plays a card from the sender's own hand, at cardPosition. No unit is involved, so
            // only player-level blocks and stamina are checked.
            GridPosition[] targetGriPositions = targetGridPositions.Select(gpf => new GridPosition(gpf)).ToArray();
            // The card comes from the sender's controller, so the same index can name different
            // cards for different players.
            ICardAction card = playerControllerReferences[sender].GetLocalPlayerCard(cardPosition);
            int staminaCost = card.StaminaCost;
            string gpcString = String.Join(" | ", targetGriPositions.Select(gp => gp.ToString()));

            if (!card.ValidateAction(targetGriPositions))
            {
                Debug.LogError(
                    $"Server failed to validate user request to Play Card on {gpcString}. Perhaps it isn't a valid square? Likely Desync");
            }
            else if (playerControllerReferences[sender].PlayerActionBlockedPlayer)
            {
                Debug.LogError(
                    $"Player Controller is Play Card Action blocked, player should not have been able to issue this PlayCard order this turn");
            }
            else if (playerControllerReferences[sender].CurrentStamina < staminaCost)
            {
                Debug.LogError(
                    $"Player Controller has insufficient stamina (cost={staminaCost}) to carry out this request to move to {gpcString}.");
            }
            else
            {
                // Only the player's stamina is charged, and only after validation succeeds;
                // PlayCard then resolves the card.
                playerControllerReferences[sender].SetCurrentStamina(
                    playerControllerReferences[sender].CurrentStamina - staminaCost);
                playerControllerReferences[sender].PlayCard(sender, targetGriPositions, cardPosition);
            }
        }
    }

    [Rpc(RpcSources.InputAuthority | RpcSources.Proxies | RpcSources.StateAuthority, RpcTargets.StateAuthority)]
    public void RPC_PlayInitialUnit(PlayerRef sender, GridPositionFusion[] targetGridPositions, int cardId)
    {
        // Turn-zero unit placement needs the current turn, turn cycle 0, and a card id from the
        // current offer.
        if (sender != CurrentPlayerTurn)
        {
            Debug.LogError("Player attempting to play an initial unit when its not their turn. Not a valid input.");
        }
        else if (turnSystem.GetCurrentTurnCycleCount() > 0)
        {
            Debug.LogError("Not turn 0, should not be able to call this RPC");
        }
        else if (!pregameUnitIds.Contains(cardId))
        {
            Debug.LogError("Player requested a card which isn't among the 3 allowed cards");
        }
        else
        {
            var playerController = playerControllerReferences[sender];
            GridPosition[] targetGriPositions = targetGridPositions.Select(gpf => new GridPosition(gpf)).ToArray();
            string gpcString = String.Join(" | ", targetGriPositions.Select(gp => gp.ToString()));
            // Builds a fresh action object by reflection from the card data's action type, and
            // Setup binds it to the requesting player.
            ICardAction card = Activator.CreateInstance(CardModel.GetCardData(cardId).CardAction) as ICardAction;
            card.Setup(playerController);
            int staminaCost = card.StaminaCost;

            if (!card.ValidateAction(targetGriPositions))
            {
                Debug.LogError(
                    $"Server failed to validate user request to Play Card on {gpcString}. Perhaps it isn't a valid square? Likely Desync");
            }
            else if (playerController.PlayerActionBlockedPlayer)
            {
                Debug.LogError(
                    $"Player Controller is Play Card Action blocked, player should not have been able to issue this PlayCard order this turn");
            }
            else if (playerController.CurrentStamina < staminaCost)
            {
                Debug.LogError(
                    $"Player Controller has insufficient stamina (cost={staminaCost}) to carry out this request to move to {gpcString}.");
            }
            else
            {
                playerController.SetCurrentStamina(playerController.CurrentStamina - staminaCost);
                card.Invoke(sender, targetGriPositions);
                // Takes the card out of the deck and marks the selection made, so RPC_EndTurn
                // skips the random fallback.
                playerController.InitialRemoveFromDeck(cardId);
                pregameUnitSelected = true;
            }
        }
    }

    /// <summary>
    /// The Rpc attribute sets InvokeResim = true. Calls where pref isn't CurrentPlayerTurn are
    /// rejected, and this also drops a late manual end after the timer has already ended the turn.
    /// </summary>
    [Rpc(RpcSources.InputAuthority | RpcSources.Proxies | RpcSources.StateAuthority, RpcTargets.StateAuthority, InvokeResim = true)]
    public void RPC_EndTurn(PlayerRef pref)
    {
        if (pref != CurrentPlayerTurn)
        {
            Debug.LogError($"Player attemping to end their turn when it isn't their turn. Input should not be possible, maybe their turn timed out and the server ended it for them?. Current turn: {CurrentPlayerTurn}, Attemptor: {pref}");
        }
        else
        {
            // Turn-zero turns and skipped zero cycles clear this flag, so the forfeit check runs
            // only on normal turns.
            var doTurnChangeCheck = true;

            // A turn-zero player who didn't place a unit gets a random offered card placed at a
            // random valid cell for them.
            if (StaticGameProperties.TURN_ZERO_ACTIVE && turnSystem.GetCurrentTurnCycleCount() == 0)
            {
                if (!pregameUnitSelected)
                {
                    var generator = new System.Random();
                    // Random.Next has an exclusive upper bound, so three offered ids give an index
                    // from 0 to 2.
                    var randomUnitSelectedIndex = generator.Next(0, pregameUnitIds.Length);
                    var randomUnitSelected = Activator.CreateInstance(CardModel.GetCardData(pregameUnitIds[randomUnitSelectedIndex]).CardAction) as ICardAction;
                    randomUnitSelected.Setup(playerControllerReferences[CurrentPlayerTurn]);
                    // An empty array is passed as the existing targets when asking the card for
                    // placement cells.
                    var randomListOfTargets = randomUnitSelected.GetValidPositionsPrimitive(new GridPositionFusion[0]);
                    var randomPositions = randomListOfTargets.ToArray();
                    var indexOfPositionToPlayUnit = generator.Next(0, randomPositions.Length);
                    var positionToPlayUnit = randomPositions[indexOfPositionToPlayUnit];
                    randomUnitSelected.Invoke(CurrentPlayerTurn, new GridPosition[]{positionToPlayUnit});
                    playerControllerReferences[CurrentPlayerTurn].InitialRemoveFromDeck(pregameUnitIds[randomUnitSelectedIndex]);
                }
                // A turn-zero end never checks for a forfeit, since units may not be placed yet.
                doTurnChangeCheck = false;
            }

            // Both players are read before any pass, so the event args describe this specific
            // handover.
            var currentTurnPassingPlayer = turnSystem.GetCurrentPlayerTurn();
            var nextTurnPassingPlayer = turnSystem.GetNextPlayerTurn();

            var turnChange = new TurnChangeEventArgs(
                currentTurnPassingPlayer,
                nextTurnPassingPlayer,
                playerControllerReferences[currentTurnPassingPlayer].Faction,
                playerControllerReferences[nextTurnPassingPlayer].Faction,
                playerControllerReferences[currentTurnPassingPlayer].CurrentStamina
            );
            OnTurnEnd?.Invoke(this, turnChange);

            // If turn zero is active and there are more turn zeros, continue
            if (StaticGameProperties.TURN_ZERO_ACTIVE)
            {
                if (turnSystem.IsNextTurnCycleZero())
                {
                    turnSystem.PassTurn();
                    CurrentPlayerTurn = turnSystem.GetCurrentPlayerTurn();
                    OnTurnEndResolve?.Invoke(this, turnChange);
                    
                    // this turn is zero
                    var playerInPower = playerControllerReferences[CurrentPlayerTurn];
                    var playerDeck = playerControllerReferences[CurrentPlayerTurn].ServerSidePlayerDeck;

                    // Get cards from user's deck who's cost is less than 1
                    var units = playerInPower.InitialFindUnits();

                    // With no candidate units the method returns here, after the turn has already
                    // passed and before the timer is restarted.
                    if (units.Length == 0)
                    {
                        Debug.LogError("Deck does not contain a unit card with cost == 1");
                        return;
                    }

                    Debug.Log("getting player 1 to play a 1 cost unit from their deck" + units.Length + "|" + units);
                    pregameUnitIds = units;
                    pregameUnitSelected = false;
                    // The offer goes to the new player's controller; RPC_PlayInitialUnit later
                    // checks the chosen id against pregameUnitIds.
                    playerInPower.RPC_PregameUnitSpawn(units);
                    OnTurnStart?.Invoke(this, turnChange);
                    TurnTimer = TickTimer.CreateFromSeconds(Runner, StaticGameProperties.TURN_DURATION);
                    return;
                }
            }
            else
            {
                // With turn zero disabled, every zero-cycle turn is passed through. The PassTurn
                // in the else branch below then advances one more step.
                if (turnSystem.IsNextTurnCycleZero())
                {
                    while (turnSystem.IsNextTurnCycleZero())
                    {
                        turnSystem.PassTurn();
                    }

                    doTurnChangeCheck = false;
                }
            }

            // The player ending the turn forfeits if they control no units. They are removed from
            // the order and disconnected.
            if (doTurnChangeCheck && VictoryConditionCheck(CurrentPlayerTurn))
            {
                Debug.Log($"The player {CurrentPlayerTurn} has no units in play and has ended their turn, forfeiting the game");
                turnSystem.PassAndRemove();
                Runner.Disconnect(CurrentPlayerTurn);

                // If there is 1 player left at this point, the game is over
                var players = turnSystem.GetActivePlayers();
                // One remaining player is reported as the winner, but play continues.
                if(players.Length == 1)
                {
                    Debug.Log($"GAME OVER, ONLY 1 PLAYER LEFT IN GAME");
                    Debug.Log($"WINNER IS: {players[0]}");
                }
            }
            else
            {
                turnSystem.PassTurn();
            }

            OnTurnEndResolve?.Invoke(this, turnChange);

            // Stamina update
            var newPlayerReference = playerControllerReferences[turnSystem.GetCurrentPlayerTurn()];
            if (newPlayerReference.MaxStamina < StaticGameProperties.MAX_PLAYER_STAMINA)
            {
                // Max stamina grows only from cycle 2 onward, and is capped at MAX_PLAYER_STAMINA.
                // With max 3, an increment of 1 and a cap of 10, it becomes 4; a max already at 10
                // stays there.
                if (turnSystem.GetCurrentTurnCycleCount() > 1)
                {
                    var nextMaxStamina = Mathf.Min(StaticGameProperties.MAX_PLAYER_STAMINA, newPlayerReference.MaxStamina + StaticGameProperties.INCREMENT_PLAYER_STAMINA);
                    newPlayerReference.SetMaxStamina(nextMaxStamina);
                }
            }
            // Current stamina is set to max plus the replenish modifier, so a positive modifier
            // can push it above max.
            newPlayerReference.SetCurrentStamina(newPlayerReference.MaxStamina + newPlayerReference.ReplenishStaminaModifier);

            // Update all character stamina and trigger local update
            foreach (var characterController in welbevexCharacterControllerReferences.Values.ToArray())
            {
                if (characterController.Faction == newPlayerReference.Faction)
                {
                    characterController.CurrentStamina = characterController.MaxStamina + characterController.ReplenishStaminaModifier;
                    characterController.RPC_UpdateCharacterInterface();
                }
            }

            OnTurnStart?.Invoke(this, turnChange);
            TurnTimer = TickTimer.CreateFromSeconds(Runner, StaticGameProperties.TURN_DURATION);
            
            // This assignment reaches all peers and runs OnTurnChange there, after the server-side
            // events and timer reset have already happened.
            CurrentPlayerTurn = turnSystem.GetCurrentPlayerTurn();
            CurrentTurnCycle = turnSystem.GetCurrentTurnCycleCount();

            
            Debug.LogError($"Current Turn: {CurrentPlayerTurn}, Current Turn Cycle: {CurrentTurnCycle}");

            // The first cycle deals the fixed starting cards; every later cycle draws one card
            // from the deck.
            if (turnSystem.GetCurrentTurnCycleCount() == 1)
            {
                InitialCardDraw(CurrentPlayerTurn);
            }
            else
            {
                DrawCard(CurrentPlayerTurn);
            }
        }
    }

    [Rpc(RpcSources.InputAuthority | RpcSources.Proxies | RpcSources.StateAuthority, RpcTargets.StateAuthority, InvokeResim = true)]
    public void RPC_PlayerControllerReadyCheck(PlayerRef sender)
    {
        // Writing through the indexer adds an unknown sender as a new entry already marked true,
        // so such an entry never holds up the start.
        gameStartReadyCheck[sender] = true;
    }

    [Rpc(RpcSources.InputAuthority | RpcSources.Proxies | RpcSources.StateAuthority, RpcTargets.StateAuthority)]
    public void RPC_DrawCard(PlayerRef sender)
    {
        if (sender != CurrentPlayerTurn)
        {
            Debug.LogError(
                "Player attempting to call Draw Card action when its not their turn. Not a valid input.");
        }
        else
        {
            // Draw requests are honoured only from the current player; no stamina is charged here.
            DrawCard(sender);
        }
    }

    [Rpc(RpcSources.InputAuthority | RpcSources.Proxies | RpcSources.StateAuthority, RpcTargets.StateAuthority)]
    public void RPC_ApplyBuffToUnit(PlayerRef pref, NetworkObject source, GridPositionFusion gpf, int buffId)
    {
        if (pref != CurrentPlayerTurn)
        {
            Debug.LogError($"Player attemping to apply a buff when it isn't their turn. Input should not be possible. Current turn: {CurrentPlayerTurn}, Attemptor: {pref}");
        }
        else
        {
            // The target is whatever unit the pathfinding controller holds for the given cell,
            // whichever faction owns it.
            var target = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(new GridPosition(gpf)).WelbevexCharacterController;
            if (target == null)
            {
                Debug.LogError($"no unit found on grid position {gpf.X}, {gpf.Y}. Error");
            }
            else
            {
                var buff = target.ApplyBuff(buffId);
            }
        }
    }

    [Rpc(RpcSources.InputAuthority | RpcSources.Proxies | RpcSources.StateAuthority, RpcTargets.StateAuthority)]
    public void RPC_RemoveAllBuffsFromUnit(PlayerRef pref, NetworkObject source, GridPositionFusion gpf)
    {
        if (pref != CurrentPlayerTurn)
        {
            Debug.LogError($"Player attemping to apply a buff to a unit when it isn't their turn. Input should not be possible. Current turn: {CurrentPlayerTurn}, Attemptor: {pref}");
        }
        else
        {
            // Looks up the unit on the cell the same way as RPC_ApplyBuffToUnit, then clears all
            // of its buffs.
            var target = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(new GridPosition(gpf)).WelbevexCharacterController;
            if (target == null)
            {
                Debug.LogError($"no unit found on grid position {gpf.X}, {gpf.Y}. Error");
            }
            else
            {
                target.RemoveAllBuffs();
            }
        }
    }

    [Rpc(RpcSources.InputAuthority | RpcSources.Proxies | RpcSources.StateAuthority, RpcTargets.StateAuthority)]
    public void RPC_ApplyBuffToPlayer(PlayerRef pref, NetworkObject source, PlayerRef targetPlayer, int buffId)
    {
        if (pref != CurrentPlayerTurn)
        {
            Debug.LogError($"Player attemping to apply a buff to a player when it isn't their turn. Input should not be possible. Current turn: {CurrentPlayerTurn}, Attemptor: {pref}");
        }
        else
        {
            // The target may be any registered player, not only the sender.
            var target = playerControllerReferences[targetPlayer];
            var buff = target.ApplyBuff(buffId);
        }
    }

    [Rpc(RpcSources.InputAuthority | RpcSources.Proxies | RpcSources.StateAuthority, RpcTargets.StateAuthority)]
    public void RPC_RemoveAllBuffsFromPlayer(PlayerRef pref, NetworkObject source, PlayerRef targetPlayer)
    {
        if (pref != CurrentPlayerTurn)
        {
            Debug.LogError($"Player attemping to apply a buff to a unit when it isn't their turn. Input should not be possible. Current turn: {CurrentPlayerTurn}, Attemptor: {pref}");
        }
        else
        {
            // Clears every buff from the named player, not the sender, as long as the sender holds
            // the turn.
            var target = playerControllerReferences[targetPlayer];
            target.RemoveAllBuffs();
        }
    }

    [Rpc(RpcSources.InputAuthority | RpcSources.Proxies | RpcSources.StateAuthority, RpcTargets.All, InvokeResim = true)]
    public void RPC_InformationToastRelay(string message, float duration)
    {
        // RpcTargets.All shows the toast on every peer, including the one that sent it.
        GameplayCanvasController.Instance.InformationToast(message, duration);
    }

    // Control Functions for FusionGameplayPlayerController
    public void SpawnPlayer(PlayerRef pref, Dictionary<PlayerRef, PlayerInfo> allPlayerInfo, GridPosition position)
    {
        // Only the authority spawns controllers; a call from elsewhere logs and does nothing.
        if(!HasStateAuthority)
        {
            Log.Debug("Non-State Authority attempting to spawn a Player Gameplay Controller");
            return;
        }

        // World position is grid coordinates times cellSize, at height 1; cell (2,3) with size 2
        // maps to (4,1,6). The player gets input authority, and the callback fills networked state
        // before the object replicates.
        var no = Runner.Spawn(playerControllerPrefab, new Vector3(position.x * GridMakerConstants.cellSize, 1, position.y * GridMakerConstants.cellSize), Quaternion.identity,
            pref, (runner, NO) => PlayerControllerInitialize_BeforeSpawn(runner, NO, pref, allPlayerInfo, position));
    }

    private void PlayerControllerInitialize_BeforeSpawn(NetworkRunner runner, NetworkObject obj, PlayerRef currentPlayer, Dictionary<PlayerRef, PlayerInfo> allPlayerInfo, GridPosition position)
    {
        // Runs inside Runner.Spawn before the object becomes visible to peers, so every field set
        // here arrives with the first replicated state.
        var pc = obj.GetComponent<FusionGameplayPlayerController>();
        pc.PlayerRef = currentPlayer;

        // Position Variables
        pc.CurrentPosition = new GridPositionFusion(position);
        
        // Faction Variables
        int f = currentPlayer.RawEncoded;
        // Each player's faction is its own RawEncoded value. factionPlayerMap maps that value to a
        // list of players, which VictoryConditionCheck uses to tie units to players.
        pc.Faction = f;
        if (factionPlayerMap.ContainsKey(f))
        {
            factionPlayerMap[f].Add(currentPlayer);
        }
        else
        {
            factionPlayerMap[f] = new List<PlayerRef>() { currentPlayer };
        }

        // Stamina Variables
        pc.SetMaxStamina(StaticGameProperties.INITIAL_PLAYER_STAMINA);
        // Starts at zero stamina; the first turn refill in RPC_EndTurn gives the real amount.
        pc.SetCurrentStamina(0);
        pc.PlayerName = FusionStagingServerController.Instance.GetPlayerListMap()[currentPlayer].PlayerName;
        Debug.Log("(server) initializing player controller with name ("+FusionStagingServerController.Instance.GetPlayerListMap()[currentPlayer].PlayerName+")");

        // Deck Actions
        pc.InitializeDeck(Deck.GenerateRandomDeck(15));

        // Registered only after setup, so action RPCs never see a half-built controller.
        playerControllerReferences[currentPlayer] = pc;

        // Marks the spawn cell as held by this player object in the pathfinding grid.
        PathfindingController.Instance.PlayerSpawnOnGrid(position, obj);
    }

    // Control Functions for WelbevexCharacterController
    public NetworkObject SpawnCharacter(GridPosition gp, PlayerRef pref, int characterId)
    {
        if (!HasStateAuthority)
        {
            Log.Debug("Non-State Authority attempting to spawn a unit (not inherently wrong, but wrong in this context)");
            return null;
        }

        // Returns null without spawning on an occupied cell; callers must handle the null.
        if (PathfindingController.Instance.IsOccupiedPrimitive(gp))
        {
            Log.Debug("You can't spawn a unit on an occupied gridPosition");
            return null;
        }

        // Uses the same grid-to-world conversion as SpawnPlayer, and input authority goes to the
        // owning player.
        return Runner.Spawn(characterPrefab, new Vector3(gp.x * GridMakerConstants.cellSize, 1, gp.y * GridMakerConstants.cellSize), Quaternion.identity, pref,
            (runner, NO) => CharacterControllerInitialize_BeforeSpawn(runner, NO, gp, pref, characterId));
    }

    private void CharacterControllerInitialize_BeforeSpawn(NetworkRunner runner, NetworkObject obj, GridPosition gp, PlayerRef pref, int charId)
    {
        // Copies the card's stats into both base and current fields, so buffs can change current
        // values while base values stay as spawned.
        var character = obj.GetComponent<WelbevexCharacterController>();
        var characterData = CardModel.GetCardData(charId);

        character.SetGridPosition(new GridPositionFusion(gp));
        // Faction is the owner's RawEncoded, matching the player controller's Faction, which the
        // action RPCs compare.
        character.Faction = pref.RawEncoded;
        character.SetMaxStamina(StaticGameProperties.CHARACTER_STAMINA);
        // Units start with full stamina, unlike player controllers, which start at zero.
        character.SetCurrentStamina(StaticGameProperties.CHARACTER_STAMINA);

        character.CharacterId = charId;
        character.Name = characterData.Name;
        character.ClassName = characterData.ClassName;

        // Movement Stats
        character.MovementType = characterData.MovementStats.MovementId;
        character.MovementRange = characterData.MovementStats.MovementRange;
        character.BaseMovementRange = characterData.MovementStats.MovementRange;
        character.MovementBlockedCharacter = false;

        // Attack Stats
        character.AttackType = characterData.AttackStats.AttackId;
        character.AttackDamage = characterData.AttackStats.AttackPower;
        character.AttackRange = characterData.AttackStats.AttackRange;
        character.BaseAttackDamage = characterData.AttackStats.AttackPower;
        character.BaseAttackRange = characterData.AttackStats.AttackRange;
        character.AttackBlockedCharacter = false;

        // Ability Stats
        character.SpecialType = characterData.SpecialStats.SpecialId;
        character.SpecialBlockedCharacter = false;

        // Health Stats
        character.HealthType = characterData.HealthStats.HealthId;
        character.BaseMaxHealth = characterData.HealthStats.MaxHealth;
        character.CurrentHealth = characterData.HealthStats.MaxHealth;
        character.CurrentMaxHealth = characterData.HealthStats.MaxHealth;

        // Aura Stats
        character.CurrentAuraId = characterData.AuraStats.AuraId;

        
        character.EntryId = characterData.EntryStats.EntryId;

        character.EncoreId = characterData.EncoreStats.EncoreId;



        // Registered before the buffs are applied, so the unit is findable by its NetworkObject
        // during the rest of setup.
        welbevexCharacterControllerReferences[obj] = character;
        var f = character.Faction;

        // Three buffs are applied by fixed id, and each one listens for the owner's
        // turn-end-resolve event.
        var buff = character.ApplyBuff(100000);
        buff.AddListener_OnGame(pref, BuffListenerType.TurnEndResolve);

        var buff2 = character.ApplyBuff(100001);
        buff2.AddListener_OnGame(pref, BuffListenerType.TurnEndResolve);

        var buff3 = character.ApplyBuff(100002);
        buff3.AddListener_OnGame(pref, BuffListenerType.TurnEndResolve);

        // Colour depends on the owner's RawEncoded: 1 green, 2 magenta, 3 red, anything else
        // black.
        switch (pref.RawEncoded) {
            case 1:
                character.characterColor = new Color(0, 200 / 255f, 0);
                break;
            case 2:
                character.characterColor = new Color(200 / 255f, 0, 200 / 255f);
                break;
            case 3:
                character.characterColor = new Color(200 / 255f, 0, 0);
                break;
            default:
                character.characterColor = new Color(0, 0, 0);
                break;
        }

        // Puts the unit on the pathfinding grid last, after the occupancy check at spawn time has
        // passed.
        PathfindingController.Instance.CharacterInitialSpawnOnGrid(gp, obj);
    }
    
    /// <summary>
    /// Loads the first GameObject in the asset bundle at the path and sends the path to proxies so
    /// they load the same bundle. It then instantiates a local copy that Fusion doesn't
    /// synchronize.
    /// </summary>
    public GameObject SpawnUnsycProxyPrefab(Vector3 vector, Quaternion quaternion, string assetBundlePath)
    {
        if (!HasStateAuthority)
        {
            Log.Debug("Non-State Authority attempting to spawn a unit (not inherently wrong, but wrong in this context)");
            return null;
        }
        var assetBundle = AssetBundle.LoadFromFile(assetBundlePath);
        var prefab = assetBundle.LoadAllAssets<GameObject>()[0];
        // Unload(false) frees the bundle but keeps loaded assets such as the prefab usable.
        assetBundle.Unload(false);
        
        // For RPC spawning of the prefab
        RPC_SpawnUnsyncProxyPrefab(vector, quaternion, assetBundlePath);
        Debug.Log("Spawning an unsynced prefab on server");
        Debug.Assert(prefab != null, "Target Prefab to spawn is Null, likely error with assetbundle creation");
        return Instantiate<GameObject>(prefab, vector, quaternion);
    }
    
    /// <summary>
    /// Targets proxies only, because the authority already made its own copy in
    /// SpawnUnsycProxyPrefab.
    /// </summary>
    [Rpc(RpcSources.StateAuthority, RpcTargets.Proxies)]
    private void RPC_SpawnUnsyncProxyPrefab(Vector3 vector, Quaternion quaternion, NetworkString<_128> path)
    {
        Debug.Log("Spawning an unsynced prefab on proxy");
        var assetBundle = AssetBundle.LoadFromFile(path.ToString());
        var prefab = assetBundle.LoadAllAssets<GameObject>()[0];
        assetBundle.Unload(false);
        
        Instantiate<GameObject>(prefab, vector, quaternion);
    }

    public NetworkObject SpawnProjectile(int projectileId)
    {
        /// Spawns a synced projectile, it will be given GPCs and stuff afterwards
        if (!HasStateAuthority)
        {
            Log.Debug(
                "Non-State Authority attempting to spawn a Projectile");
            return null;
        }

        var prefab = Projectile.GetProjectileGameObject(projectileId);
        // The spawn point is far off the grid, so the projectile stays out of play until it gets a
        // real position.
        return Runner.Spawn(prefab, new Vector3(-100, -100, -100), Quaternion.identity);
    }

    public void DespawnCharacterFinal(NetworkObject characterNetworkObject)
    {
        if (!HasStateAuthority)
        {
            Log.Debug("Non-State Authority attempting to despawn a unit");
            return;
        }

        // Removing the reference first means later VictoryConditionCheck calls stop counting this
        // unit. The despawn happens even if no entry was found.
        var removed = welbevexCharacterControllerReferences.Remove(characterNetworkObject);
        if (!removed)
        {
            Debug.Log("Despawned character, but character reference not found in reference list. Maybe error");
        }
        Runner.Despawn(characterNetworkObject);
    }

    public void DespawnCharacterFromGrid(GridPosition position)
    {
        // Only clears the unit from the pathfinding grid; the network object stays until
        // DespawnCharacterFinal.
        PathfindingController.Instance.CharacterDespawnOnGrid(position);
    }

    // Control functions for WallTiles
    public void SpawnWall(GridPosition position)
    {
        if(!HasStateAuthority)
        {
            Log.Debug("Non-State Authority attempting to spawn a Wall");
            return;
        }

        // No player is passed, so walls have no input authority; the callback registers the wall
        // on the grid before spawn.
        var no = Runner.Spawn(wallPrefab, new Vector3(position.x * GridMakerConstants.cellSize, 1, position.y * GridMakerConstants.cellSize), Quaternion.identity, onBeforeSpawned: (runner, NO) =>
            WallControllerInitialize_BeforeSpawn(runner, NO, position));
    }

    private void WallControllerInitialize_BeforeSpawn(NetworkRunner runner, NetworkObject NO, GridPosition gridPosition, int wallId = 0)
    {
        // Walls only need grid occupancy, so pathfinding treats their cells as blocked.
        PathfindingController.Instance.WallSpawnOnGrid(gridPosition, NO);

    }

    [UsedImplicitly]
    public static void OnTurnChange(Changed<MainGameplayController> mgc)
    {
       // Reads the new value, switches to the old snapshot for the previous value, then LoadNew
       // restores the current one. A change from player 1 to player 2 yields args (1, 2).
       var newTurn = (int)mgc.Behaviour.CurrentPlayerTurn;
       mgc.LoadOld();
       var oldTurn = (int)mgc.Behaviour.CurrentPlayerTurn;

       var turnChange = new TurnChangeEventPrimitiveArgs(oldTurn, newTurn);
       mgc.LoadNew();

       //Emit this event
       mgc.Behaviour.OnTurnEndPrimitive?.Invoke(mgc.Behaviour, turnChange);
       Debug.Log($"It is now {mgc.Behaviour.CurrentPlayerTurn}'s turn (you are {mgc.Behaviour.Runner.LocalPlayer})");
    }

    [UsedImplicitly]
    public static void OnAnimationResolvePrimitive(Changed<MainGameplayController> mgc)
    {
        //Save 'previous' value is first false
        mgc.LoadOld();
        // Compares old and new snapshots of IsInputValid, so the event fires only on a
        // false-to-true edge and not on true-to-true.
        var wasAllowed = (bool)mgc.Behaviour.IsInputValid;

        mgc.LoadNew();
        var isAllowed = (bool)mgc.Behaviour.IsInputValid;

        if (!wasAllowed && isAllowed)
        {
            mgc.Behaviour.OnAnimationsResolve?.Invoke(mgc.Behaviour, EventArgs.Empty);
        }
    }

    private bool VictoryConditionCheck(PlayerRef targetPlayer)
    {
        var unitCount = 0;
        foreach (var characterReference in welbevexCharacterControllerReferences)
        {
            // Units whose faction equals the RawEncoded of PlayerRef 100 are never counted for any
            // player.
            if (characterReference.Value.Faction == ((PlayerRef)100).RawEncoded)
            {
                continue;
            }

            // A unit counts when its faction's player list holds the target player. It returns
            // true, meaning no units remain, so the caller treats the player as defeated.
            if (factionPlayerMap[characterReference.Value.Faction].Contains(targetPlayer))
            {
                unitCount++;
            }
        }

        Debug.Log($"I count {unitCount} number of units");
        return unitCount == 0;
    }

    //CardStuff
    
    private void DrawCard(PlayerRef player)
    {
        // Card draws change server-side deck state, so other peers skip it.
        if (!HasStateAuthority)
        {
            return;
        }

        playerControllerReferences[player].DrawCard();
    }

    private void InitialCardDraw(PlayerRef player)
    {
        if (!HasStateAuthority)
        {
            return;
        }

        // Each id in INITIAL_CARDS is drawn as that exact card, not from the top of the deck.
        foreach (var card in StaticGameProperties.INITIAL_CARDS)
        {
            playerControllerReferences[player].InitialDrawSpecificCard(card);
        }
    }

    public void InstantiateWalls()
    {
        if (!HasStateAuthority)
        {
            Log.Debug("Non-State Authority attempting to spawn a wall. Wrong.");
            return;
        }
    }
}
