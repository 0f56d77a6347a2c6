/*
 * Base for the buffs carried by a unit or player. Each buff keeps its owning buff system, its slot
 * index, how it was applied and a charge count. It can subscribe itself to action, health,
 * player-card and turn events, and every subscription is recorded so RemoveAllListeners can undo
 * it. The static InstantiateBuff turns a numeric id into a concrete subclass through
 * BuffReferences, whose first element selects the class and whose second carries its parameter,
 * and it attaches the listeners some kinds need. By default each handled event spends one charge
 * through ReduceCharge; reaching zero or below calls RemoveBuff, which unsubscribes the buff and
 * then asks the owner to drop it by index.
 */
using Fusion;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Subclasses supply BuffType and may override the protected trigger handlers; a handler that is
/// not overridden only spends one charge.
/// </summary>
public abstract class Buff
{
    /// <summary>
    /// Slot of this buff in its owner. InstantiateBuff fills it from its arrayIndex argument, and
    /// RemoveBuff passes it back so the owner knows which entry to drop.
    /// </summary>
    protected readonly int buffIndex;
    public int BuffIndex { get => buffIndex; }

    /// <summary>
    /// Buff system of the unit or player carrying this buff; removal is routed through it.
    /// </summary>
    protected readonly IBuffSystem affectedUnitBuffSystem;
    public IBuffSystem AffectedUnitBuffSystem { get => affectedUnitBuffSystem; }

    public abstract BuffTypes BuffType { get; }

    /// <summary>
    /// InstantiateBuff derives this from the id range alone: ids above 2000 are Secret, 1001 to
    /// 2000 are Aura, and anything lower is Normal.
    /// </summary>
    protected readonly BuffApplier buffApplier;
    public BuffApplier BuffApplierType { get => buffApplier; }

    /// <summary>
    /// Remaining triggers. It starts at 1, so unless a subclass raises it, the first handled event
    /// removes the buff.
    /// </summary>
    protected int charges = 1;

    /// <summary>
    /// Each list records the event sources this buff subscribed to for one event, so
    /// RemoveAllListeners can detach from exactly those objects. A source added twice appears twice
    /// and is detached twice.
    /// </summary>
    private List<IAttackAction> OnAttackSecretTriggerControllers = new List<IAttackAction>();
    private List<IAttackAction> OnAttackCounterTriggerControllers = new List<IAttackAction>(); 
    private List<IAttackAction> OnAttackInvokeTriggerControllers = new List<IAttackAction>();
    private List<IAttackAction> OnAttackEndTriggerControllers = new List<IAttackAction>();
    private List<IMovementAction> OnMovementSecretTriggerControllers = new List<IMovementAction>();
    private List<IMovementAction> OnMovementCounterTriggerControllers = new List<IMovementAction>();
    private List<IMovementAction> OnMovementInvokeTriggerControllers = new List<IMovementAction>();
    private List<IMovementAction> OnMovementEndTriggerControllers = new List<IMovementAction>();

    private List<ISpecialAction> OnSpecialSecretTriggerControllers = new List<ISpecialAction>();
    private List<ISpecialAction> OnSpecialCounterTriggerControllers = new List<ISpecialAction>();
    private List<ISpecialAction> OnSpecialInvokeTriggerControllers = new List<ISpecialAction>();
    private List<ISpecialAction> OnSpecialEndTriggerControllers = new List<ISpecialAction>();

    /// <summary>
    /// Health sources are the character objects themselves, not one of their actions.
    /// </summary>
    private List<IHealthSystem> OnHealthChangeControllers = new List<IHealthSystem>();
    private List<IHealthSystem> OnHealthDeathControllers = new List<IHealthSystem>();

    /// <summary>
    /// Filled only by AddListener_OnPlayer; each entry is a player's card system rather than a
    /// character.
    /// </summary>
    private List<ICardSystem> OnPlayerActionSecretControllers = new List<ICardSystem>();
    private List<ICardSystem> OnPlayerActionCounterControllers = new List<ICardSystem>();
    private List<ICardSystem> OnPlayerActionInvokeControllers = new List<ICardSystem>();
    private List<ICardSystem> OnPlayerActionEndControllers = new List<ICardSystem>();

    /// <summary>
    /// Turn events come from one game-wide source, so one reference per event kind is kept instead
    /// of a list. A later AddListener_OnGame call for the same kind replaces the stored reference.
    /// Null means the buff never subscribed to that event, and RemoveAllListeners skips it.
    /// </summary>
    private ITurnSystem OnTurnStartTriggerController = null;
    private ITurnSystem OnTurnEndStartTriggerController = null;
    private ITurnSystem OnTurnEndResolveTriggerController = null;

