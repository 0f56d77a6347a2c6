/*
 * Keeps every same-faction character within a grid range of an owner buffed with one buff id, and
 * adds or removes that buff as characters move. The constructor sweeps once for nearby allies. It
 * then listens to the pathfinding controller's move-resolve event for other characters and, when
 * the owner has a movement action, to that action's end event. All three paths share
 * characterBuffMap, which records the Buff instance given to each character so the same instance
 * can later be removed. When the owner moves, allies now in range are buffed first, and then
 * receivers left too far away are pruned.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Aura
{
    public string AuraName { get; private set; }
    public int AuraId { get; private set; }
    /// <summary>
    /// Range checks are inclusive: with range 1, a receiver at distance 1 keeps the buff and one at
    /// distance 2 loses it.
    /// </summary>
    private readonly int auraRange;
    private readonly int auraBuffId;
    private readonly ICharacter auraOwner;
    /// <summary>
    /// Holds at most one Buff per receiver. The stored instance is the only handle this aura uses
    /// to remove the buff later.
    /// </summary>
    private readonly Dictionary<ICharacter, Buff> characterBuffMap;
    public Aura(string auraName, int auraId, ICharacter auraOwner, int auraRange, int auraBuffId)
    {
        AuraName = auraName;
        AuraId = auraId;

        characterBuffMap = new Dictionary<ICharacter, Buff>();

        this.auraOwner = auraOwner;
        this.auraRange = auraRange;
        this.auraBuffId = auraBuffId;

        //Register Event to detect change
        PathfindingController.Instance.OnCharacterMoveResolve += UpdateAura_OnCharacterMoveResolve;
        ApplyBuffToAdjacentAllies();

        IMovementAction auraOwnerMovementController = auraOwner.GetAction(ActionKeys.MOVEMENT) as IMovementAction;
        if(auraOwnerMovementController != null)
        {
            auraOwnerMovementController.OnMovementActionEnd += UpdateAura_OnAuraOwnerMoveResolve;
        }
    }

    /// <summary>
    /// Requires the owner to implement IFactionSystem. It finds occupied positions within range,
    /// resolves them to characters, and buffs those of the owner's faction that have a buff system
    /// and are not yet in the map.
    /// </summary>
    private void ApplyBuffToAdjacentAllies()
    {
        if (!(auraOwner is IFactionSystem))
        {
            return;
        }

        List<GridPosition> nearbyAllPositions = PathfindingController.Instance.FindAllCharactersPrimitive(auraOwner.GetGridPosition(), auraRange);
        var nearbyAllReferences = PathfindingController.Instance.GetAllCharacterReferenceOnGridPositionsPrimitive(nearbyAllPositions.ToArray());
        ICharacter[] nearbyUnits = nearbyAllReferences.Select((unitRef) => unitRef.CharacterReference).ToArray();

        foreach(ICharacter currentCharacter in nearbyUnits)
        {
            // If the search returns the owner itself, this logs an error and ends the whole sweep,
            // so later units in the array get no buff in that pass.
            if (currentCharacter == auraOwner)
            {
                Debug.LogError("When searching for adjacent allies, unit found itself (aura), massive error");
                break;
            }

            if (!(currentCharacter is IFactionSystem currentCharacterFaction))
            {
                continue;
            }

            if(currentCharacterFaction.Faction != (auraOwner as IFactionSystem).Faction)
            {
                continue;
            }

            if (!(currentCharacter is IBuffSystem auraReceivedCharacter))
            {
                continue;
            }

            // Skipping characters already in the map stops a second buff from stacking and from
            // overwriting the stored Buff reference.
            if (characterBuffMap.ContainsKey(currentCharacter))
            {
                continue;
            }

            Buff buff = auraReceivedCharacter.ApplyBuff(auraBuffId);
            characterBuffMap[currentCharacter] = buff;
        }
    }

    private void CheckIfBuffedUnitsTooFar()
    {
        // Keys are gathered here and removed afterwards, because removing from a Dictionary while
        // enumerating it throws InvalidOperationException.
        List<ICharacter> removalList = new List<ICharacter>();

        foreach(KeyValuePair<ICharacter, Buff> kvp in characterBuffMap)
        {
            ICharacter auraReceivedCharacter = kvp.Key;

            GridPosition auraOwnerPosition = auraOwner.GetGridPosition();
            GridPosition auraReceiverPosition = auraReceivedCharacter.GetGridPosition();

            if (GridPosition.Distance(auraOwnerPosition, auraReceiverPosition) > auraRange)
            {
                Debug.Log("Too far, removing buff from unit and reference in aura");
                characterBuffMap[auraReceivedCharacter].RemoveBuff();
                removalList.Add(auraReceivedCharacter);
            }
        }

        foreach(ICharacter character in removalList)
        {
            characterBuffMap.Remove(character);
        }
    }

    /// <summary>
    /// Applying before pruning means a single owner move can both gain new receivers and drop ones
    /// that fell out of range.
    /// </summary>
    public void UpdateAura_OnAuraOwnerMoveResolve(object o, MovementEventArgs args)
    {
        ApplyBuffToAdjacentAllies();
        CheckIfBuffedUnitsTooFar();
    }

    /// <summary>
    /// Handles moves by other characters only. It checks the destination in TargetPosition rather
    /// than the character's current position, then adds or removes this aura's buff for that one
    /// character.
    /// </summary>
    public void UpdateAura_OnCharacterMoveResolve(object o, PathfindingCharacterMoveEventArgs moveEventArgs)
    {
        /*
         * for each unit move, check if its in the aura
         * If already has an aura
         *  If move made it out of range, remove aura
         *  Else do nothing
         * Else
         *  If move made it into range of aura, then add and apply
         *  Else do nothing
        */

        Debug.Log("Checking aura validity on recently moved unit");
 
        ICharacter affected = moveEventArgs.Character;
        if (affected == auraOwner)
        {
            Debug.Log("Detected Self Movement, not applying aura");
            return;
        }

        if(!(affected is IBuffSystem affectedAuraReceived))
        {
            Debug.Log("Unit moved but has no buff system");
            return;
        }

        // Characters with no faction, or with a faction different from the owner's, are never
        // buffed by this handler.
        if (!(affected is IFactionSystem affectedFaction) || affectedFaction.Faction != (auraOwner as IFactionSystem)?.Faction)
        {
            return;
        }

        GridPosition auraOwnerPosition = auraOwner.GetGridPosition();
        GridPosition newMovedPosition = moveEventArgs.TargetPosition;

        if (characterBuffMap.ContainsKey(affected))
        {
            Debug.Log("Unit is already buffed by this aura applier");
            //Check if move made it get out of range
            if (GridPosition.Distance(auraOwnerPosition, newMovedPosition) > auraRange)
            {
                Debug.Log("Too far, removing buff from unit and reference in aura");
                characterBuffMap[affected].RemoveBuff();
                characterBuffMap.Remove(affected);
            }
        }
        else
        {
            Debug.Log("unit is not already buffed, attempting to apply buff, range: " + GridPosition.Distance(auraOwnerPosition, newMovedPosition));
            if (GridPosition.Distance(auraOwnerPosition, newMovedPosition) <= auraRange)
            {
                Debug.Log("Entered range, applying buff");
                Buff buff = affectedAuraReceived.ApplyBuff(auraBuffId);
                characterBuffMap[affected] = buff;
            }
        }
    }

    /// <summary>
    /// Maps an aura id to its settings. Id 1 gives range 1 and buff id 1001. Any other id logs an
    /// error and returns null, so callers must handle a null aura.
    /// </summary>
    public static Aura InstantiateAura(int auraId, ICharacter auraOwner)
    {
        switch (auraId)
        {
            case 1: return new Aura("Mukbang Untargetable Aura", auraId, auraOwner, 1, 1001);
        }

        Debug.LogError("Aura ID not recognized, attempting to initialize aura failed");
        return null;
    }
}
