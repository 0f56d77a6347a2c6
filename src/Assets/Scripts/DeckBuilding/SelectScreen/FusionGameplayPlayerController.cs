/*
 * Runs one player's side of a turn-based grid card game on Fusion. Networked properties hold
 * stamina, faction, hand slots with their display order, deck size and buff-derived block flags.
 * On the input-authority client, key presses, hand-button presses and grid clicks build up a
 * staged selection: a unit, then one of its actions and target cells, or a hand card and its
 * targets. Once complete, that selection is sent as an RPC to MainGameplayController. The state
 * authority owns the deck list and the buff list, draws and plays cards, and rebuilds the
 * networked flags whenever buffs change. Hand changes come back through OnChanged callbacks that
 * rebuild local card instances, while a recursive search decides which cells and cards to
 * highlight by checking whether an action's mandatory selections can still be completed.
 */
using Fusion;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.Scripting;

/// <summary>
/// Each player has one instance. The instance with input authority registers itself as the static
/// Instance and handles local input. The deck and hand methods return early unless they run with
/// state authority.
/// </summary>
public class FusionGameplayPlayerController : NetworkBehaviour, IFactionSystem, IStaminaSystem, IBuffSystem, IPlayer, ICardSystem
{
    /// <summary>
    /// Identifies the owning player and is passed as the target when the debug keys apply or remove
    /// player buffs.
    /// </summary>
    [Networked]
    public PlayerRef PlayerRef { get; set; }

    /// <summary>
    /// A change to the position refreshes the player card on the canvas through
    /// UpdatePlayerCardCallback.
    /// </summary>
    [Networked(OnChanged = nameof(UpdatePlayerCardCallback))]
    public GridPositionFusion CurrentPosition { get; set; }

    [Networked]
    public int Faction { get; set; }

    /// <summary>
    /// Card and action usability always compares this value against a StaminaCost, and every change
    /// also refreshes the player card.
    /// </summary>
    [Networked(OnChanged = nameof(UpdatePlayerCardCallback))]
    public int CurrentStamina { get; set; }
    [Networked]
    public int MaxStamina { get; set; }
    /// <summary>
    /// This property is not networked. UpdatePlayerFromBuffs writes it, and that method is only
    /// called and subscribed on the state authority, so only that peer holds a computed value.
    /// </summary>
    public int ReplenishStaminaModifier { get; set; }

    /// <summary>
    /// Copies MaxStamina straight into CurrentStamina and does not read ReplenishStaminaModifier.
    /// </summary>
    public void ReplenishStamina()
    {
        CurrentStamina = MaxStamina;
    }

    public void SetMaxStamina(int value)
    {
        MaxStamina = value;
    }

    public void SetCurrentStamina(int value)
    {
        CurrentStamina = value;
    }

    /// <summary>
    /// Holds sixteen networked buff slots, where BuffId 0 marks a free slot. A slot's index is the
    /// BuffIndex of the matching server-side Buff, and that index is how RemoveBuff pairs the two.
    /// </summary>
    [Networked, Capacity(16)]
    public NetworkArray<NetworkedBuff> Buffs { get; }

    /// <summary>
    /// Server-side Buff objects, filled only by ApplyBuff, which refuses to run without state
    /// authority.
    /// </summary>
    private readonly List<Buff> serverBuffList = new List<Buff>();
    public List<Buff> ServerBuffList => serverBuffList;

    public event EventHandler OnBuffListChanged;
    /// <summary>
    /// PlayCard raises these in a fixed order. SecretTrigger always comes first, then either
    /// Counter alone, or Invoke followed by End.
    /// </summary>
    public event EventHandler<PlayerActionEventArgs> OnPlayerActionSecretTrigger;
    public event EventHandler<PlayerActionEventArgs> OnPlayerActionCounter;
    public event EventHandler<PlayerActionEventArgs> OnPlayerActionInvoke;
    public event EventHandler<PlayerActionEventArgs> OnPlayerActionEnd;

    [Networked]
    public NetworkString<_32> PlayerName { get; set; }

    /// <summary>
    /// UpdatePlayerFromBuffs rebuilds these flags from the buff list. ActionBlockCheck and
    /// ShowAllValidCells read them to rule out movement, attack or special actions for every unit
    /// of this player.
    /// </summary>
    [Networked]
    public NetworkBool MovementBlockedPlayer { get; set; } = false;
    [Networked]
    public NetworkBool AttackBlockedPlayer { get; set; } = false;
    [Networked]
    public NetworkBool SpecialBlockedPlayer { get; set; } = false;
    [Networked]
    public NetworkBool PlayerActionBlockedPlayer { get; set; } = false;
    [Networked]
    public NetworkBool PlayerActionCounteredPlayer { get; set; } = false;

    /// <summary>
    /// Stores the card id in each of the seven slots, with 0 meaning the slot is empty. Any change
    /// runs OnServerHandChangeCallback, which rebuilds localPlayerHand and the canvas hand.
    /// </summary>
    [Networked(OnChanged = nameof(OnServerHandChangeCallback)), Capacity(7)]
    public NetworkArray<int> PlayerHand { get; }
    /// <summary>
    /// Parallel to PlayerHand slot by slot and starts as seven blanks to match its capacity.
    /// SyncLocalHand replaces an entry only when its CardId differs from the networked id.
    /// </summary>
    private readonly ICardAction[] localPlayerHand = new ICardAction[] { ICardAction.GetBlank(), ICardAction.GetBlank(), ICardAction.GetBlank(), ICardAction.GetBlank(), ICardAction.GetBlank(), ICardAction.GetBlank(), ICardAction.GetBlank() };
    
    /// <summary>
    /// Gives the display order of each hand slot, with -1 for empty slots. DrawCard appends at the
    /// highest position plus one, and PlayCard shifts later positions down, so filled slots stay
    /// numbered 0, 1, 2 and so on without gaps.
    /// </summary>
    [Networked(OnChanged = nameof(OnServerHandChangeCallback)), Capacity(7)]
    public NetworkArray<int> PlayerCardHandPositions { get; } = new int[] { -1, -1, -1, -1, -1, -1, -1 };
    /// <summary>
    /// Set by ShowAllValidCards and cleared whenever a selection is sent or the turn ends.
    /// SyncLocalHand re-greenlights cards after a hand change only while this is true.
    /// </summary>
    private bool handShowing = false;
    
    /// <summary>
    /// Mirrors ServerSidePlayerDeck.Count so that clients, which never hold the deck list, can show
    /// the deck size.
    /// </summary>
    [Networked(OnChanged = nameof(UpdatePlayerCardCallback))]
    public int CurrentDeckSize { get; set; } = 0;


    /// <summary>
    /// Fusion reaches this callback by name through the OnChanged attribute, and Preserve keeps
    /// Unity's code stripping from removing it.
    /// </summary>
    [Preserve]
    public static void UpdatePlayerCardCallback(Changed<FusionGameplayPlayerController> changed)
    {
        changed.Behaviour.UpdatePlayerCard();
        
    }

    /// <summary>
    /// Counts the non-blank hand slots and pushes them to the canvas with position, deck size and
    /// stamina. For example, a hand of 12, 0, 7, 0, 0, 0, 0 reports a hand count of 2.
    /// </summary>
    private void UpdatePlayerCard()
    {
        int currentHandCount = 0;
        int[] netHand = PlayerHand.ToArray();
        for (int i = 0; i < netHand.Length; i++)
        {
            if (netHand[i] != 0)
            {
                currentHandCount++;
            }
        }

        int deckSize = CurrentDeckSize;
        int staminaVal = CurrentStamina;
        

        GameplayCanvasController.Instance.UpdatePlayerCard(new GridPosition(CurrentPosition), currentHandCount, deckSize, staminaVal);
    }



    
    //LOCAL
    private PlayerGameplaySelection playerSelection;


    /// <summary>
    /// Set only by the input-authority instance in Spawned, so on each client it points at that
    /// client's own player.
    /// </summary>
    public static FusionGameplayPlayerController Instance;

    /// <summary>
    /// Raw card ids sent by RPC_PregameUnitSpawn, kept so that right-click can reopen the initial
    /// picker.
    /// </summary>
    private int[] initialUnitCardIds;
    /// <summary>
    /// Card instances built from initialUnitCardIds at the same indices. Card_OnButtonPress indexes
    /// them by button index while in pregame mode.
    /// </summary>
    private ICardAction[] initialUnitCardActions;
    /// <summary>
    /// While true, card buttons, highlighting and sending all switch from the hand to the initial
    /// unit choices. It is set by RPC_PregameUnitSpawn and cleared when the initial unit is sent or
    /// by EndTurn.
    /// </summary>
    private bool pregameSelection = false;