    // References to buff effects
    public static Dictionary<int, int[]> BuffReferences = new Dictionary<int, int[]> 
    {
        { 0, new int[] {} },            // NoBuff (error)
        { 1, new int[] { 0, -1} },      // AttackDamageConstant
        { 2, new int[] { 0, -2 } },     // AttackDamageHalfConstant
        { 3, new int[] { 0, -3 } },     // AttackDamageLethalConstant
        { 4, new int[] { 7, 1 } },      // AttackDamageBlockShield
        { 5, new int[] { 0, 1 } },    // AttackRangeConstant
        { 1001, new int[] { 5, 1 } },   // SnareConstant

        { 2001, new int[] {2001} },    // Movement Counter Secret
        { 2002, new int[] {2002} },    // Attack Counter Secret
        { 2003, new int[] {2003} },    // Special Counter Secret
        { 2004, new int[] {2004} },    // Player Action Counter Secret
        { 2005, new int[] {2005} },    // CPR Secret

        { 9001, new int[] {9001, 1} }, // Movement Counter Buff
        { 9002, new int[] {9002, 1} }, // Attack Counter Buff
        { 9003, new int[] {9003, 1} }, // Special Counter Buff
        { 9004, new int[] {9004, 1} }, // Player Action Counter Buff
        { 100003, new int[] {7, 1} },   // AttackActionBlockPlayer (Ad Break)
        { 100004, new int[] {12, -Card_EyeShot.EYESHOT_STAMINA_REDUCTION} },  // ReplenishStaminaModifier (Eye Shot)

        { 100000, new int[] {9, 1} },       // MoveActionBlockConstant
        { 100001, new int[] {10, 1} },      // AttackActionBlockConstant
        { 100002, new int[] {11, 1} }       // SpecialActionBlockConstant
    };

    /// <summary>
    /// Stores only the three identity fields. Listeners are attached afterwards through the
    /// AddListener methods, as InstantiateBuff does for the counter and secret kinds.
    /// </summary>
    protected Buff(IBuffSystem buffedUnit, int buffIndex, BuffApplier buffApplier)
    {
        this.affectedUnitBuffSystem = buffedUnit;
        this.buffIndex = buffIndex;
        this.buffApplier = buffApplier;
    }


    /// <summary>
    /// Unsubscribes first and only then asks the owner to drop the buff, so its handlers are no
    /// longer attached once it is gone. An override that skips the base call leaves both steps
    /// undone.
    /// </summary>
    public virtual void RemoveBuff()
    {
        // Remove all listeners
        RemoveAllListeners();

        // Remove buff from list kept in controller
        this.AffectedUnitBuffSystem.RemoveBuff(this.BuffIndex);
    }

    /// <summary>
    /// Walks every recorded source list and the three turn references, and detaches the handler
    /// that the matching AddListener call attached. The lists themselves are not cleared.
    /// </summary>
    protected virtual void RemoveAllListeners()
    {
        // Remove attack action listeners
        foreach (IAttackAction attackAction in OnAttackSecretTriggerControllers)
        {
            // Each removal must name the same handler method that was added; otherwise the event
            // keeps a reference to this buff.
            attackAction.OnAttackActionSecretTrigger -= OnAttackSecretTrigger;
        }
        foreach (IAttackAction attackAction in OnAttackCounterTriggerControllers)
        {
            attackAction.OnAttackActionCountered -= OnAttackCounterTrigger;
        }
        foreach (IAttackAction attackAction in OnAttackInvokeTriggerControllers)
        {
            attackAction.OnAttackActionInvoked -= OnAttackStartTrigger;
        }
        foreach (IAttackAction attackAction in OnAttackEndTriggerControllers)
        {
            attackAction.OnAttackActionEnd -= OnAttackEndTrigger;
        }

        // Remove move action listeners
        foreach (IMovementAction movementAction in OnMovementSecretTriggerControllers) 
        { 
            movementAction.OnMovementActionSecretTrigger -= OnMovementSecretTrigger;
        }
        foreach (IMovementAction movementAction in OnMovementCounterTriggerControllers)
        {
            movementAction.OnMovementActionCountered -= OnMovementCounterTrigger;
        }
        foreach (IMovementAction movementAction in OnMovementInvokeTriggerControllers)
        {
            movementAction.OnMovementActionInvoked -= OnMovementStartTrigger;
        }
        foreach (IMovementAction movementAction in OnMovementEndTriggerControllers)
        {
            movementAction.OnMovementActionEnd -= OnMovementEndTrigger;
        }

        // Remove special action listeners
        foreach (ISpecialAction specialAction in OnSpecialSecretTriggerControllers)
        {
            specialAction.OnSpecialActionSecretTrigger -= OnSpecialSecretTrigger;
        }
        foreach (ISpecialAction specialAction in OnSpecialCounterTriggerControllers)
        {
            specialAction.OnSpecialActionCountered -= OnSpecialCounterTrigger;
        }
        foreach (ISpecialAction specialAction in OnSpecialInvokeTriggerControllers)
        {
            specialAction.OnSpecialActionInvoked -= OnSpecialStartTrigger;
        }
        foreach (ISpecialAction specialAction in OnSpecialEndTriggerControllers)
        {
            specialAction.OnSpecialActionEnd -= OnSpecialEndTrigger;
        }

        // Remove health listeners
        foreach (IHealthSystem healthController in OnHealthChangeControllers)
        {
            healthController.OnHealthChange -= OnHealthChange;
        }
        foreach (IHealthSystem healthController in OnHealthDeathControllers)
        {
            healthController.OnHealthDeath -= OnHealthDeath;
        }

        // Remove player action listeners
        foreach (ICardSystem playerController in OnPlayerActionSecretControllers)
        {
            playerController.OnPlayerActionSecretTrigger -= OnPlayerActionSecretTrigger;
        }
        foreach (ICardSystem playerController in OnPlayerActionCounterControllers)
        {
            playerController.OnPlayerActionCounter -= OnPlayerActionCounterTrigger;
        }
        foreach (ICardSystem playerController in OnPlayerActionInvokeControllers)
        {
            playerController.OnPlayerActionInvoke -= OnPlayerActionStartTrigger;
        }
        foreach (ICardSystem playerController in OnPlayerActionEndControllers)
        {
            playerController.OnPlayerActionEnd -= OnPlayerActionEndTrigger;
        }


        // Remove turn listener
        if (OnTurnEndStartTriggerController != null)
        {
            // These null checks are needed because each turn reference is set only when
            // AddListener_OnGame was called with that event kind.
            OnTurnEndStartTriggerController.OnTurnEnd -= OnTurnEndStartTrigger;
        }
        if (OnTurnEndResolveTriggerController != null)
        {
            OnTurnEndResolveTriggerController.OnTurnEndResolve -= OnTurnEndResolveTrigger;
        }
        if (OnTurnStartTriggerController != null)
        {
            OnTurnStartTriggerController.OnTurnStart -= OnTurnStartTrigger;
        }
    }

