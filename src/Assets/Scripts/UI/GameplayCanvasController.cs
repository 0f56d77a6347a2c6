/*
 * Runs the gameplay HUD as a singleton. On Start it builds a unit-card object and an action-card
 * object, all hidden, for every hand slot and every initial-selection slot. Once the pathfinding
 * controller exists, it builds one player card per player node and subscribes to node-list
 * changes. Update refreshes the turn, timer, selection and stamina text on a short throttle,
 * toggles the canvas on Caps Lock and shows queued toasts one at a time. Other gameplay code
 * pushes state in through the hand, selection, highlight and player-card methods, which index the
 * cached arrays by slot.
 */
using System.Collections.Generic;
using Fusion;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameplayCanvasController : SimulationBehaviour
{
    /// <summary>
    /// The next time the throttled text refresh may run.
    /// </summary>
    private float updateCanvasTimestamp;
    [SerializeField] private Canvas mainCanvas;
    [SerializeField] private TextMeshProUGUI currentPlayerText;
    [SerializeField] private TextMeshProUGUI turnTimer;
    [SerializeField] private TextMeshProUGUI currentSelectedCardText;
    [SerializeField] private TextMeshProUGUI currentStaminaText;
    [SerializeField] private Image endTurnImage;
    [SerializeField] private Button endTurnButton;
    [SerializeField] private GameObject[] cardPositionArray;
    [SerializeField] private GameObject[] initialSelectionCardPositionArray;
    [SerializeField] private GameObject[] playerCardPositionArray;
    [SerializeField] private GameObject cardTemplatePrefab;
    [SerializeField] private GameObject actionCardTemplatePrefab;
    [SerializeField] private GameObject playerCardTemplatePrefab;

    public enum EndTurnStatus { Disabled, Available, Final }

    /// <summary>
    /// Pairs the unit-card and action-card objects of one slot. At most one of them is shown,
    /// chosen by the card's type.
    /// </summary>
    private struct HandCard
    {
        public GameObject UnitCardGameObject { get; private set; }
        public GameObject ActionCardGameObject { get; private set; }
        public CardInterfaceScript UnitCardScriptController { get; private set; }
        public CardInterfaceScript ActionCardScriptController { get; private set; }

        public HandCard(GameObject unitCardGameObject, GameObject actionCardGameObject, CardInterfaceScript unitCardScriptController, CardInterfaceScript actionCardScriptController)
        {
            UnitCardGameObject = unitCardGameObject;
            ActionCardGameObject = actionCardGameObject;
            UnitCardScriptController = unitCardScriptController;
            ActionCardScriptController = actionCardScriptController;
        }
    }

    private HandCard[] handCards;
    private HandCard[] initialSelectionCards;
    /// <summary>
    /// Built lazily from Update and indexed in step with the pathfinding player node list.
    /// </summary>
    private PlayerCardInterfaceController[] playerCards;

    private float toastTimestamp;
    [SerializeField] private TextMeshProUGUI toastTextBox;
    [SerializeField] private GameObject toastGameObject;

    /// <summary>
    /// 0.05 s between text refreshes, which is about 20 refreshes per second.
    /// </summary>
    private float updateCanvasCooldown = 0.05f;
    /// <summary>
    /// Set once the player cards exist; UpdatePlayerCard does nothing before then.
    /// </summary>
    bool playerCardsInitialized = false;

    public static GameplayCanvasController Instance { get; private set; }

    void Start()
    {
        // A second controller destroys itself, so only the first one holds Instance and builds
        // cards.
        if (Instance != null)
        {
            Debug.Log("More that one MainGameplayController");
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
            updateCanvasTimestamp = Time.time;
            endTurnButton.onClick.AddListener(EndTurn_OnClick);
            InstantiateCards();
            InstantiateInitialUnitSelection();
        }
    }

    private void OnDestroy()
    {
        if (PathfindingController.Instance != null)
        {
            // Removes the handler added in InstantiatePlayerCards; the check skips this step if
            // pathfinding is already gone.
            PathfindingController.Instance.OnPlayerNodeListChangeEvent -= OnPlayerNodeListChange_UpdateUI;
        }
    }

    private void Update()
    {
        if (!playerCardsInitialized)
        {
            // Player cards wait for PathfindingController, which may not exist yet when this
            // object starts.
            if (PathfindingController.Instance != null)
            {
                InstantiatePlayerCards();
                playerCardsInitialized = true;
            }
        }
        if (updateCanvasTimestamp <= Time.time)
        {
            if (MainGameplayController.Instance != null)
            {
                var playerRef = MainGameplayController.Instance.GetCurrentPlayerRef();
                // To name the current turn, every player position is scanned for the controller
                // whose PlayerRef matches the turn owner, and that controller's name is taken.
                List<GridPosition> positions = PathfindingController.Instance.FindAllPlayersPrimitive();
                string playerName = "";

                foreach (var position in positions)
                {
                    var occupantAndReferences = PathfindingController.Instance.GetPlayerReferencesOnGridPositionPrimitive(position);
                    if (occupantAndReferences.FusionGameplayPlayerController.PlayerRef == playerRef)
                    {
                        playerName = occupantAndReferences.FusionGameplayPlayerController.PlayerName.ToString();
                        break;
                    }
                }

                // If no matching player is on the grid, the text falls back to the PlayerRef
                // itself.
                if (playerName == "")
                {
                    playerName = playerRef.ToString();
                }

                currentPlayerText.text = $"Current Turn: {playerName}";
                // The local player controller's runner is used when one exists; otherwise the
                // gameplay controller's runner is used.
                if (FusionGameplayPlayerController.Instance != null)
                {
                    float remainingTime = MainGameplayController.Instance.TurnTimeRemaining(FusionGameplayPlayerController.Instance.Runner);
                    // The time is rounded and then clamped at zero: 12.6 shows as 13 and -3.2
                    // shows as 0.
                    string remainingTimeInteger = Mathf.Max(0, Mathf.Round(remainingTime)).ToString();
                    turnTimer.text = $"Turn Timer: {remainingTimeInteger} seconds";
                }
                else
                {
                    float remainingTime = MainGameplayController.Instance.TurnTimeRemaining(MainGameplayController.Instance.Runner);
                    string remainingTimeInteger = Mathf.Max(0, Mathf.Round(remainingTime)).ToString();
                    turnTimer.text = $"Turn Timer: {remainingTimeInteger} seconds";
                }
            }

            if (FusionGameplayPlayerController.Instance != null)
            {
                string selectedCard = FusionGameplayPlayerController.Instance.GetCurrentlySelectedUnitInformation();
                currentSelectedCardText.text = $"Current Card Selected (Name): {selectedCard}";
                string remainingStamina = FusionGameplayPlayerController.Instance.CurrentStamina.ToString();
                currentStaminaText.text = $"YOU have {remainingStamina} stamina left";
            }

            // Schedules the next refresh; frames before then skip all of the text work.
            updateCanvasTimestamp = Time.time + updateCanvasCooldown;
        }

        if (Input.GetKeyDown(KeyCode.CapsLock))
        {
            mainCanvas.enabled = !mainCanvas.enabled;
        }
        // When the current toast expires it is hidden, and the next queued toast, if any, shows
        // for its own duration. Toasts of 2 s and 3 s queued together play back to back for 5 s.
        if (toastTimestamp < Time.time)
        {
            toastGameObject.SetActive(false);
            if(toastQueue.Count > 0)
            {
                var toastData = toastQueue.Dequeue();
                toastTimestamp = Time.time + toastData.Duration;
                toastTextBox.text = $"Toast:\n{toastData.Message}";
                toastGameObject.SetActive(true);
            }
        }
    }

    public void EndTurn_OnClick()
    {
        // The turn ends only when both the gameplay controller and the local player controller
        // exist.
        if (MainGameplayController.Instance != null && FusionGameplayPlayerController.Instance != null)
        {
            FusionGameplayPlayerController.Instance.EndTurn();
        }
    }

    public void InstantiateCards()
    {
        handCards = new HandCard[cardPositionArray.Length];

        for (int i = 0; i < cardPositionArray.Length; i++)
        {
            // Both card types are spawned under each slot, so UpdateHand can switch between them
            // by type without instantiating anything.
            GameObject unitCard = Instantiate(cardTemplatePrefab, cardPositionArray[i].transform);
            GameObject actionCard = Instantiate(actionCardTemplatePrefab, cardPositionArray[i].transform);
            handCards[i] = new HandCard(unitCard, actionCard, unitCard.GetComponent<CardInterfaceScript>(), actionCard.GetComponent<CardInterfaceScript>());

            handCards[i].UnitCardGameObject.SetActive(false);
            handCards[i].ActionCardGameObject.SetActive(false);
        }

        for (int i = 0; i < handCards.Length; i++)
        {
            int j = i;
            // Both cards in a slot report the same slot index on click. They also use that slot as
            // the parent whose sibling order they change.
            handCards[j].UnitCardScriptController.AddButtonListener(j);
            handCards[j].ActionCardScriptController.AddButtonListener(j);
            handCards[j].UnitCardScriptController.SetCardParent(cardPositionArray[i].transform);
            handCards[j].ActionCardScriptController.SetCardParent(cardPositionArray[i].transform);
        }
    }

    public void InstantiateInitialUnitSelection()
    {
        initialSelectionCards = new HandCard[initialSelectionCardPositionArray.Length];

        for (int i = 0; i < initialSelectionCardPositionArray.Length; i++)
        {
            // Same layout as the hand, but built under the initial-selection slots.
            GameObject unitCard = Instantiate(cardTemplatePrefab, initialSelectionCardPositionArray[i].transform);
            GameObject actionCard = Instantiate(actionCardTemplatePrefab, initialSelectionCardPositionArray[i].transform);
            initialSelectionCards[i] = new HandCard(unitCard, actionCard, unitCard.GetComponent<CardInterfaceScript>(), actionCard.GetComponent<CardInterfaceScript>());
        }

        for (int i = 0; i < initialSelectionCards.Length; i++)
        {
            initialSelectionCards[i].UnitCardGameObject.SetActive(false);
            initialSelectionCards[i].ActionCardGameObject.SetActive(false);

            int innerScopeI = i;
            initialSelectionCards[innerScopeI].UnitCardScriptController.AddButtonListener(innerScopeI);
            initialSelectionCards[innerScopeI].ActionCardScriptController.AddButtonListener(innerScopeI);
        }
    }

    public void InstantiatePlayerCards()
    {
        // Subscribed once, when Update first finds PathfindingController; OnDestroy removes the
        // handler.
        PathfindingController.Instance.OnPlayerNodeListChangeEvent += OnPlayerNodeListChange_UpdateUI;
        NetworkArray<PathNodeFusion> playerNodes = PathfindingController.Instance.GetPlayerNodeList();

        // Each player node needs a UI slot; playerCards is sized to the node list, not to the slot
        // array.
        Debug.Assert(playerNodes.Length <= playerCardPositionArray.Length, "too many players for the allocated ui positions");
        playerCards = new PlayerCardInterfaceController[playerNodes.Length];

        for (int i = 0; i < playerNodes.Length; i++)
        {
            GridPosition position = new GridPosition(playerNodes[i].GridPositionFusion);
            GameObject playerCard = Instantiate(playerCardTemplatePrefab, playerCardPositionArray[i].transform);
            playerCards[i] = playerCard.GetComponent<PlayerCardInterfaceController>();
            // An empty node gets a hidden card that OnPlayerNodeListChange_UpdateUI can fill
            // later.
            if (playerNodes[i].Occupant == Occupant.None)
            {
                //Do not show the card if no player is meant to be there
                playerCard.SetActive(false);
            } 
            else
            {   //Find the attached necessary elemenets and instantiate the card with them
                Debug.Log("Searching for " + playerNodes[i].OccupantObjectReference.ToString());
                Occupant occupant = PathfindingController.Instance.GetOccupantOnGridPrimitive(position);
                if(occupant == Occupant.None)
                {//PlayerNode doesn't have the occupant. Though this shouldn't happen
                    // If the grid reports no occupant at this position, the card is left active
                    // but not initialized.
                    continue;
                }
                PathfindingController.PlayerReferences playerReferences = PathfindingController.Instance.GetPlayerReferencesOnGridPositionPrimitive(position);
                FusionGameplayPlayerController playerController = playerReferences.FusionGameplayPlayerController;
                playerCards[i].InitializePlayerCard(position, playerController);
            }
        }
    }
    #region Hand cards

    public void UpdateInitialSelection(int[] cardIds)
    {
        // cardIds must not be longer than initialSelectionCards, and card i goes to selection
        // position i. For example, 3 ids with 5 slots shows slots 0 to 2 and hides slots 3 and 4.
        for (int i = 0; i < cardIds.Length; i++)
        {
            initialSelectionCards[i].UnitCardGameObject.SetActive(true);
            initialSelectionCards[i].ActionCardGameObject.SetActive(false);
            // Only the unit card of each selection pair is shown.
            initialSelectionCards[i].UnitCardScriptController.SetCardData(cardIds[i], i, initialSelectionCardPositionArray);
        }

        for (int i = cardIds.Length; i < initialSelectionCards.Length; i++)
        {
            initialSelectionCards[i].UnitCardGameObject.SetActive(false);
            initialSelectionCards[i].ActionCardGameObject.SetActive(false);
        }
    }

    public void HideInitialSelection()
    {
        for (int i = 0; i < initialSelectionCards.Length; i++)
        {
            initialSelectionCards[i].UnitCardGameObject.SetActive(false);
            initialSelectionCards[i].ActionCardGameObject.SetActive(false);
        }
    }

    public void UpdateHand(int[] handCardIds, int[] cardsPositionInHand)
    {
        // handCardIds and cardsPositionInHand are both indexed by slot. An id of 0 marks an empty
        // slot, and both of its cards are hidden.
        for (int i = 0; i < handCardIds.Length; i++)
        {
            if (handCardIds[i] == 0)
            {
                handCards[i].UnitCardGameObject.SetActive(false);
                handCards[i].ActionCardGameObject.SetActive(false);
            }
            else
            {
                CardModel currentCard = CardModel.GetCardData(handCardIds[i]);

                switch (currentCard.Type)
                {
                    case CardType.Unit:
                        handCards[i].UnitCardGameObject.SetActive(true);
                        handCards[i].ActionCardGameObject.SetActive(false);
                        // The card moves to hand position cardsPositionInHand[i], which can differ
                        // from its own slot.
                        handCards[i].UnitCardScriptController.SetCardData(handCardIds[i], cardsPositionInHand[i], cardPositionArray);
                        break;
                    case CardType.Action:
                        handCards[i].ActionCardGameObject.SetActive(true);
                        handCards[i].UnitCardGameObject.SetActive(false);
                        handCards[i].ActionCardScriptController.SetCardData(handCardIds[i], cardsPositionInHand[i], cardPositionArray);
                        break;
                    default:
                        Debug.LogError("Unit has not associated unit type");
                        break;
                }
            }
        }
        // For each hand position i, the slot holding the card at that position gets sibling index
        // i, so draw order follows hand order. For example, positions {2, 0, 1} give slot 1 index
        // 0, slot 2 index 1 and slot 0 index 2.
        for (int i = 0; i < handCards.Length; i++)
        {
            for(int k = 0; k < cardsPositionInHand.Length; k++)
            {
                if(cardsPositionInHand[k] == i)
                {
                    handCards[k].ActionCardScriptController.SetSiblingIndex(i);
                    handCards[k].UnitCardScriptController.SetSiblingIndex(i);
                }
            }
        }
    }

    public void DeselectCards()
    {
        for (int i = 0; i < handCards.Length; i++)
        {
            // Both cards in each pair are lowered, whichever one is shown, and snap back to their
            // rest positions.
            handCards[i].ActionCardScriptController.UnHighlightCard();
            handCards[i].UnitCardScriptController.UnHighlightCard();
        }
    }

    public void SetHandHighlight(bool[] setting, int[] cardPositionInHand)
    {
        Debug.Assert(setting.Length == handCards.Length);
        // A value of -1 in cardPositionInHand marks a slot with no card; that slot's greenlight
        // keeps its current state.
        const int NO_CARD = -1;
        for (int i = 0; i < setting.Length; i++)
        {
            if (cardPositionInHand[i] == NO_CARD)
            {
                continue;
            }
            // Both cards of the pair get the same setting, so it holds whichever type is shown.
            handCards[i].UnitCardScriptController.SetGreenlight(setting[i]);
            handCards[i].ActionCardScriptController.SetGreenlight(setting[i]);
        }
    }

    public void SetInitialHandHighlight(bool[] setting)
    {
        for (int i = 0; i < setting.Length; i++)
        {
            // setting must have one entry per initial-selection slot.
            Debug.Assert(setting.Length == initialSelectionCards.Length);
            initialSelectionCards[i].UnitCardScriptController.SetGreenlight(setting[i]);
            initialSelectionCards[i].ActionCardScriptController.SetGreenlight(setting[i]);
        }
    }
    #endregion
    #region EndTurn
    public void SetEndTurnStatus(EndTurnStatus endTurnStatus)
    {
        // The end-turn image shows black for Disabled, orange for Available and green for Final;
        // any other value leaves the colour unchanged.
        switch (endTurnStatus)
        {
            case EndTurnStatus.Disabled:
                endTurnImage.color = new Color(0f, 0f, 0f);
                break;
            case EndTurnStatus.Available:
                endTurnImage.color = new Color(1f, 0.5019608f, 0f);
                break;
            case EndTurnStatus.Final:
                endTurnImage.color = new Color(0f, 1f, 0f);
                break;
        }
    }
    #endregion
    #region PlayerStats

    public void UpdatePlayerCard(GridPosition position, int handCount, int deckCount, int staminaCount)
    {
        if(!playerCardsInitialized)
        {
            return;
        }
        PlayerCardInterfaceController target = null;
        // Player cards are matched by the grid position they were initialized with, and the first
        // match wins.
        foreach(var playerCard in playerCards)
        {
            if(playerCard.AttachedPlayerGridPosition == position)
            {
                target = playerCard;
                break;
            }
        }
        // A position with no matching card only logs an error.
        if(target == null)
        {
            Debug.LogError("Attempted to change card values for a player who doesn't exist in UI");
        }
        else
        {
            target.SetPlayerCardData(handCount, deckCount, staminaCount);
        }
    }

    public void SetPlayerHighlight(GridPosition position, HighlightType highlight)
    {
        PlayerCardInterfaceController target = null;
        foreach (var playerCard in playerCards)
        {
            if (playerCard.AttachedPlayerGridPosition == position)
            {
                target = playerCard;
                break;
            }
        }
        if (target == null)
        {
            Debug.LogError("Attempted to highlight a player who doesn't exist in UI");
        }
        else
        {
            target.SetHighlight(highlight);
        }
    }

    #endregion

    #region GameFlow
    public void OnPlayerNodeListChange_UpdateUI(object o, System.EventArgs eventArgs)
    {
        NetworkArray<PathNodeFusion> nodeList = PathfindingController.Instance.GetPlayerNodeList();
        // Walks the player cards in step with the node list, using the same indices as
        // InstantiatePlayerCards. It handles the four combinations of whether the node is occupied
        // and whether the card is active.
        for(int i = 0; i < playerCards.Length; i++)
        {
            if(nodeList[i].Occupant == Occupant.None && !playerCards[i].CardActive)
            { //Nothing took the place
                
                continue;
            } else if(nodeList[i].Occupant != Occupant.None && !playerCards[i].CardActive)
            {//A new card was introduced to this location
                GridPosition position = new GridPosition(nodeList[i].GridPositionFusion);
                PathfindingController.PlayerReferences playerReferences = PathfindingController.Instance.GetPlayerReferencesOnGridPositionPrimitive(position);
                FusionGameplayPlayerController playerController = playerReferences.FusionGameplayPlayerController;
                playerCards[i].InitializePlayerCard(position, playerController);
            } else if(nodeList[i].Occupant == Occupant.None && playerCards[i].CardActive)
            {//The card needs to be deinitialized
                playerCards[i].DeInitializePlayerCard();
            } else
            {//Just verify that the attached player hasn't changed on the UI
                GridPosition position = new GridPosition(nodeList[i].GridPositionFusion);
                PathfindingController.PlayerReferences playerReferences = PathfindingController.Instance.GetPlayerReferencesOnGridPositionPrimitive(position);
                FusionGameplayPlayerController playerController = playerReferences.FusionGameplayPlayerController;
                // For an occupied node whose controller differs from the card's, the card is
                // re-initialized with the new controller.
                if(playerController != playerCards[i].PlayerController)
                {
                    playerCards[i].InitializePlayerCard(position, playerController);
                }
            }
        }
    }
    #endregion

    #region Miscellaneous

    /// <summary>
    /// Filled by InformationToast and drained first-in, first-out by Update.
    /// </summary>
    Queue<ToastData> toastQueue = new Queue<ToastData>();

    struct ToastData
    {
        public string Message { get; private set; }
        public float Duration { get; private set; }

        public ToastData(string message, float duration)
        {
            Message = message;
            Duration = duration;
        }
    }

    public void InformationToast(string message, float duration)
    {
        // Only queues the toast; display and timing happen in Update.
        toastQueue.Enqueue(new ToastData(message, duration));
        
    }
    #endregion
}