    public override void Spawned()
    {
        base.Spawned();
        

        if (HasInputAuthority)
        {
            // A second input-authority instance returns here, which skips creating playerSelection
            // and every subscription below.
            if (Instance != null)
            {
                Debug.Log("More that one playerController for the same player MAJOR ERROR");
                return;
            }
            Instance = this;
        }
        playerSelection = new PlayerGameplaySelection();

        if (HasInputAuthority)
        {
            // Both handlers listen to the same event. Multicast delegates run in subscription
            // order, so the previous player's cleanup runs before the next player's highlights are
            // computed.
            MainGameplayController.Instance.OnTurnEndPrimitive += DeselectActive_OnTurnEnd;
            MainGameplayController.Instance.OnTurnEndPrimitive += ShowAllValidInputs_OnTurnStart;

            // After every animation resolves, the active player's options are recomputed, because
            // the board may have changed.
            MainGameplayController.Instance.OnAnimationsResolve += ShowAllValidInputs_OnAnimationResolve;
        }

        if (HasStateAuthority)
        {
            // The flags are computed once from the current list so the networked values start in
            // step with it. Only the state authority subscribes, so only it rewrites the flags
            // later.
            UpdatePlayerFromBuffs();
            OnBuffListChanged += FusionGameplayPlayerController_OnBuffListChanged;
        }

        // The ready check goes out last, after Instance and all subscriptions are in place.
        if(HasInputAuthority) MainGameplayController.Instance.RPC_PlayerControllerReadyCheck(Object.InputAuthority);
    }

    