    /// <summary>
    /// Adds a listener to the Buff for the input ICharacter. If there is no action on the character corresponding to the action, a log is written and no listener is created.
    /// </summary>
    /// <param name="character"></param>
    /// <param name="buffType"></param>
    public void AddListener_OnCharacter(ICharacter character, BuffListenerType buffType)
    {
        // A null character is logged as an error and nothing is subscribed. The later early
        // returns in this method log at normal level only.
        if (character == null)
        {
            Debug.LogError("ICharacter parameter is null, not assigning listener");
            return;
        }

        // Each case fetches the character's action for the listener type and returns with a log if
        // it is absent. Otherwise it subscribes the matching handler and records the source for
        // RemoveAllListeners.
        switch (buffType)
        {
            // Attack Action listeners
            case (BuffListenerType.AttackSecret):
                {
                    // The as-cast gives null both when GetAction returns null and when the action
                    // is not an IAttackAction. Returning here leaves the buff without this
                    // listener, and the caller sees nothing but the log.
                    if ((character.GetAction(ActionKeys.ATTACK) as IAttackAction) == null) // Cast here already checks for null
                    {
                        Debug.Log("Unit doesnt have an attack, didn't assign listener");
                        return;
                    }

                    IAttackAction attackAction = (character.GetAction(ActionKeys.ATTACK) as IAttackAction);
                    attackAction.OnAttackActionSecretTrigger += OnAttackSecretTrigger;
                    // Recording the action object is what lets RemoveAllListeners detach from this
                    // exact object later.
                    OnAttackSecretTriggerControllers.Add(attackAction);
                }
                break;
            case (BuffListenerType.AttackCounter):
                {
                    if ((character.GetAction(ActionKeys.ATTACK) as IAttackAction) == null) // Cast here already checks for null
                    {
                        Debug.Log("Unit doesnt have an attack, didn't assign listener");
                        return;
                    }

                    IAttackAction attackAction = (character.GetAction(ActionKeys.ATTACK) as IAttackAction);
                    attackAction.OnAttackActionCountered += OnAttackCounterTrigger;
                    OnAttackCounterTriggerControllers.Add(attackAction);
                }
                break;
            case (BuffListenerType.AttackStart):
                {
                    if ((character.GetAction(ActionKeys.ATTACK) as IAttackAction) == null) // Cast here already checks for null
                    {
                        Debug.Log("Unit doesnt have an attack, didn't assign listener");
                        return;
                    }

                    IAttackAction attackAction = (character.GetAction(ActionKeys.ATTACK) as IAttackAction);
                    attackAction.OnAttackActionInvoked += OnAttackStartTrigger;
                    OnAttackInvokeTriggerControllers.Add(attackAction);
                }
                break;
            case (BuffListenerType.AttackEnd):
                {
                    if ((character.GetAction(ActionKeys.ATTACK) as IAttackAction) == null) // Cast here already checks for null
                    {
                        Debug.Log("Unit doesnt have an attack, didn't assign listener");
                        return;
                    }

                    IAttackAction attackAction = (character.GetAction(ActionKeys.ATTACK) as IAttackAction);
                    attackAction.OnAttackActionEnd += OnAttackEndTrigger;
                    OnAttackEndTriggerControllers.Add(attackAction);
                }
                break;


            // Movement Action listeners
            case (BuffListenerType.MovementSecret):
                {
                    // Movement cases mirror the attack cases and use the MOVEMENT key and
                    // IMovementAction.
                    if ((character.GetAction(ActionKeys.MOVEMENT) as IMovementAction) == null) // Cast here already checks for null
                    {
                        Debug.Log("Unit doesnt have movement, didn't assign listener");
                        return;
                    }

                    IMovementAction movementAction = (character.GetAction(ActionKeys.MOVEMENT) as IMovementAction);
                    movementAction.OnMovementActionSecretTrigger += OnMovementSecretTrigger;
                    OnMovementSecretTriggerControllers.Add(movementAction);
                }
                break;
            case (BuffListenerType.MovementCounter):
                {
                    if ((character.GetAction(ActionKeys.MOVEMENT) as IMovementAction) == null) // Cast here already checks for null
                    {
                        Debug.Log("Unit doesnt have movement, didn't assign listener");
                        return;
                    }

                    IMovementAction movementAction = (character.GetAction(ActionKeys.MOVEMENT) as IMovementAction);
                    movementAction.OnMovementActionCountered += OnMovementCounterTrigger;
                    OnMovementCounterTriggerControllers.Add(movementAction);
                }
                break;
            case (BuffListenerType.MovementStart):
                {
                    if ((character.GetAction(ActionKeys.MOVEMENT) as IMovementAction) == null) // Cast here already checks for null
                    {
                        Debug.Log("Unit doesnt have movement, didn't assign listener");
                        return;
                    }

                    IMovementAction movementAction = (character.GetAction(ActionKeys.MOVEMENT) as IMovementAction);
                    movementAction.OnMovementActionInvoked += OnMovementStartTrigger;
                    OnMovementInvokeTriggerControllers.Add(movementAction);
                }
                break;
            case (BuffListenerType.MovementEnd):
                {
                    if ((character.GetAction(ActionKeys.MOVEMENT) as IMovementAction) == null) // Cast here already checks for null
                    {
                        Debug.Log("Unit doesnt have movement, didn't assign listener");
                        return;
                    }

                    IMovementAction movementAction = (character.GetAction(ActionKeys.MOVEMENT) as IMovementAction);
                    movementAction.OnMovementActionEnd += OnMovementEndTrigger;
                    OnMovementEndTriggerControllers.Add(movementAction);
                }
                break;

            // Special Action listeners
            case (BuffListenerType.SpecialSecret):
                {
                    // Special cases mirror the attack cases and use the SPECIAL key and
                    // ISpecialAction.
                    if ((character.GetAction(ActionKeys.SPECIAL) as ISpecialAction) == null) // Cast here already checks for null
                    {
                        Debug.Log("Unit doesnt have special, didn't assign listener");
                        return;
                    }

                    ISpecialAction specialAction = (character.GetAction(ActionKeys.SPECIAL) as ISpecialAction);
                    specialAction.OnSpecialActionSecretTrigger += OnSpecialSecretTrigger;
                    OnSpecialSecretTriggerControllers.Add(specialAction);
                }
                break;
            case (BuffListenerType.SpecialCounter):
                {
                    if ((character.GetAction(ActionKeys.SPECIAL) as ISpecialAction) == null) // Cast here already checks for null
                    {
                        Debug.Log("Unit doesnt have special, didn't assign listener");
                        return;
                    }

                    ISpecialAction specialAction = (character.GetAction(ActionKeys.SPECIAL) as ISpecialAction);
                    specialAction.OnSpecialActionCountered += OnSpecialCounterTrigger;
                    OnSpecialCounterTriggerControllers.Add(specialAction);
                }
                break;
            case (BuffListenerType.SpecialStart):
                {
                    if ((character.GetAction(ActionKeys.SPECIAL) as ISpecialAction) == null) // Cast here already checks for null
                    {
                        Debug.Log("Unit doesnt have special, didn't assign listener");
                        return;
                    }

                    ISpecialAction specialAction = (character.GetAction(ActionKeys.SPECIAL) as ISpecialAction);
                    specialAction.OnSpecialActionInvoked += OnSpecialStartTrigger;
                    OnSpecialInvokeTriggerControllers.Add(specialAction);
                }
                break;
            case (BuffListenerType.SpecialEnd):
                {
                    if ((character.GetAction(ActionKeys.SPECIAL) as ISpecialAction) == null) // Cast here already checks for null
                    {
                        Debug.Log("Unit doesnt have special, didn't assign listener");
                        return;
                    }

                    ISpecialAction specialAction = (character.GetAction(ActionKeys.SPECIAL) as ISpecialAction);
                    specialAction.OnSpecialActionEnd += OnSpecialEndTrigger;
                    OnSpecialEndTriggerControllers.Add(specialAction);
                }
                break;

            // Health Action listeners
            case (BuffListenerType.HealthChange):
                {
                    // Health listeners need the character object itself to implement
                    // IHealthSystem, not one of its actions.
                    if ((character as IHealthSystem) == null) // Cast here already checks for null
                    {
                        Debug.Log("Unit doesn't have a health system, didn't assign listener");
                        return;
                    }

                    IHealthSystem healthController = (character as IHealthSystem);
                    healthController.OnHealthChange += OnHealthChange;
                    OnHealthChangeControllers.Add(healthController);
                }
                break;
            case (BuffListenerType.HealthDeath):
                {
                    if ((character as IHealthSystem) == null) // Cast here already checks for null
                    {
                        Debug.Log("Unit doesn't have a health system, didn't assign listener");
                        return;
                    }

                    IHealthSystem healthController = (character as IHealthSystem);
                    healthController.OnHealthDeath += OnHealthDeath;
                    OnHealthDeathControllers.Add(healthController);
                }
                break;

            // Player-action and turn listener types end up here, because they need a card system
            // or the turn source rather than a character. Nothing is subscribed.
            default:
                Debug.LogError("Buff Listener Type not recognized. Maybe you meant to call AddListener_OnGame or AddListener_OnPlayer?");
                break;
        }
    }

