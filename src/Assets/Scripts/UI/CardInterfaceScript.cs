/*
 * Drives one card in the on-screen hand. It fills its labels from a CardModel looked up by id and
 * moves to a hand position. Each LateUpdate rebuilds its position from that rest position plus a
 * raise for selection or hover. A click forwards the card's hand index to the local player
 * controller, and the card stays raised if the controller accepts it; UnHighlightCard or new card
 * data lowers it again.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class CardInterfaceScript : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] TextMeshProUGUI cardLevelTextLabel;
    [SerializeField] int cardLevel;
    [SerializeField] TextMeshProUGUI cardNameTextLabel;
    [SerializeField] string cardName;
    [SerializeField] TextMeshProUGUI cardClassTextLabel;
    [SerializeField] string cardClass;
    [SerializeField] TextMeshProUGUI cardAttackTextLabel;
    [SerializeField] int cardAttack;
    [SerializeField] TextMeshProUGUI cardAttackRangeTextLabel;
    [SerializeField] int cardAttackRange;
    [SerializeField] TextMeshProUGUI cardHealthTextLabel;
    [SerializeField] int cardHealth;
    [SerializeField] TextMeshProUGUI cardMovementRangeTextLabel;
    [SerializeField] int cardMovementRange;
    [SerializeField] TextMeshProUGUI cardTitleDescriptionTextLabel;
    [SerializeField] string cardTitleDescription;
    [SerializeField] TextMeshProUGUI cardDescriptionTextLabel;
    [SerializeField] string cardDescription;
    [SerializeField] Image cardGraphicImage;
    [SerializeField] Sprite cardGraphic;
    [SerializeField] Button cardButton;
    [SerializeField] Image greenlight;

    /// <summary>
    /// Stays -1 until AddButtonListener assigns the slot index this card reports on click.
    /// </summary>
    int handIndex = -1;
    /// <summary>
    /// The slot transform whose sibling order changes when the card pops above its neighbours.
    /// </summary>
    Transform parent;

    bool highlighted = false;
    /// <summary>
    /// The rest position, captured by SetCardData; every offset in LateUpdate is applied to it.
    /// </summary>
    Vector3 basePosition = new Vector3();
    int baseSiblingIndex = 0;

    public Button GetButton()
    {
        return cardButton;
    }

    public void SetCardParent(Transform parent)
    {
        this.parent = parent;
    }

    public void AddButtonListener(int handIndex)
    {
        cardButton.onClick.AddListener(ButtonResponse);
        // The index is stored as a value, so clicks report whatever index was last passed here.
        this.handIndex = handIndex;
    }

    void ButtonResponse()
    {
        if (handIndex == -1)
        {
            Debug.LogError("Impossible case with UI");
        }
        else
        {
            Debug.Log($"Pressed card with cardPosition {handIndex}");
            // The controller decides whether the press is accepted; only then is the card kept
            // raised.
            bool success = FusionGameplayPlayerController.Instance.Card_OnButtonPress(handIndex);
            if(success)
            {
                HighlightCard();
            }
        }
    }

    void HighlightCard()
    {
        highlighted = true;
    }

    public void UnHighlightCard()
    {
        highlighted = false;
        // Snaps back immediately instead of waiting for the next LateUpdate.
        transform.position = basePosition;
        
    }

    private bool mouseOver = false;

    public void OnPointerEnter(PointerEventData eventData)
    {
        mouseOver = true;
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        mouseOver = false;
    }

    private void LateUpdate()
    {
        // The position is recomputed from basePosition every frame, so the offsets never
        // accumulate.
        var addVector = basePosition;
        bool above = false;
        
        if (highlighted)
        {
            // A selected card is raised by 100 and ignores hover.
            addVector += new Vector3(0, 100f, 0);
            
        } else
        {
            if(mouseOver)
            {
                // Hover lifts the card by 10, and by 1 in z, only while the player has nothing
                // selected.
                if(!FusionGameplayPlayerController.Instance.PlayerHasSelection())
                {
                    addVector += new Vector3(0, 10f, 1);
                    above = true;
                }
            }
        }
        transform.position = addVector;
        // Moving the slot to last sibling draws the hovered card on top of its neighbours.
        // Otherwise the slot returns to the index stored by SetSiblingIndex.
        if (above)
        {
            
            parent.SetAsLastSibling();
        } else
        {
            
            parent.SetSiblingIndex(baseSiblingIndex);
        }
        
    }

    public void SetCardData(int cardId, int cardPosition, GameObject[] cardPositions)
    {
        CardModel currentCard = CardModel.GetCardData(cardId);
        // Everything is cleared first, so labels that the chosen card type does not set stay
        // empty.
        ResetCard();
        if(highlighted)
        {
            UnHighlightCard();
        }
        cardLevelTextLabel.text = currentCard.ClassLevel.ToString();
        cardNameTextLabel.text = currentCard.Name.ToString();
        cardClassTextLabel.text = currentCard.ClassName.ToString();
        switch (currentCard.Type)
        {
            case CardType.Unit:
                // A stat id of 0 means the card has no such stat, and the label shows "N/A".
                cardAttackTextLabel.text = currentCard.AttackStats.AttackId == 0 ? "N/A" : currentCard.AttackStats.AttackPower.ToString();
                cardAttackRangeTextLabel.text = currentCard.AttackStats.AttackId == 0 ? "N/A" : currentCard.AttackStats.AttackRange.ToString();
                cardHealthTextLabel.text = currentCard.HealthStats.HealthId == 0 ? "N/A" : currentCard.HealthStats.MaxHealth.ToString();
                cardMovementRangeTextLabel.text = currentCard.MovementStats.MovementId == 0 ? "N/A" : currentCard.MovementStats.MovementRange.ToString();
                cardTitleDescriptionTextLabel.text = "UNUSED_TEXT_AREA";
                cardDescriptionTextLabel.text =  currentCard.SpecialDescription;
                cardGraphicImage.enabled = true;
                break;
            case CardType.Action:
                cardTitleDescriptionTextLabel.text = "UNUSED_TEXT_AREA";
                cardDescriptionTextLabel.text = currentCard.SpecialDescription;
                cardGraphicImage.enabled = true;
                break;
            default:
                Debug.LogError("Unable to generate card data from provided ID");
                // Returns before moving, so an unknown type leaves the card cleared at its old
                // position.
                return;
        }
        // cardPosition must be a valid index into cardPositions. The new spot becomes the rest
        // position used by LateUpdate.
        transform.position = cardPositions[cardPosition].transform.position;
        basePosition = transform.position;
    }


    public void SetSiblingIndex(int index)
    {
        parent.SetSiblingIndex(index);
        // Remembered so LateUpdate can restore this order once hover ends.
        baseSiblingIndex = index;
    }

    public void SetGreenlight(bool status)
    {
        greenlight.enabled = status;
    }

    void ResetCard()
    {
        cardLevelTextLabel.text = "";
        cardNameTextLabel.text = "";
        cardClassTextLabel.text = "";
        // Stat labels may be unassigned on a template and are skipped in that case.
        if (cardAttackTextLabel != null)
            cardAttackTextLabel.text = "";
        if (cardAttackRangeTextLabel != null)
            cardAttackRangeTextLabel.text = "";
        if (cardHealthTextLabel != null)
            cardHealthTextLabel.text = "";
        if (cardMovementRangeTextLabel != null)
            cardMovementRangeTextLabel.text = "";
        cardTitleDescriptionTextLabel.text = "";
        cardDescriptionTextLabel.text = "";
        cardGraphicImage.enabled = false;
    }
}