    /// <summary>
    /// Only the input-authority client reads the keyboard and mouse. The other copy of this player
    /// does nothing per frame.
    /// </summary>
    private void Update()
    {
        if(!HasInputAuthority)
        {
            
            return;
        }

        if (Input.GetKeyDown(KeyCode.F))
        {
            Screen.fullScreen = !Screen.fullScreen;
        }


        // Right-click steps back one level of the current selection, then redraws the highlights
        // for whatever remains selected.
        if (Input.GetKeyDown(KeyCode.Mouse1))
        {

            playerSelection.DeselectLast();

            // In pregame mode, once the card pick itself has been undone, the initial unit picker
            // that was hidden when the card was chosen is shown again.
            if (pregameSelection)
            {
                HideAllSelectedCells();
                HideAllGreenlitCards();
                if (!playerSelection.HasSelection())
                {
                    GameplayCanvasController.Instance.UpdateInitialSelection(initialUnitCardIds);
                }
                ShowAllValidCells();
                ShowAllValidCards();
            }
            else
            {
                HideAllSelectedCells();
                HideAllGreenlitCards();
                ShowAllValidCells();
                ShowAllValidCards();
            }

            if (!playerSelection.HasSelection())
            {
                GameplayCanvasController.Instance.DeselectCards();
            }
        }

        // The digit keys send buff RPCs to MainGameplayController for the unit on cell (1,1) or
        // for this player, tagged with the local PlayerRef and this object.
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            var testRef = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(new GridPosition(1, 1));
            MainGameplayController.Instance.RPC_ApplyBuffToUnit(Runner.LocalPlayer, Object, new GridPositionFusion(1, 1), 1);
        }

        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            var testRef = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(new GridPosition(1, 1));
            MainGameplayController.Instance.RPC_ApplyBuffToUnit(Runner.LocalPlayer, Object, new GridPositionFusion(1, 1), 1);
        }

        if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            var testRef = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(new GridPosition(1, 1));
            MainGameplayController.Instance.RPC_ApplyBuffToUnit(Runner.LocalPlayer, Object, new GridPositionFusion(1, 1), 2);
        }

        if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            var testRef = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(new GridPosition(1, 1));
            MainGameplayController.Instance.RPC_ApplyBuffToUnit(Runner.LocalPlayer, Object, new GridPositionFusion(1, 1), 2);
        }
        if (Input.GetKeyDown(KeyCode.Alpha5))
        {
            var testRef = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(new GridPosition(1, 1));
            MainGameplayController.Instance.RPC_RemoveAllBuffsFromUnit(Runner.LocalPlayer, Object, new GridPositionFusion(1, 1));
        }


        //Player buffs local
        if (Input.GetKeyDown(KeyCode.Alpha6))
        {
            
            MainGameplayController.Instance.RPC_ApplyBuffToPlayer(Runner.LocalPlayer, Object, PlayerRef, 3);
        }


        if (Input.GetKeyDown(KeyCode.Alpha7))
        {
            
            MainGameplayController.Instance.RPC_RemoveAllBuffsFromPlayer(Runner.LocalPlayer, Object, PlayerRef);
        }

        if (Input.GetKeyDown(KeyCode.Alpha8))
        {
            MainGameplayController.Instance.RPC_ApplyBuffToUnit(Runner.LocalPlayer, Object, new GridPositionFusion(1, 1), 2001);//SECRET BUFF, DEAL DAMAGE TO ATTACKER ID:2001
        }

        if (Input.GetKeyDown(KeyCode.Alpha9))
        {
            MainGameplayController.Instance.RPC_ApplyBuffToUnit(Runner.LocalPlayer, Object, new GridPositionFusion(1, 1), 2002);//COUNTER BUFF ID:2002
        }

        if (Input.GetKeyDown(KeyCode.Alpha0))
        {
            MainGameplayController.Instance.RPC_ApplyBuffToUnit(Runner.LocalPlayer, Object, new GridPositionFusion(1, 1), 2003);//REPLENISH STAMINA MODIFIER BUFF; ID:2003
        }


        // Z asks the server for a draw. X sends ShowValidCells a single cell at (-10,-10) with the
        // Ally highlight.
        if (Input.GetKeyDown(KeyCode.Z))
        {
            MainGameplayController.Instance.RPC_DrawCard(Runner.LocalPlayer);
        }

        if (Input.GetKeyDown(KeyCode.X))
        {
            var positionItemList = new GridPosition[] { new GridPosition(-10, -10) };
            GridGameplayController.Instance.ShowValidCells(positionItemList, HighlightType.Ally);
        }
    }

    /// <summary>
    /// Returns whether pressing hand button cardHandIndex started a selection. Every false return
    /// leaves the selection unchanged.
    /// </summary>
    public bool Card_OnButtonPress(int cardHandIndex)
    {
        if (!MainGameplayController.Instance.IsLocalPlayerTurn())
        {
            Debug.Log("Player attempted to play card but its not their turn");
            return false;
        }

        if (!MainGameplayController.Instance.IsInputValid)
        {
            Debug.LogError("Not input Valid");
            return false;
        }

        
        // The pregame path indexes initialUnitCardActions and skips the stamina and
        // existing-selection checks. It passes -1 as the hand index because the card does not come
        // from the hand.
        if (pregameSelection)
        {
            // The check rejects any index equal to or beyond the count. With three options, index
            // 3 gives 4 > 3 and is refused.
            if(cardHandIndex+1 > initialUnitCardActions.Length)
            {
                Debug.LogError("Player attempting to select card for initial spawn that is out of bounds");
                return false;
            }
            if (initialUnitCardActions[cardHandIndex].CardId == 0)
            {
                Debug.LogError("Attempted to select a card with ID of 0 (Blank), cancelling action");
                return false;
            }
            var pregameAction = initialUnitCardActions[cardHandIndex];
            playerSelection.SelectCard(pregameAction, -1);
            GameplayCanvasController.Instance.HideInitialSelection();
            CurrentlySelectedCheck();
            return true;

        }

        // Only one selection can be in progress, so a card cannot be picked while a unit or
        // another card is chosen.
        if (playerSelection.HasSelection())
        {
            Debug.Log("Attempted to select a card, but player is already currently doing a selection for another action");
            return false;
        }
            
        
        var action = localPlayerHand[cardHandIndex];
        if (action.CardId == 0)
        {
            Debug.LogError("Attempted to select a card with ID of 0 (Blank), cancelling action");
            return false;
        }
            
        if (CurrentStamina < action.StaminaCost)
        {
            Debug.Log("Attempted to select a card, but player doesn't have enough stamina");
            return false;
        }
            

        // Cards with no mandatory cells are accepted without the recursive search. Others need at
        // least one complete path of MandatorySelectionCount cells to exist now.
        if (action.MandatorySelectionCount > 0)
        {
            //effective check (check if there will be a selection that reaches mandatory count)
            if (!PrimitiveDeepValidateAction(action))
            {
                Debug.Log("Attempted to select a card, but no valid continuation");
                return false;
            }
        }

        // CurrentlySelectedCheck then decides whether the selection can be sent at once or needs
        // cell clicks.
        playerSelection.SelectCard(action, cardHandIndex);
        CurrentlySelectedCheck();
        return true;
    }

    /// <summary>
    /// A grid click means one of three things. It may start a unit selection, pick an action for
    /// the selected unit, or add a target cell to the action in progress.
    /// </summary>
    public void GridCell_OnClick(object sender, PositionAndTransform pat)
    {
        if(!HasInputAuthority)
        {
            return;
        }


        //Player Input Check (note, also checked on the receive, this is just to reduce local calcs
        if (!MainGameplayController.Instance.IsInputValid)
        {
            Debug.LogError("Not input Valid");
            return;
        }

        GridPosition gridPosition = pat.gridPosition;

        // With nothing selected, only a click on one of this player's units during their turn does
        // anything. The unit is selected only if at least one of its actions is currently usable,
        // and clicks on other cells are ignored.
        if (!playerSelection.HasSelection())
        {
            //working with positions to understand how to select a unit, or play a card, or if the click is invalid
            
            if (PathfindingController.Instance.GetOccupantOnGridPrimitive(gridPosition) == Occupant.Character)
            {
                //SELECTING UNIT? OR UNIT ACTION (IE PICKING A CHARACTER SUCH AS WELBEVEX, OR IVY, AND THEIR STATS THAT CARE RELATIVE TO THE CURRENT GAMESTATE (ETC)
                var unitRef = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(gridPosition);
                WelbevexCharacterController character = unitRef.WelbevexCharacterController;

                if (!MainGameplayController.Instance.IsLocalPlayerTurn())
                {
                    Debug.LogError("Not your turn");
                    return;
                }

                if (character.Faction != this.Faction)
                {
                    Debug.LogError("Not your faction");
                    return;
                }

                bool validOption = false;

                // ActionBlockCheck throws for any action that is not a movement, attack or special
                // action. Every non-null action a character returns must therefore be one of those
                // three.
                foreach(var key in Enum.GetValues(typeof(ActionKeys)))
                {
                    var characterAction = character.GetAction((ActionKeys)key);
                    bool validAction = false;
                    if (characterAction != null)
                    {
                        // An action is usable when neither the player nor the unit blocks its
                        // kind, both stamina pools cover its cost, and its mandatory cells can all
                        // be filled.
                        validAction = !ActionBlockCheck(characterAction, this) && !ActionBlockCheck(characterAction, character) && CurrentStamina >= characterAction.StaminaCost && character.CurrentStamina >= characterAction.StaminaCost && PrimitiveDeepValidateAction(characterAction);
                    }

                    validOption = validOption || validAction;
                }
                
                if(!validOption)
                {
                    return;
                }

                playerSelection.SelectCharacter(character);
                CurrentlySelectedCheck();
                return;
            }
            
            return;
        }


        // A unit is selected but no action yet, so the clicked cell picks the action.
        var selectedAction = playerSelection.GetCurrentAction();
        if (selectedAction == null)
        {
            WelbevexCharacterController character = playerSelection.GetCurrentSelectedCharacter();

            if (PathfindingController.Instance.GetOccupantOnGridPrimitive(gridPosition) == Occupant.Character)
            {
                //SELECTING UNIT? OR UNIT ACTION (IE PICKING A CHARACTER SUCH AS WELBEVEX, OR IVY, AND THEIR STATS THAT CARE RELATIVE TO THE CURRENT GAMESTATE (ETC)
                var unitRef = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(gridPosition);
                WelbevexCharacterController unit = unitRef.WelbevexCharacterController;

                // Clicking the selected unit's own cell starts its special action, with no cell
                // recorded yet.
                if (character == unit)
                {
                    //SELECTING SPECIAL ACTION BOTTOM PRIORITY

                    bool valid = false;

                    IAction specialAction = character.GetAction(ActionKeys.SPECIAL);
                    if (specialAction != null)
                    {
                        valid = !ActionBlockCheck(specialAction, this) && !ActionBlockCheck(specialAction, character) && CurrentStamina >= specialAction.StaminaCost && character.CurrentStamina >= specialAction.StaminaCost && PrimitiveDeepValidateAction(specialAction);
                    }
                    
                    if (!valid)
                    {
                        Debug.LogError("Special Action was not started because it failed a check");
                        return;
                    }

                    playerSelection.SelectCharacterAction(specialAction);
                    CurrentlySelectedCheck();
                    return;
                }

                //SELECTING ATTACK ACTION IF NOT PREVIOUS
                bool attackValid = false;

                // Clicking any other character's cell tries an attack. That cell must be a valid
                // first target, and the rest of the mandatory cells must be reachable after it.
                IAction attackAction = character.GetAction(ActionKeys.ATTACK);
                if (attackAction != null)
                {
                    attackValid = !ActionBlockCheck(attackAction, this) && !ActionBlockCheck(attackAction, character) && CurrentStamina >= attackAction.StaminaCost && character.CurrentStamina >= attackAction.StaminaCost && PrimitiveValidateCell(gridPosition, attackAction, new GridPositionFusion[0]) && PrimitiveDeepValidateAction(attackAction, new GridPositionFusion[] { new GridPositionFusion(gridPosition) });
                }

                if (!attackValid)
                {
                    Debug.LogError("Attack action was not started because it failed a check");
                    return;
                }

                playerSelection.SelectCharacterAction(attackAction);
                // The clicked cell is recorded right after the action is chosen, so the same click
                // counts as the first target.
                playerSelection.SelectNextPosition(gridPosition);
                CurrentlySelectedCheck();
                return;
            }


            //SELECTING MOVEMMENT IF NOT ANYTHING ELSE

            bool movementValid = false;

            // Any click that is not on a character falls through to movement, which runs the same
            // first-cell and completion checks as the attack.
            IAction movementAction = character.GetAction(ActionKeys.MOVEMENT);
            if (movementAction != null)
            {
                movementValid = !ActionBlockCheck(movementAction, this) && !ActionBlockCheck(movementAction, character) && CurrentStamina >= movementAction.StaminaCost && character.CurrentStamina >= movementAction.StaminaCost && PrimitiveValidateCell(gridPosition, movementAction, new GridPositionFusion[0]) && PrimitiveDeepValidateAction(movementAction, new GridPositionFusion[] { new GridPositionFusion(gridPosition) });
            }

            if (!movementValid)
            {
                Debug.LogError("Movement action was not started because it failed a check");
                return;
            }

            playerSelection.SelectCharacterAction(movementAction);
            playerSelection.SelectNextPosition(gridPosition);
            CurrentlySelectedCheck();
            return;
        }

        //MORE INPUT is required for selected action, as such

        //Deep check at selection process
        if (!playerSelection.SelectedPositionsContains(gridPosition) && PrimitiveValidateCell(gridPosition, selectedAction, playerSelection.GetCurrentSelectedGridPositions()))
        {
            var selections = playerSelection.GetCurrentSelectedGridPositions();
            // Builds the current picks plus the clicked cell. Picks A and B with a click on C give
            // A, B, C.
            var deepQueue = new GridPositionFusion[selections.Length + 1];

            for (int i = 0; i < selections.Length; i++)
            {
                deepQueue[i] = selections[i];
            }

            deepQueue[selections.Length] = new GridPositionFusion(gridPosition);

            if (!PrimitiveDeepValidateAction(selectedAction, deepQueue))
            {
                return;
            }
        }
        
        playerSelection.SelectNextPosition(gridPosition);
        CurrentlySelectedCheck();
    }
    


    /// <summary>
    /// Runs after every selection change and either sends the finished selection or redraws
    /// highlights for the next step. It returns early without input authority or without any
    /// selection.
    /// </summary>
    private void CurrentlySelectedCheck()
    {
        if(!HasInputAuthority)
        {
            return;
        }
        Debug.Log("CHECKING!");
        if (!playerSelection.HasSelection())
        {
            Debug.LogError("You ask to check currently selected action, when no action is selected.");
            return;
        }
        // With only a unit chosen, the unit's usable action cells are shown and nothing is sent.
        if (!playerSelection.HasActionSelection())
        {
            HideAllSelectedCells();
            HideAllGreenlitCards();
            ShowAllValidCells();
            ShowAllValidCards();
            return;
        }

        if (playerSelection.SufficientPositionsSelected())
        {
            // The initial unit is sent as a card id rather than a hand index, and pregame mode
            // ends here.
            if (pregameSelection)
            {
                
                MainGameplayController.Instance.RPC_PlayInitialUnit(
                   Runner.LocalPlayer,
                   playerSelection.GetCurrentSelectedGridPositions(),
                   (playerSelection.GetCurrentAction() as ICardAction).CardId);

                GameplayCanvasController.Instance.HideInitialSelection();
                pregameSelection = false;

                playerSelection.TotalDeselect();
                HideAllSelectedCells();
                HideAllGreenlitCards();
                handShowing = false;
                return;
            }
            // The first matching interface wins, so an action implementing several of them is sent
            // as the earliest case.
            switch (playerSelection.GetCurrentAction())
            {
                case IAttackAction:
                    //SEND RPC TO INVOKE
                    MainGameplayController.Instance.RPC_AttackUnit(playerSelection.GetCurrentSelectedCharacter().Object, playerSelection.GetCurrentSelectedGridPositions(), Runner.LocalPlayer);
                    break;
                case IMovementAction:
                    //SEND RPC TO INVOKE
                    MainGameplayController.Instance.RPC_MoveUnit(playerSelection.GetCurrentSelectedCharacter().Object, playerSelection.GetCurrentSelectedGridPositions(), Runner.LocalPlayer);
                    break;
                case ISpecialAction:
                    //SEND RPC TO INVOKE
                    MainGameplayController.Instance.RPC_SpecialUnit(playerSelection.GetCurrentSelectedCharacter().Object, playerSelection.GetCurrentSelectedGridPositions(), Runner.LocalPlayer);
                    break;
                case ICardAction:
                    MainGameplayController.Instance.RPC_PlayCard(Runner.LocalPlayer, playerSelection.GetCurrentSelectedGridPositions(), playerSelection.GetCurrentSelectedCard());
                    break;
                default:
                    Debug.LogError("Did not account for this action");
                    break;
            }
            // After sending, the selection and highlights are cleared. handShowing is reset so
            // that server hand updates do not re-greenlight cards before the next refresh.
            playerSelection.TotalDeselect();
            HideAllSelectedCells();
            HideAllGreenlitCards();
            handShowing = false;
            return;
        }

        //IF CARD, CHECK IF MANDATORY SLOTS ARE FILLED, IF SO, INVOKE.

        if(playerSelection.GetCurrentAction() is ICardAction cardAction)
        {
            if (playerSelection.GetCurrentSelectedGridPositions().Length >= cardAction.MandatorySelectionCount)
            {
                if (cardAction.GetValidPositionsPrimitive(playerSelection.GetCurrentSelectedGridPositions()).Count == 0)
                {
                    //INVOKE

                    if (pregameSelection)
                    {
                        
                        MainGameplayController.Instance.RPC_PlayInitialUnit(
                            Runner.LocalPlayer,
                            playerSelection.GetCurrentSelectedGridPositions(),
                            (playerSelection.GetCurrentAction() as ICardAction).CardId);

                        GameplayCanvasController.Instance.HideInitialSelection();
                        pregameSelection = false;
                    }
                    else
                    {
                        MainGameplayController.Instance.RPC_PlayCard(
                            Runner.LocalPlayer,
                            playerSelection.GetCurrentSelectedGridPositions(),
                            playerSelection.GetCurrentSelectedCard());
                    }
                    
                    playerSelection.TotalDeselect();
                    HideAllSelectedCells();
                    HideAllGreenlitCards();
                    handShowing = false;
                    return;
                }
            }
        }
        
        // The selection is not finished, so highlights are redrawn for the next pick.
        HideAllSelectedCells();
        HideAllGreenlitCards();
        ShowAllValidCells();
        ShowAllValidCards();
    }

    /// <summary>
    /// When this client becomes the next player, its selection is reset. End turn becomes Available
    /// if any unit cell or card can be used, and Final when both counts are 0.
    /// </summary>
    private void ShowAllValidInputs_OnTurnStart(object o, TurnChangeEventPrimitiveArgs e)
    {
        if (e.NextPlayer == Runner.LocalPlayer)
        {
            playerSelection.TotalDeselect();
            HideAllSelectedCells();
            HideAllGreenlitCards();

            int movesFound = ShowAllValidCells();
            int cardsFound = ShowAllValidCards();

            int combinedPositionsFound = movesFound + cardsFound;
            GameplayCanvasController.Instance.SetEndTurnStatus((combinedPositionsFound > 0) ? GameplayCanvasController.EndTurnStatus.Available : GameplayCanvasController.EndTurnStatus.Final);

        }
    }

    private void ShowAllValidInputs_OnAnimationResolve(object o, EventArgs e)
    {
        //Refresh the selection at every resolve (for the active player in-case the state changed on the other player's input)
        if (MainGameplayController.Instance.IsLocalPlayerTurn())
        {
            playerSelection.TotalDeselect();
            HideAllSelectedCells();
            HideAllGreenlitCards();

            int movesFound = ShowAllValidCells();
            int cardsFound = ShowAllValidCards();

            int combinedPositionsFound = movesFound + cardsFound;
            // Uses the same rule as turn start, with any usable cell or card meaning Available and
            // none meaning Final.
            GameplayCanvasController.Instance.SetEndTurnStatus((combinedPositionsFound > 0) ? GameplayCanvasController.EndTurnStatus.Available : GameplayCanvasController.EndTurnStatus.Final);

        }
    }

    private void DeselectActive_OnTurnEnd(object o, TurnChangeEventPrimitiveArgs e)
    {
        // Runs only for the player whose turn just ended. It hides the initial picker but leaves
        // pregameSelection as it is.
        if (e.PreviousPlayer == Runner.LocalPlayer)
        {
            playerSelection.TotalDeselect();
            HideAllSelectedCells();
            HideAllGreenlitCards();
            handShowing = false;
            GameplayCanvasController.Instance.HideInitialSelection();
        }
    }

    /// <summary>
    /// Local cleanup and leaving pregame mode happen whenever this runs with input authority. The
    /// end-turn RPC is sent only on the local player's turn, after which the button stays disabled
    /// until a later status update.
    /// </summary>
    public void EndTurn()
    {
        if(!HasInputAuthority)
        {
            return;
        }
        
        
        GameplayCanvasController.Instance.HideInitialSelection();
        pregameSelection = false;

        playerSelection.TotalDeselect();
        HideAllSelectedCells();
        HideAllGreenlitCards();
        handShowing = false;

        if (MainGameplayController.Instance.IsLocalPlayerTurn())
        {
            
            MainGameplayController.Instance.RPC_EndTurn(Runner.LocalPlayer);

            GameplayCanvasController.Instance.SetEndTurnStatus(GameplayCanvasController.EndTurnStatus.Disabled);
        }
    }

    private void HideAllSelectedCells()
    {
        if (!HasInputAuthority)
        {
            return;
        }

        GridGameplayController.Instance.HideAllHighlightedCells();
    }

    /// <summary>
    /// Sends an all-false highlight array sized to whichever card set is on screen. The hand
    /// variant also passes the display positions so the canvas can map slots to card positions.
    /// </summary>
    private void HideAllGreenlitCards()
    {
        if (!HasInputAuthority)
        {
            return;
        }

        bool[] oldHighlights;
        if (pregameSelection)
        {
            oldHighlights = new bool[initialUnitCardActions.Length];
            for (int i = 0; i < oldHighlights.Length; i++)
            {
                oldHighlights[i] = false;
            }
            GameplayCanvasController.Instance.SetInitialHandHighlight(oldHighlights);
        }
        else
        {
            oldHighlights = new bool[localPlayerHand.Length];
            for (int i = 0; i < oldHighlights.Length; i++)
            {
                oldHighlights[i] = false;
            }
            GameplayCanvasController.Instance.SetHandHighlight(oldHighlights, PlayerCardHandPositions.ToArray());
        }
    }

    /// <summary>
    /// Deep Check (ie: follow the path of every possible selection path up to the mandatory length to see if its possible to make
    /// </summary>
    /// <param name="action"></param>
    /// <returns></returns>
    private bool PrimitiveDeepValidateAction(IAction action)
    {
        //Backwards recursion:

        GridPositionFusion[] result = PrimitiveDeepValidateActionRecursive(action, new GridPositionFusion[0], 0, action.MandatorySelectionCount);
        // Requires a full-length result. With a mandatory count of 2, a found path of two cells
        // passes. With a count of 0, the search returns the empty sequence immediately and passes.
        if (result.Length == action.MandatorySelectionCount)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The search starts at depth seed.Length. A seed already as long as the mandatory count is
    /// returned untouched, and the greater-or-equal test accepts it.
    /// </summary>
    private bool PrimitiveDeepValidateAction(IAction action, GridPositionFusion[] seed)
    {
        //Backwards recursion:

        GridPositionFusion[] result = PrimitiveDeepValidateActionRecursive(action, seed, seed.Length, action.MandatorySelectionCount);
        if (result.Length >= action.MandatorySelectionCount)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Runs a depth-first search that extends the sequence one valid cell at a time. It returns the
    /// first sequence reaching targetDepth, or a shorter one on failure. For example, with a target
    /// of 2 and first options A and B, where only B leads on to C, A comes back with length 1, then
    /// B, C is returned with length 2.
    /// </summary>
    private GridPositionFusion[] PrimitiveDeepValidateActionRecursive(IAction action, GridPositionFusion[] sequence, int depth, int targetDepth)
    {
        //Guard: exit out at the target depth (the length of the action's mandatory target length)
        if (depth >= targetDepth)
        {
            return sequence;
        }

        // Valid cells are always computed from the full sequence so far, so each action can make
        // later picks depend on earlier ones.
        List<GridPosition> validPositions = action.GetValidPositionsPrimitive(sequence);

        //Guard: if all possible actions end the line, return whatever sequence is passed to us to handle it
        if (validPositions.Count == 0)
        {
            // A dead end hands back a sequence shorter than targetDepth, which the caller reads as
            // failure for that branch.
            if (sequence.Length > depth)
            {
                return sequence[0..^1];
            }
            return sequence;
        }

        //try each available action, and recursively consider their options too
        for (int i = 0; i < validPositions.Count; i++)
        {
            //append the new position to the sequence

            GridPositionFusion[] newSequence = new GridPositionFusion[sequence.Length + 1];
            for (int j = 0; j < sequence.Length; j++)
            {
                newSequence[j] = sequence[j];
            }

            newSequence[sequence.Length] = new GridPositionFusion(validPositions[i]);

            //continue the recursion with the new position. If it matches the target length, we've found a full sequence
            GridPositionFusion[] deepCheck = PrimitiveDeepValidateActionRecursive(action, newSequence, depth + 1, targetDepth);

            // Stops at the first complete path instead of exploring the remaining branches.
            if (deepCheck.Length == targetDepth)
            {
                return deepCheck;
            }
        }

        //guard, get out before we do illegal indexing if all other options fail
        if (sequence.Length == 0)
        {
            return sequence;
        }

        // When every branch fails, the sequence is returned with its last cell dropped, so its
        // length is below targetDepth.
        return sequence[0..^1];
    }

    /// <summary>
    /// A cell is valid when it appears in the action's valid-position list given the cells already
    /// chosen. The check relies on GridPosition equality.
    /// </summary>
    private bool PrimitiveValidateCell(GridPosition targetPosition, IAction action, GridPositionFusion[] selectedSoFar)
    {
        var validPositions = action.GetValidPositionsPrimitive(selectedSoFar);
        return validPositions.Contains(targetPosition);
    }

    /// <summary>
    /// Maps the action kind to the matching block flag. Any other action kind is logged and throws.
    /// </summary>
    private bool ActionBlockCheck(IAction action, ICharacter character)
    {
        switch (action)
        {
            case IMovementAction:
                return character.MovementBlockedCharacter;
            case IAttackAction:
                return character.AttackBlockedCharacter;
            case ISpecialAction:
                return character.SpecialBlockedCharacter;
            default:
                Debug.LogError("Not a valid action to check block status (on character)" + action.ActionName);
                throw new Exception();
        }
    }

    private bool ActionBlockCheck(IAction action, IPlayer player)
    {
        switch (action)
        {
            case IMovementAction:
                return player.MovementBlockedPlayer;
            case IAttackAction:
                return player.AttackBlockedPlayer;
            case ISpecialAction:
                return player.SpecialBlockedPlayer;
            default:
                Debug.LogError("Not a valid action to check block status (on player)" + action.ActionName);
                throw new Exception();
        }
    }
    
    /// <summary>
    /// Highlights what the local player can click next and returns how many start cells were
    /// highlighted. It returns 0 without input authority or outside the local turn.
    /// </summary>
    private int ShowAllValidCells()
    {
        if (!HasInputAuthority)
        {
            return 0;
        }

        int movesFound = 0;

        if (!MainGameplayController.Instance.IsLocalPlayerTurn())
        {
            Debug.Log("Not player's turn not showing unit positions");
            return 0;
        }

        if (playerSelection.HasSelection())
        {
            var selectedAction = playerSelection.GetCurrentAction();
            switch (selectedAction)
            {
                // For a unit with no action chosen, each usable action's first cells are shown,
                // but only those from which the whole action can still be completed.
                case null:
                    //A unit is selected without an action, show the cells of every action it can take
                    var selectedCharacter = playerSelection.GetCurrentSelectedCharacter();

                    foreach (ActionKeys key in Enum.GetValues(typeof(ActionKeys)))
                    {
                        bool validAction = false;
                        var characterAction = selectedCharacter.GetAction(key);
                        if (characterAction != null)
                        {
                            validAction = !ActionBlockCheck(characterAction, this) && !ActionBlockCheck(characterAction, selectedCharacter) && CurrentStamina >= characterAction.StaminaCost && selectedCharacter.CurrentStamina >= characterAction.StaminaCost && PrimitiveDeepValidateAction(characterAction);
                        }

                        if (validAction)
                        {
                            var actionStarts = characterAction.GetValidPositionsPrimitive(new GridPositionFusion[0]);
                            var acceptedActionStarts = new List<GridPosition>();
                            foreach (var position in actionStarts)
                            {
                                if (PrimitiveDeepValidateAction(characterAction, new GridPositionFusion[] { new GridPositionFusion(position) }))
                                {
                                    acceptedActionStarts.Add(position);
                                }
                            }

                            // Counts accepted start cells across all of the unit's actions, so one
                            // cell can be counted once per action.
                            movesFound += acceptedActionStarts.Count;
                            GridGameplayController.Instance.ShowValidCells(acceptedActionStarts.ToArray(), characterAction.MainHighlight);
                        }
                    }
                    break;

                // While a card is in progress, the next valid cells are shown, filtered by whether
                // the card can still be completed after each one.
                case ICardAction:
                    //I am a card action, use logic concerning targets instead
                    var cardValidStarts = selectedAction.GetValidPositionsPrimitive(playerSelection.GetCurrentSelectedGridPositions()).ToList();

                    var cardAcceptedStarts = new List<GridPosition>();
                    foreach (var position in cardValidStarts)
                    {
                        //calls the deep validate algorithm (backwards recursion) to see if the selection can be completed
                        if (PrimitiveDeepValidateAction(selectedAction, playerSelection.GetCurrentSelectedGridPositions().Append(new GridPositionFusion(position)).ToArray()))
                        {
                            cardAcceptedStarts.Add(position);
                        }
                    }

                    var cardSelectedPositions = playerSelection.GetCurrentSelectedGridPositions().ToList();

                    var cardSelectedList = new List<GridPosition>();

                    // Already chosen cells are removed from the accepted list so they are drawn
                    // only with the Selected highlight. If A is chosen and A, B are accepted, B is
                    // shown as a target and A as selected.
                    foreach (var position in cardSelectedPositions)
                    {
                        var newGridPosition = new GridPosition(position);
                        if (cardAcceptedStarts.Contains(newGridPosition))
                        {
                            cardAcceptedStarts.Remove(newGridPosition);
                        }
                        cardSelectedList.Add(new GridPosition(position));
                    }

                    var enemyUnitPositions = new List<GridPosition>();
                    var allyUnitPositions = new List<GridPosition>();
                    var groundPositions = new List<GridPosition>();

                    foreach (var position in cardAcceptedStarts)
                    {
                        if (PathfindingController.Instance.GetOccupantOnGridPrimitive(position) == Occupant.Character)
                        {
                            // A unit whose FactionSystemReference is null compares unequal to
                            // Faction and is sorted as an enemy.
                            if (PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(position).FactionSystemReference?.Faction == Faction)
                            {
                                allyUnitPositions.Add(position);
                                continue;
                            }
                            else
                            {
                                enemyUnitPositions.Add(position);
                                continue;
                            }


                        }
                        groundPositions.Add(position);

                    }

                    // All three groups currently use the card's MainHighlight.
                    GridGameplayController.Instance.ShowValidCells(enemyUnitPositions.ToArray(), selectedAction.MainHighlight);
                    GridGameplayController.Instance.ShowValidCells(allyUnitPositions.ToArray(), selectedAction.MainHighlight);
                    GridGameplayController.Instance.ShowValidCells(groundPositions.ToArray(), selectedAction.MainHighlight);

                    GridGameplayController.Instance.ShowValidCells(cardSelectedList.ToArray(), HighlightType.Selected);
                    break;

                default:
                    // Covers a movement, attack or special action in progress. It shows
                    // completable next cells and the cells already chosen, just as the card case
                    // does without the ally and enemy split.
                    var validStarts = selectedAction.GetValidPositionsPrimitive(playerSelection.GetCurrentSelectedGridPositions()).ToList();

                    var acceptedStarts = new List<GridPosition>();
                    foreach (var position in validStarts)
                    {
                        //Double Deep check (ie, if its selected (target) along with currently selected, will it have a full third (its not gonna work)
                        if (PrimitiveDeepValidateAction(selectedAction, playerSelection.GetCurrentSelectedGridPositions().Append(new GridPositionFusion(position)).ToArray()))
                        {
                            acceptedStarts.Add(position);
                        }
                    }

                    var deepSelectedPosition = playerSelection.GetCurrentSelectedGridPositions().ToList();

                    var deepSelectedList = new List<GridPosition>();

                    foreach (var position in deepSelectedPosition)
                    {
                        var newGridPosition = new GridPosition(position);
                        if (acceptedStarts.Contains(newGridPosition))
                        {
                            acceptedStarts.Remove(newGridPosition);
                        }
                        deepSelectedList.Add(newGridPosition);
                    }

                    GridGameplayController.Instance.ShowValidCells(acceptedStarts.ToArray(), selectedAction.MainHighlight);
                    GridGameplayController.Instance.ShowValidCells(deepSelectedList.ToArray(), HighlightType.Selected);
                    break;
            }
        }
        else
        {
            Debug.Log("Showing Available Units to Move");

            // With nothing selected, only this player's units that have at least one usable action
            // are highlighted. The player's own block flags are read directly here rather than
            // through ActionBlockCheck.
            var occupiedPositions = PathfindingController.Instance.FindAllCharactersPrimitive();
            var validMoveOptions = new List<GridPosition>();

            
            

            foreach (var position in occupiedPositions)
            {
                var referenceObject = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(position);
                var tempCharacter = referenceObject.WelbevexCharacterController;

                if (Faction != tempCharacter.Faction)
                {
                    continue;
                }

                bool validMovement = false;
                bool validAttack = false;
                bool validSpecial = false;

                var movementAction = tempCharacter.GetAction(ActionKeys.MOVEMENT);
                if (movementAction != null)
                {
                    validMovement = !MovementBlockedPlayer && !tempCharacter.MovementBlockedCharacter && CurrentStamina >= movementAction.StaminaCost && tempCharacter.CurrentStamina >= movementAction.StaminaCost && PrimitiveDeepValidateAction(movementAction);
                }

                var attackAction = tempCharacter.GetAction(ActionKeys.ATTACK);
                if (attackAction != null)
                {
                    validAttack = !AttackBlockedPlayer && !tempCharacter.AttackBlockedCharacter && CurrentStamina >= attackAction.StaminaCost && tempCharacter.CurrentStamina >= attackAction.StaminaCost && PrimitiveDeepValidateAction(attackAction);
                }

                var specialAction = tempCharacter.GetAction(ActionKeys.SPECIAL);
                if (specialAction != null)
                {
                    validSpecial = !SpecialBlockedPlayer && !tempCharacter.SpecialBlockedCharacter && CurrentStamina >= specialAction.StaminaCost && tempCharacter.CurrentStamina >= specialAction.StaminaCost && PrimitiveDeepValidateAction(specialAction);
                }

                if (!validMovement && !validAttack && !validSpecial)
                {
                    continue;
                }
                
                validMoveOptions.Add(position);
            }
            movesFound += validMoveOptions.Count;

            GridGameplayController.Instance.ShowValidCells(validMoveOptions.ToArray(), HighlightType.Ally);

        }
        return movesFound;
    }

    /// <summary>
    /// Greenlights the usable cards and returns how many there are. handShowing is set before the
    /// early returns, so it is true even when a selection is in progress.
    /// </summary>
    private int ShowAllValidCards()
    {
        if (!HasInputAuthority)
        {
            return 0;
        }

        handShowing = true;

        if (playerSelection.HasSelection())
        {
            return 0;
        }

        if (!MainGameplayController.Instance.IsLocalPlayerTurn())
        {//not your turn
            Debug.Log("Not player's turn not showing unit positions");
            return 0;
        }
        int cardsFound = 0;

        bool[] greenlight;

        // An initial choice is greenlit only if it is not blank, costs at most 1 stamina, and its
        // mandatory cells can be completed.
        if (pregameSelection)
        {
            greenlight = new bool[initialUnitCardActions.Length];
            for (int i = 0; i < greenlight.Length; i++)
            {
                greenlight[i] = false;
            }

            for (int i = 0; i < initialUnitCardActions.Length; i++)
            {
                if (initialUnitCardActions[i].CardId == 0)
                {
                    Debug.LogError("Card ID 0 in initial unit selection, major error");
                    continue;
                }

                if(initialUnitCardActions[i].StaminaCost > 1)
                {
                    Debug.LogError("Card costs more than 1 stamina on initial unit selection, major error");
                    continue;
                }

                var validity = PrimitiveDeepValidateAction(initialUnitCardActions[i]);

                if(!validity)
                {
                    Debug.LogError("Unit will be unable to fully spawn to the end (multiple selection usually)");
                    continue;
                }

                cardsFound++;
                greenlight[i] = true;
            }

            GameplayCanvasController.Instance.SetInitialHandHighlight(greenlight);
        }
        else
        {
            greenlight = new bool[localPlayerHand.Length];
            for(int i = 0; i < greenlight.Length; i++)
            {
                greenlight[i] = false;
            }

            // A hand card is greenlit when its slot is not blank, stamina covers it, and, if it
            // has selections, the recursive search finds a complete path.
            for (int i = 0; i < localPlayerHand.Length; i++)
            {
                //Card id of 0 is blank/empty slot, handle if not possible.
                if (localPlayerHand[i].CardId == 0)
                {
                    continue;
                }


                if (CurrentStamina < localPlayerHand[i].StaminaCost)
                {
                    continue;
                }

                if (localPlayerHand[i].SelectionCount > 0)
                {
                    var validity = PrimitiveDeepValidateAction(localPlayerHand[i]);
                    
                    if (!validity)
                    {
                        continue;
                    }
                }
                
                cardsFound++;
                greenlight[i] = true;

            }

            GameplayCanvasController.Instance.SetHandHighlight(greenlight, PlayerCardHandPositions.ToArray());

        }
        return cardsFound;
    }

    /// <summary>
    /// Returns the selected unit's name, or an empty string when no unit is selected.
    /// </summary>
    public string GetCurrentlySelectedUnitInformation()
    {
        var selectedUnit = playerSelection.GetCurrentSelectedCharacter();
        if (selectedUnit != null)
        {
            return selectedUnit.Name.ToString();
        }
        return "";

    }

    public bool PlayerHasSelection()
    {
        return playerSelection.HasSelection();
    }


    /// <summary>
    /// Requires state authority. It returns the new server-side Buff, or null when authority is
    /// missing or all sixteen slots are taken.
    /// </summary>
    public Buff ApplyBuff(int buffId)
    {
        if (!HasStateAuthority)
        {
            Debug.LogError("Non-state attempting to apply buffs");
            return null;
        }

        int networkBuffIndex = -1;
        
        // Takes the first free slot. With slot ids 5, 0, 7 and so on, the buff goes into index 1.
        NetworkedBuff[] netlist = Buffs.ToArray();
        for (int i = 0; i < netlist.Length; i++)
        {
            if (netlist[i].BuffId == 0)
            {
                networkBuffIndex = i;
                break;
            }
        }

        if (networkBuffIndex == -1)
        {
            Debug.LogError("Buff Array is at full capacity. Unable to add another buff to this unit");
            return null;
        }

        Debug.Log($"Applying server-synched-buff on index: {networkBuffIndex} with buff id {buffId}");
        // The networked entry is written first, and the server Buff is then created with the same
        // index so RemoveBuff can find it again.
        Buffs.Set(networkBuffIndex, new NetworkedBuff(buffId));

        Debug.Log($"Applying server-buff on buff index: {networkBuffIndex}");
        var buff = Buff.InstantiateBuff(this, buffId, networkBuffIndex);

        ServerBuffList.Add(buff);
        // On the state authority this event runs UpdatePlayerFromBuffs, which rewrites the
        // networked flags.
        OnBuffListChanged?.Invoke(this, EventArgs.Empty);
        return buff;

    }

    /// <summary>
    /// Clears the networked slot, then removes the one server Buff carrying that BuffIndex.
    /// Clearing a slot whose id is already 0 is refused.
    /// </summary>
    public void RemoveBuff(int index)
    {
        if (Buffs.Get(index).BuffId == 0)
        {
            Debug.LogError("Attempting to remove buff, but synchronized buff is already id=0 (blank). Something wrong here");
            return;
        }

        Buffs.Set(index, new NetworkedBuff(0));
        
        //remove from server-list too
        var buffs = ServerBuffList.Where(b => b.BuffIndex == index).ToArray();
        // Exactly one matching server buff must exist. Zero or several matches are logged and the
        // list is left unchanged.
        if (buffs.Length == 1)
        {
            //good to remove
        }
        else
        {
            if (buffs.Length > 1)
            {
                Debug.LogError("More than 1 buff with that index, not sure which to remove, ERROR");
                return;
            }
            else
            {
                Debug.LogError("No buff with that index found in server-side buff list, ERROR");
                return;
            }
        }

        ServerBuffList.Remove(buffs[0]);
        OnBuffListChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Removes buffs whose applier type is Normal and keeps all others. The index advances only
    /// past buffs that are kept, so the loop moves on only when a Normal buff's RemoveBuff takes it
    /// out of ServerBuffList.
    /// </summary>
    public void RemoveAllBuffs()
    {
        int i = 0;
        while(ServerBuffList.Count > i)
        {
            if(ServerBuffList[i].BuffApplierType != BuffApplier.Normal)
            {
                i++;
                continue;
            }
            ServerBuffList[i].RemoveBuff();
            
        }
    }

    /// <summary>
    /// Returns the slot index of every networked buff with that id, or an empty array when none
    /// match.
    /// </summary>
    public int[] FindBuffPrimitive(int buffId)
    {
        var returnBuff = new List<int>();

        for (int i = 0; i < Buffs.Length; i++)
        {
            if (Buffs[i].BuffId == buffId)
            {
                returnBuff.Add(i);
            }
        }

        return returnBuff.ToArray();
    }

    private void FusionGameplayPlayerController_OnBuffListChanged(object sender, EventArgs e)
    {
        UpdatePlayerFromBuffs();
    }

    /// <summary>
    /// Rebuilds every flag and the stamina modifier from scratch on each call, so removing a buff
    /// clears what it contributed.
    /// </summary>
    private void UpdatePlayerFromBuffs()
    {
        bool moveBlock = false;
        bool attackBlock = false;
        bool specialBlock = false;
        bool playerActionBlock = false;
        bool playerActionCounter = false;

        int staminaModifierTotal = 0;
        foreach (Buff buff in ServerBuffList)
        {
            switch (buff)
            {
                case MoveActionBlockPlayer:
                    // Block and counter flags are ORed, so a single buff reporting true is enough.
                    moveBlock = moveBlock || (buff as MoveActionBlockPlayer).IsMoveActionBlockedPlayer;

                    break;
                case AttackActionBlockPlayer:
                    attackBlock = attackBlock || (buff as AttackActionBlockPlayer).IsAttackActionBlockedPlayer;

                    break;
                case SpecialActionBlockPlayer:
                    specialBlock = specialBlock || (buff as SpecialActionBlockPlayer).IsSpecialActionBlockedPlayer;

                    break;
                case PlayerActionBlockPlayer:
                    playerActionBlock = playerActionBlock || (buff as PlayerActionBlockPlayer).IsPlayerActionBlockedPlayer;

                    break;

                // Secret buffs add nothing to the player flags.
                case Secret:
                    Debug.Log("Buff is a secret, continuing to next");
                    break;

                case PlayerActionCounterBuff:
                    playerActionCounter = playerActionCounter || (buff as PlayerActionCounterBuff).IsPlayerActionCountered;
                    break;
                case ReplenishStaminaModifierBuff:
                    // Modifiers add up. Buffs with modifiers of 1 and 2 give a
                    // ReplenishStaminaModifier of 3.
                    staminaModifierTotal += (buff as ReplenishStaminaModifierBuff).staminaModifier;
                    break;
                default:
                    Debug.LogError("That buff is not a recognized type, major error here");
                    break;
            }
        }


        // These are networked properties, so the recomputed flags reach the other client.
        MovementBlockedPlayer = moveBlock;
        AttackBlockedPlayer = attackBlock;
        SpecialBlockedPlayer = specialBlock;
        PlayerActionBlockedPlayer = playerActionBlock;
        PlayerActionCounteredPlayer = playerActionCounter;

        ReplenishStaminaModifier = staminaModifierTotal;

    }

    /// <summary>
    /// Returns the card instance in a hand slot. Empty slots hold a blank instance with CardId 0.
    /// </summary>
    public ICardAction GetLocalPlayerCard(int handIndex)
    {
        return localPlayerHand[handIndex];
    }
    
    //server side
    public void DrawCard()
    {
        //Drawing a card is done with the serverDeck, and modifies both the serverPosition and the hand on gamestatecontroller
        if (!HasStateAuthority)
        {
            return;
        }

        // Index 0 of ServerSidePlayerDeck is the top of the deck.
        if(ServerSidePlayerDeck.Count == 0)
        {
            Debug.Log("No cards found in deck (deck is likely empty/drawn out");
            return;
        }
        int cardId = ServerSidePlayerDeck[0];
        ServerSidePlayerDeck.RemoveAt(0);
        CurrentDeckSize = ServerSidePlayerDeck.Count;
        

        int emptyHandIndex = -1;
        for (int i = 0; i < PlayerHand.Length; i++)
        {
            if (PlayerHand[i] == 0)
            {
                emptyHandIndex = i;
                break;
            }
        }

        if (emptyHandIndex == -1)
        {
            Debug.Log("Hand is full, no card drawn");
            return;
        }

        // The new card goes after the highest display position. An empty hand has a maximum of -1,
        // so the card gets 0, and positions 0 and 1 lead to 2.
        int highestPosition = PlayerCardHandPositions.ToArray().Max();
        PlayerHand.Set(emptyHandIndex, cardId);
        PlayerCardHandPositions.Set(emptyHandIndex, highestPosition+1);
    }

    /// <summary>
    /// Draws a random card of the requested category during the initial phase and puts it in the
    /// first empty hand slot. The deck is reshuffled afterwards.
    /// </summary>
    public void InitialDrawSpecificCard(InitialCardType initialCardType)
    {
        if (!HasStateAuthority)
        {
            return;
        }

        // A new generator is created on every call.
        System.Random rand = new System.Random();

        List<int> indexValidDraw = new List<int>();

        // The three unit classes select unit cards costing exactly 1, 2 or 3 stamina, and Action
        // selects every action card.
        switch (initialCardType)
        {
            case InitialCardType.ClassOne:
                for (int i = 0; i < ServerSidePlayerDeck.Count; i++)
                {
                    var cardData = CardModel.GetCardData(ServerSidePlayerDeck[i]);
                    if(cardData.Type == CardType.Unit && cardData.StaminaCost == 1)
                    {
                        indexValidDraw.Add(i);
                    }
                }
                break;

            case InitialCardType.ClassTwo:
                for (int i = 0; i < ServerSidePlayerDeck.Count; i++)
                {
                    var cardData = CardModel.GetCardData(ServerSidePlayerDeck[i]);
                    if (cardData.Type == CardType.Unit && cardData.StaminaCost == 2)
                    {
                        indexValidDraw.Add(i);
                    }
                }
                break;
            case InitialCardType.ClassThree:
                for (int i = 0; i < ServerSidePlayerDeck.Count; i++)
                {
                    var cardData = CardModel.GetCardData(ServerSidePlayerDeck[i]);
                    if (cardData.Type == CardType.Unit && cardData.StaminaCost == 3)
                    {
                        indexValidDraw.Add(i);
                    }
                }
                break;
            case InitialCardType.Action:
                for (int i = 0; i < ServerSidePlayerDeck.Count; i++)
                {
                    var cardData = CardModel.GetCardData(ServerSidePlayerDeck[i]);
                    if (cardData.Type == CardType.Action)
                    {
                        indexValidDraw.Add(i);
                    }
                }
                break;
            default:
                Debug.LogError("Case not accounted for in initial draw, Error");
                return;
        }

        if (indexValidDraw.Count == 0)
        {
            Debug.Log("Error, one of the initial card-types is not present in the player's deck, likely faulty deck-building. Cannot execute initial draw. " + ((initialCardType == InitialCardType.ClassOne) ? "class one" : (initialCardType == InitialCardType.ClassTwo) ? "class two" : (initialCardType == InitialCardType.ClassThree) ? "class three" : (initialCardType == InitialCardType.Action) ? "action" : "Null?"));
            return;
        }

        // Picks one of the matching deck indices at random, removes that card, updates the
        // networked deck size, and then shuffles the remaining deck.
        int validIndex = rand.Next(0, indexValidDraw.Count);
        int cardId = ServerSidePlayerDeck[indexValidDraw[validIndex]];
        ServerSidePlayerDeck.RemoveAt(indexValidDraw[validIndex]);
        CurrentDeckSize = ServerSidePlayerDeck.Count;
        ShuffleDeck();



        int emptyHandIndex = -1;
        for (int i = 0; i < PlayerHand.Length; i++)
        {
            if (PlayerHand[i] == 0)
            {
                emptyHandIndex = i;
                break;
            }
        }

        if (emptyHandIndex == -1)
        {
            Debug.LogError("Hand is full, no card drawn. This shouldn't be possible in initial draw.");
            return;
        }

        int highestPosition = PlayerCardHandPositions.ToArray().Max();
        PlayerHand.Set(emptyHandIndex, cardId);
        PlayerCardHandPositions.Set(emptyHandIndex, highestPosition + 1);
    }

    /// <summary>
    /// Server-side call that handles the card-invoke script/key modifications before it invokes the card designated in the index
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="targetPositions"></param>
    /// <param name="cardIndex"></param>
    public void PlayCard(PlayerRef sender, GridPosition[] targetPositions, int cardIndex)
    {
        if (!HasStateAuthority)
        {
            return;
        }

        // The index has to be valid for the local hand, the networked hand and the position array
        // alike.
        if (cardIndex < 0 || cardIndex >= localPlayerHand.Length || cardIndex >= PlayerHand.Length || cardIndex >= PlayerCardHandPositions.Length)
        {
            Debug.LogError("Player attempted to play a card with a hand index that is out of bounds, cancelling action");
            return;
        }

        // Both the networked id and the local instance must be non-blank in this slot.
        if (PlayerHand[cardIndex] == 0 || localPlayerHand[cardIndex].CardId == 0)
        {
            Debug.LogError("Attempted to play a card with ID of 0 (Blank), cancelling action");
            return;
        }

        // The event args capture the card instance and targets before the slot is cleared, so
        // subscribers see the played card.
        var args = new PlayerActionEventArgs(localPlayerHand[cardIndex], sender, targetPositions.Select(gp => new GridPositionFusion(gp)).ToArray());
        
        // The secret trigger fires before PlayerActionCounteredPlayer is read.
        OnPlayerActionSecretTrigger?.Invoke(this, args);

        // A countered card still leaves the hand, but it is never invoked and only the Counter
        // event follows.
        if (PlayerActionCounteredPlayer)//player action counter
        {
            Debug.Log("Player attempted to play a card and it was countered. Not calling Invoke and removing card from hand");

            //credit subscribers news of a counter
            OnPlayerActionCounter?.Invoke(this, args);

            //remove card from hand
            PlayerHand.Set(cardIndex, 0);

            // Later cards shift down one position. Playing the slot at position 1 from positions
            // 0, 1, 2 leaves 0 and 1, with the played slot at -1.
            int positionSlot = PlayerCardHandPositions[cardIndex];
            PlayerCardHandPositions.Set(cardIndex, -1);

            for (int i = 0; i < PlayerCardHandPositions.Length; i++)
            {
                if (PlayerCardHandPositions[i] > positionSlot)
                {
                    PlayerCardHandPositions.Set(i, PlayerCardHandPositions[i] - 1);
                }
            }

        }
        else
        {
            //remove card from hand
            PlayerHand.Set(cardIndex, 0);

            int positionSlot = PlayerCardHandPositions[cardIndex];
            PlayerCardHandPositions.Set(cardIndex, -1);

            for (int i = 0; i < PlayerCardHandPositions.Length; i++)
            {
                if (PlayerCardHandPositions[i] > positionSlot)
                {
                    PlayerCardHandPositions.Set(i, PlayerCardHandPositions[i] - 1);
                }
            }



            // The local instance at that slot is invoked with the original GridPosition targets,
            // and then Invoke and End are raised.
            localPlayerHand[cardIndex].Invoke(sender, targetPositions);

            OnPlayerActionInvoke?.Invoke(this, args);
            OnPlayerActionEnd?.Invoke(this, args);
        }
    }
    
    
    /// <summary>
    /// Set only by InitializeDeck on the state authority. Client copies never receive the list, so
    /// they rely on CurrentDeckSize.
    /// </summary>
    public List<int> ServerSidePlayerDeck { get; set; }

    public void ShuffleDeck()
    {
        if(!HasStateAuthority)
        {
            return;
        }
        ServerSidePlayerDeck.Shuffle();
    }

    /// <summary>
    /// Copies the given ids into a new list and publishes its count. It does nothing without state
    /// authority.
    /// </summary>
    public void InitializeDeck(int[] deck)
    {
        if (!HasStateAuthority)
        {
            return;
        }
        ServerSidePlayerDeck = new List<int>(deck);
        CurrentDeckSize = ServerSidePlayerDeck.Count;
    }

    /// <summary>
    /// Returns the ids of up to three one-stamina unit cards from the deck. With fewer than three,
    /// all of them come back in deck order. Otherwise the matches are shuffled and the first three
    /// taken, so a deck with five matches yields three random ones.
    /// </summary>
    public int[] InitialFindUnits()
    {
        if (!HasStateAuthority)
        {
            return null;
        }

        var options = new List<int>();

        for(int i = 0; i < ServerSidePlayerDeck.Count; i++)
        {
            var cardData = CardModel.GetCardData(ServerSidePlayerDeck[i]);
            if(cardData.Type == CardType.Unit && cardData.StaminaCost == 1)
            {
                options.Add(ServerSidePlayerDeck[i]);
            }
        }

        if (options.Count < 3)
        {
            return options.ToArray();
        }
        options.Shuffle();
        return options.GetRange(0, 3).ToArray();
    }

    /// <summary>
    /// Removes the first occurrence of cardId from the deck and reshuffles it. The card has to be
    /// present.
    /// </summary>
    public void InitialRemoveFromDeck(int cardId)
    {
        int foundIndex = -1;
        //run check until index found. Since its validity is checked in evaluations (secondary query), a missing card should be impossible
        for (int i = 0; i < ServerSidePlayerDeck.Count; i++)
        {
            if (ServerSidePlayerDeck[i] == cardId)
            {
                foundIndex = i;
                break;
            }
        }

        ServerSidePlayerDeck.RemoveAt(foundIndex);//remove first instance of card from deck
        ShuffleDeck();//reshuffle the deck for randomness. (probably redundant at this point.
    }

    /// <summary>
    /// Runs when the hand or the display positions change. It rebuilds local cards first so the
    /// card count and canvas read the new slots.
    /// </summary>
    [Preserve]
    public static void OnServerHandChangeCallback(Changed<FusionGameplayPlayerController> changed)
    {
        changed.Behaviour.SyncLocalHand();
        changed.Behaviour.UpdatePlayerCard();
        
    }

    /// <summary>
    /// Brings localPlayerHand in line with PlayerHand slot by slot, creating card instances only
    /// for slots whose id changed.
    /// </summary>
    void SyncLocalHand()
    {
        for (int i = 0; i < PlayerHand.Length; i++)
        {
            if (PlayerHand[i] != localPlayerHand[i].CardId)
            {
                if (PlayerHand[i] == 0)
                {
                    localPlayerHand[i] = ICardAction.GetBlank();
                }
                else
                {
                    var cardActionType = CardModel.GetCardData(PlayerHand[i]).CardAction;
                    // The card's CardAction type is created through its parameterless constructor
                    // and bound to this player through Setup.
                    var cardInstance = Activator.CreateInstance(cardActionType) as ICardAction;
                    cardInstance.Setup(this);
                    localPlayerHand[i] = cardInstance;
                }
            }
        }

        // Builds a log line of the card ids and display positions for debugging.
        string debugHand = "";
        foreach (var card in localPlayerHand)
        {
            if (card == null)
            {
                debugHand = " blank | ";
            }
            else
                debugHand += card.CardId + " | ";
        }

        debugHand += "\nAt Indices: ";

        foreach (int handIndex in PlayerCardHandPositions)
        {
            debugHand += handIndex + " | ";
        }

        Debug.Log(string.Format("{0}'s new hand: ", Object.InputAuthority.RawEncoded) + debugHand);

        // Only the owning client redraws its hand, and it re-greenlights cards only while the hand
        // is being shown.
        if (HasInputAuthority)
        {
            GameplayCanvasController.Instance.UpdateHand(PlayerHand.ToArray(), PlayerCardHandPositions.ToArray());

            if (handShowing)
            {
                ShowAllValidCards();
            }
        }
        
    }

    




    //INITIAL PHASE
    [Rpc(RpcSources.StateAuthority, RpcTargets.InputAuthority)]
    public void RPC_PregameUnitSpawn(int[] cardIds)
    {
        // Runs on the owning client. The flag is set first so the highlight calls below use the
        // initial choices rather than the hand.
        pregameSelection = true;
        initialUnitCardIds = cardIds;

        var pregameActions = new List<ICardAction>();

        // Each offered id becomes a card instance bound to this player, in the same order as
        // cardIds.
        foreach(var cardId in initialUnitCardIds)
        {
            var cardInstance = Activator.CreateInstance(CardModel.GetCardData(cardId).CardAction) as ICardAction;
            cardInstance.Setup(this);
            pregameActions.Add(cardInstance);
        }

        initialUnitCardActions = pregameActions.ToArray();
        
        // With no selection, the unit highlight counts this player's usable units and the card
        // highlight counts the usable initial choices. Their sum sets the end-turn status just as
        // at turn start.
        int movesFound = ShowAllValidCells();
        int cardsFound = ShowAllValidCards();

        int combinedPositionsFound = movesFound + cardsFound;
        GameplayCanvasController.Instance.SetEndTurnStatus((combinedPositionsFound > 0) ? GameplayCanvasController.EndTurnStatus.Available : GameplayCanvasController.EndTurnStatus.Final);

        GameplayCanvasController.Instance.UpdateInitialSelection(cardIds);
    }

    /// <summary>
    /// Lets the state authority end this player's turn through the same local cleanup and RPC as
    /// EndTurn.
    /// </summary>
    [Rpc(RpcSources.StateAuthority, RpcTargets.InputAuthority)]
    public void RPC_ForceEndTurn()
    {
        EndTurn();
    }
}