    /// <summary>
    /// Player whose turns the turn handlers react to. All three turn listener kinds share it, and
    /// every AddListener_OnGame call overwrites it, including a call with an unrecognised type.
    /// </summary>
    protected PlayerRef listenedPlayerId = PlayerRef.None;
    /// <summary>
    /// Adds a listener to the Buff for a player when theirs or another player's turn starts. This appraoch is preferred for actions that may occur at the beginning or end of a player's turn (e.g. draw card, CPR)
    /// </summary>
    /// <param name="playerId"></param>
    /// <param name="buffListenerType"></param>
    public void AddListener_OnGame(PlayerRef playerId, BuffListenerType buffListenerType)
    {
        // This is set before the switch, so one buff can follow only one player across all its
        // turn listeners.
        listenedPlayerId = playerId;

        switch (buffListenerType)
        {
            case (BuffListenerType.TurnEndStart):
                {
                    // The turn source is MainGameplayController.Instance. Keeping the reference
                    // lets RemoveAllListeners detach from that same object.
                    ITurnSystem turnSystem = MainGameplayController.Instance;

                    turnSystem.OnTurnEnd += OnTurnEndStartTrigger;
                    OnTurnEndStartTriggerController = turnSystem;
                }
                break;
            case (BuffListenerType.TurnEndResolve):
                {
                    ITurnSystem turnSystem = MainGameplayController.Instance;

                    turnSystem.OnTurnEndResolve += OnTurnEndResolveTrigger;
                    OnTurnEndResolveTriggerController = turnSystem;
                }
                break;
            case (BuffListenerType.TurnStart):
                {
                    ITurnSystem turnSystem = MainGameplayController.Instance;

                    turnSystem.OnTurnStart += OnTurnStartTrigger;
                    OnTurnStartTriggerController = turnSystem;
                }
                break;
            // Character and player listener types end up here and subscribe to nothing.
            // listenedPlayerId has already been changed by this point.
            default:
                Debug.LogError("Buff Listener Type not recognized. Maybe you meant to call AddListener_OnCharacter or AddListener_OnPlayer?");
                break;
        }

    }

    /// <summary>
    /// Adds a listener to the Buff for the input ICardSystem controller for the player. This appraoch is preferred for actions actiosn that are played by the player (e.g. discard)
    /// </summary>
    /// <param name="playerCardSystem"></param>
    /// <param name="buffListenerType"></param>
    public void AddListener_OnPlayer(ICardSystem playerCardSystem, BuffListenerType buffListenerType)
    {
        // The card system is subscribed to directly. For kind 9004, InstantiateBuff checks that
        // the unit is an ICardSystem before calling this method.
        switch (buffListenerType)
        {
            case (BuffListenerType.PlayerActionSecret):
                {
                    playerCardSystem.OnPlayerActionSecretTrigger += OnPlayerActionSecretTrigger;
                    OnPlayerActionSecretControllers.Add(playerCardSystem);
                }
                break;
            case (BuffListenerType.PlayerActionCounter):
                {
                    playerCardSystem.OnPlayerActionCounter += OnPlayerActionCounterTrigger;
                    OnPlayerActionCounterControllers.Add(playerCardSystem);
                }
                break;
            case (BuffListenerType.PlayerActionStart):
                {
                    playerCardSystem.OnPlayerActionInvoke += OnPlayerActionStartTrigger;
                    OnPlayerActionInvokeControllers.Add(playerCardSystem);
                }
                break;
            case (BuffListenerType.PlayerActionEnd):
                {
                    playerCardSystem.OnPlayerActionEnd += OnPlayerActionEndTrigger;
                    OnPlayerActionEndControllers.Add(playerCardSystem);
                }
                break;

            default:
                Debug.LogError("Buff Listener Type not recognized. Maybe you meant to call AddListener_OnCharacter or AddListener_OnGame?");
                break;
        }
    }



    // Virtual methods representing trigger behaviours for each buff type
    protected virtual void OnAttackSecretTrigger(object o, AttackEventArgs attackEventArgs) { ReduceCharge(1); }
    /// <summary>
    /// Like the secret handler above, these defaults ignore their event arguments and spend one
    /// charge for each event.
    /// </summary>
    protected virtual void OnAttackCounterTrigger(object o, AttackEventArgs attackEventArgs) { ReduceCharge(1); }
    protected virtual void OnAttackStartTrigger(object o, AttackEventArgs attackEventArgs) { ReduceCharge(1); }
    protected virtual void OnAttackEndTrigger(object o, AttackEventArgs attackEventArgs) { ReduceCharge(1); }

    /// <summary>
    /// The movement, special, player-action and health handlers below follow the same default of
    /// one charge for each event.
    /// </summary>
    protected virtual void OnMovementSecretTrigger(object o, MovementEventArgs movementEventArgs) { ReduceCharge(1); }
    protected virtual void OnMovementCounterTrigger(object o, MovementEventArgs movementEventArgs) { ReduceCharge(1); }
    protected virtual void OnMovementStartTrigger(object o, MovementEventArgs movementEventArgs) { ReduceCharge(1); }
    protected virtual void OnMovementEndTrigger(object o, MovementEventArgs movementEventArgs) { ReduceCharge(1); }

    protected virtual void OnSpecialSecretTrigger(object o, SpecialEventArgs specialEventArgs) { ReduceCharge(1); }
    protected virtual void OnSpecialCounterTrigger(object o, SpecialEventArgs specialEventArgs) { ReduceCharge(1); }
    protected virtual void OnSpecialStartTrigger(object o, SpecialEventArgs specialEventArgs) { ReduceCharge(1); }
    protected virtual void OnSpecialEndTrigger(object o, SpecialEventArgs specialEventArgs) { ReduceCharge(1); }

    /// <summary>
    /// Filters on NextPlayer, so only the start of the listened player's own turn spends a charge.
    /// Example: when listening to player A, a turn passing from B to A spends one charge, and a
    /// turn passing from A to B does not.
    /// </summary>
    protected virtual void OnTurnStartTrigger(object o, TurnChangeEventArgs turnChangeEventArgs)
    { 
        if (turnChangeEventArgs.NextPlayer == listenedPlayerId)
        {
            ReduceCharge(1); 
        }
    }
    /// <summary>
    /// The end triggers filter on PreviousPlayer instead, so they fire when the listened player's
    /// turn is the one ending. Example: when listening to A, a change from A to B spends one
    /// charge.
    /// </summary>
    protected virtual void OnTurnEndStartTrigger(object o, TurnChangeEventArgs turnChangeEventArgs) 
    {
        if (turnChangeEventArgs.PreviousPlayer == listenedPlayerId)
        {
            ReduceCharge(1);
        }
    }
    /// <summary>
    /// Uses the same filter as OnTurnEndStartTrigger but is hooked to OnTurnEndResolve, which
    /// AddListener_OnGame wires separately.
    /// </summary>
    protected virtual void OnTurnEndResolveTrigger(object o, TurnChangeEventArgs turnChangeEventArgs)
    {
        if (turnChangeEventArgs.PreviousPlayer == listenedPlayerId)
        {
            ReduceCharge(1);
        }
    }

    /// <summary>
    /// Player-action handlers do not check which player acted; the card system they were attached
    /// to decides when they run.
    /// </summary>
    protected virtual void OnPlayerActionSecretTrigger(object o, PlayerActionEventArgs playerActionEventArgs) { ReduceCharge(1);}
    protected virtual void OnPlayerActionCounterTrigger(object o, PlayerActionEventArgs playerActionEventArgs) { ReduceCharge(1);}
    protected virtual void OnPlayerActionStartTrigger(object o, PlayerActionEventArgs playerActionEventArgs) { ReduceCharge(1);}
    protected virtual void OnPlayerActionEndTrigger(object o, PlayerActionEventArgs playerActionEventArgs) { ReduceCharge(1);}

    /// <summary>
    /// Health handlers ignore which change or death occurred.
    /// </summary>
    protected virtual void OnHealthChange(object o, HealthEventArgs eventArgs) { ReduceCharge(1); }
    protected virtual void OnHealthDeath(object o, DeathEventArgs eventArgs) { ReduceCharge(1);}


    // Variables relevant for buffs that have charges
    /// <summary>
    /// Getter and setter for how many times the buff can be triggered. Buffs with 0 charges are removed and, in the case of buffs like counters, removed after first trigger
    /// </summary>
    public int Charges { get { return charges; } protected set { charges = value; } }

    /// <summary>
    /// Logic for reducing charge when buff trigger occurs
    /// </summary>
    protected void ReduceCharge(int i)
    {
        // Goes through the Charges setter. Example: with Charges 2 and i 1, the count becomes 1
        // and the buff stays; a second call brings it to 0 and removes it. A larger i still
        // removes the buff, because the test is <= 0.
        Charges -= i;

        if (Charges <= 0)
        {
            // Removal runs inside the event handler that spent the last charge.
            RemoveBuff();
        }
    }




    /// <summary>
    /// Helper method for buff factory classes to extrapolate buff information from an int and an index and instantiate the corresponding buff. 
    /// </summary>
    /// <param name="buffedUnit"></param>
    /// <param name="buffId"></param>
    /// <param name="arrayIndex"></param>
    /// <returns></returns>
    public static Buff InstantiateBuff(IBuffSystem buffedUnit, int buffId, int arrayIndex)
    {
        // Indexing throws KeyNotFoundException for an id that is not in BuffReferences. The
        // entry's first element picks the class in the switch below, and its second element, when
        // present, is the class's parameter.
        int[] buffReference = BuffReferences[buffId];
        // Example: id 5 gives Normal, 1001 gives Aura, and 2001, 9002 and 100001 all give Secret,
        // because every id above 2000 falls into the first branch.
        BuffApplier buffApplier = buffId > 2000 ? BuffApplier.Secret : buffId > 1000 ? BuffApplier.Aura : BuffApplier.Normal;
        // An empty entry, such as the one for id 0, makes this index throw
        // IndexOutOfRangeException.
        int buffEffectType = buffReference[0];

        Buff buff = null;

        // Worked example: id 100001 maps to {10, 1}. Effect type 10 builds an
        // AttackActionBlockCharacter with its flag set to true, and the applier is Secret because
        // 100001 is above 2000.
        switch (buffEffectType)
        {
            case (0): // AttackDamageBuff
                {
                    // Unity's Debug.Assert only logs and does not stop execution, so an entry
                    // shorter than two elements still reaches buffReference[1] and throws there.
                    Debug.Assert(buffReference.Length == 2, "Buff information incomplete, buff instantiation will not complete");
                    // Example: id 1 maps to {0, -1}, which gives an AttackDamageBuff with modifier
                    // -1 and applier Normal.
                    buff = new AttackDamageBuff(buffedUnit, arrayIndex, buffApplier, buffReference[1]);
                }
                break;
            case (1): // AttackRangeBuff
                {
                    Debug.Assert(buffReference.Length == 2, "Buff information incomplete, buff instantiation will not complete");
                    buff = new AttackRangeBuff(buffedUnit, arrayIndex, buffApplier, buffReference[1]);
                }
                break;
            // Effect types 2 to 4 return null at once, so callers must handle a null buff.
            case (2): // Not implemented
            case (3): // Not implemented
            case (4): // Not implemented
                return null;

            case (5): // UntargetableBuff
                {
                    Debug.Assert(buffReference.Length == 2, "Buff information incomplete, buff instantiation will not complete");
                    // Flag kinds turn the second element into a bool: exactly 1 gives true, and
                    // any other value gives false.
                    buff = new UntargetableBuff(buffedUnit, arrayIndex, buffApplier, buffReference[1] == 1 ? true : false);
                }
                break;
            case (6): // MoveActionBlockPlayer
                {
                    Debug.Assert(buffReference.Length == 2, "Buff information incomplete, buff instantiation will not complete");
                    buff = new MoveActionBlockPlayer(buffedUnit, arrayIndex, buffApplier, buffReference[1] == 1 ? true : false);
                }
                break;
            case (7): // AttackActionBlockPlayer
                {
                    Debug.Assert(buffReference.Length == 2, "Buff information incomplete, buff instantiation will not complete");
                    buff = new AttackActionBlockPlayer(buffedUnit, arrayIndex, buffApplier, buffReference[1] == 1 ? true : false);
                }
                break;
            case (8): // SpecialActionBlockPlayer
                {
                    Debug.Assert(buffReference.Length == 2, "Buff information incomplete, buff instantiation will not complete");
                    buff = new SpecialActionBlockPlayer(buffedUnit, arrayIndex, buffApplier, buffReference[1] == 1 ? true : false);
                }
                break;

            case (9): // MoveActionBlockCharacter
                {
                    Debug.Assert(buffReference.Length == 2, "Buff information incomplete, buff instantiation will not complete");
                    buff = new MoveActionBlockCharacter(buffedUnit, arrayIndex, buffApplier, buffReference[1] == 1 ? true : false);
                }
                break;
            case (10): // AttackActionBlockCharacter
                {
                    Debug.Assert(buffReference.Length == 2, "Buff information incomplete, buff instantiation will not complete");
                    buff = new AttackActionBlockCharacter(buffedUnit, arrayIndex, buffApplier, buffReference[1] == 1 ? true : false);
                }
                break;
            case (11): // SpecialActionBlockCharacter
                {
                    Debug.Assert(buffReference.Length == 2, "Buff information incomplete, buff instantiation will not complete");
                    buff = new SpecialActionBlockCharacter(buffedUnit, arrayIndex, buffApplier, buffReference[1] == 1 ? true : false);
                }
                break;
            case (12): // ReplenishStaminaModifierBuff
                {
                    Debug.Assert(buffReference.Length == 2, "Buff information incomplete, buff instantiation will not complete");
                    // Passes the raw second element. For id 100004 this is the negated
                    // Card_EyeShot.EYESHOT_STAMINA_REDUCTION.
                    buff = new ReplenishStaminaModifierBuff(buffedUnit, arrayIndex, buffApplier, buffReference[1]);
                }
                break;

            // Secret kinds listen to the character's secret event and to the end of the owner's
            // turn. Either event spends the single default charge and removes the buff, unless the
            // subclass changes this.
            case (2001): // MovementCounterSecret
                {
                    Debug.Assert(buffReference.Length == 1, "Buff information incomplete, buff instantiation will not complete");
                    buff = new MovementCounterSecret(buffedUnit, arrayIndex, buffApplier);
                    // If the unit is not an ICharacter, the as-cast passes null and
                    // AddListener_OnCharacter logs an error without subscribing.
                    buff.AddListener_OnCharacter(buffedUnit as ICharacter, BuffListenerType.MovementSecret);
                    // The unit must be a WelbevexCharacterController, because the InputAuthority
                    // of its network object is taken as the player whose turn end is watched.
                    buff.AddListener_OnGame((buffedUnit as WelbevexCharacterController).Object.InputAuthority, BuffListenerType.TurnEndStart);
                }
                break;
            case (2002): // AttackCounterSecret
                {
                    Debug.Assert(buffReference.Length == 1, "Buff information incomplete, buff instantiation will not complete");
                    buff = new AttackCounterSecret(buffedUnit, arrayIndex, buffApplier);
                    buff.AddListener_OnCharacter(buffedUnit as ICharacter, BuffListenerType.AttackSecret);
                    buff.AddListener_OnGame((buffedUnit as WelbevexCharacterController).Object.InputAuthority, BuffListenerType.TurnEndStart);
                }
                break;
            case (2003): // SpecialCounterSecret
                {
                    Debug.Assert(buffReference.Length == 1, "Buff information incomplete, buff instantiation will not complete");
                    buff = new SpecialCounterSecret(buffedUnit, arrayIndex, buffApplier);
                    buff.AddListener_OnCharacter(buffedUnit as ICharacter, BuffListenerType.SpecialSecret);
                    buff.AddListener_OnGame((buffedUnit as WelbevexCharacterController).Object.InputAuthority, BuffListenerType.TurnEndStart);
                }
                break;
            case (2004): // PlayerActionCounterSecret
                {
                    // For these two secret kinds no length assert is made and no listener is
                    // attached here.
                    buff = new PlayerActionCounterSecret(buffedUnit, arrayIndex, buffApplier);
                }
                break;
            case (2005): // CPRSecret
                {
                    buff = new CPRSecret(buffedUnit, arrayIndex, buffApplier);
                }
                break;


            // Counter buffs listen only to the counter event of one action and have no turn
            // listener, so only that event spends their charge.
            case (9001): // MovementCounterBuff
                {
                    Debug.Assert(buffReference.Length == 2, "Buff information incomplete, buff instantiation will not complete");
                    buff = new MovementCounterBuff(buffedUnit, arrayIndex, buffApplier, (buffReference[1] == 1 ? true : false));
                    buff.AddListener_OnCharacter(buffedUnit as ICharacter, BuffListenerType.MovementCounter);
                }
                break;
            case (9002): // AttackCounterBuff
                {
                    Debug.Assert(buffReference.Length == 2, "Buff information incomplete, buff instantiation will not complete");
                    buff = new AttackCounterBuff(buffedUnit, arrayIndex, buffApplier, (buffReference[1] == 1 ? true : false));
                    buff.AddListener_OnCharacter(buffedUnit as ICharacter, BuffListenerType.AttackCounter);
                }
                break;
            case (9003): // SpecialCounterBuff
                {
                    Debug.Assert(buffReference.Length == 2, "Buff information incomplete, buff instantiation will not complete");
                    buff = new SpecialCounterBuff(buffedUnit, arrayIndex, buffApplier, (buffReference[1] == 1 ? true : false));
                    buff.AddListener_OnCharacter(buffedUnit as ICharacter, BuffListenerType.SpecialCounter);
                }
                break;
            case (9004): // PlayerActionCounterBuff
                {
                    Debug.Assert(buffReference.Length == 2, "Buff information incomplete, buff instantiation will not complete");
                    buff = new PlayerActionCounterBuff(buffedUnit, arrayIndex, buffApplier, (buffReference[1] == 1 ? true : false));
                    // The check runs after construction. On failure the new buff is dropped and
                    // null is returned before any listener is added.
                    if (!(buffedUnit is ICardSystem))
                    {
                        Debug.LogError("targetted unit does not have a card system. Are you applying a buff to a unit rather than a player?");
                        return null;
                    }

                    buff.AddListener_OnPlayer(buffedUnit as ICardSystem, BuffListenerType.PlayerActionCounter);
                }
                break;

            // Unknown effect types are logged and leave buff as null, so this method returns null.
            default:
                Debug.LogError($"Buff of type {buffReference[0]} is not yet implemented");
                break;
        }

        // Callers receive null for effect types 2 to 4, for unknown effect types and for the
        // failed 9004 check.
        return buff;
    }
}
