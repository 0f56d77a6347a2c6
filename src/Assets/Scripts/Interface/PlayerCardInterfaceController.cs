/*
 * Displays one networked player's name, hand size, deck size and stamina on a UI card.
 * InitializePlayerCard binds the card to a grid position and player controller, fills the labels,
 * looks up that player's grid cell and wires the button. SetPlayerCardData refreshes the counts
 * afterwards, and DeInitializePlayerCard clears the binding and labels. A click is forwarded to
 * the bound grid cell, so it works only while a GridCellPlayer is attached.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerCardInterfaceController : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI handTextLabel;
    [SerializeField] private int hand;
    [SerializeField] private TextMeshProUGUI deckTextLabel;
    [SerializeField] private int deck;
    [SerializeField] private TextMeshProUGUI staminaTextLabel;
    [SerializeField] private int stamina;
    [SerializeField] private TextMeshProUGUI avatarNameTextLabel;
    [SerializeField] private string avatarName;
    [SerializeField] private Image avatarBackgroundGraphic;
    [SerializeField] private Sprite avatarBackground;
    [SerializeField] private Image avatarGraphic;
    [SerializeField] private Sprite avatar;
    [SerializeField] private Image avatarIndicator;
    [SerializeField] private Button button;
    [SerializeField] GameObject cardValid;

    public bool CardActive { get; private set; } = false;
    public GridPosition AttachedPlayerGridPosition { get; private set; } = null;
    public FusionGameplayPlayerController PlayerController { get; private set; } = null;
    private GridCellPlayer AttachedPlayerGridCell { get; set; } = null;

    public void InitializePlayerCard(GridPosition position, FusionGameplayPlayerController playerController)
    {
        AttachedPlayerGridPosition = position;
        PlayerController = playerController;

        avatarNameTextLabel.text = playerController.Object.InputAuthority.ToString() + " " + playerController.PlayerName.ToString();

        // Hand slots holding 0 are treated as empty, so a hand of {3, 0, 7, 0} shows 2.
        int handSize = 0;
        int[] hand = playerController.PlayerHand.ToArray();
        for (int i = 0; i < hand.Length; i++)
        {
            if (hand[i] != 0)
            {
                handSize++;
            }
        }
        int deckSize = playerController.CurrentDeckSize;
        int stamina = playerController.CurrentStamina;

        deckTextLabel.text = deckSize.ToString();
        handTextLabel.text = handSize.ToString();
        staminaTextLabel.text = stamina.ToString();
        Debug.Log("Initializing card with information: " + playerController.PlayerName.ToString() + " | " + playerController.PlayerRef.ToString());
        CardActive = true;

        // Find the grid cell attached to the player
        GridCell pGridCell = GridGameplayController.Instance.GetPlayerGridCell(position);
        if (pGridCell != null)
        {
            // A cell that is not a GridCellPlayer becomes null here, which makes button clicks do
            // nothing.
            AttachedPlayerGridCell = pGridCell as GridCellPlayer;
        }

        // Removing before adding keeps re-initialization from registering ButtonClick twice, which
        // would fire it twice per click.
        button.onClick.RemoveListener(ButtonClick);
        button.onClick.AddListener(ButtonClick);
    }

    public void SetHighlight(HighlightType highlight)
    {
        // Ally and Enemy both show the same marker and Null hides it. Any other value leaves the
        // marker as it was.
        switch(highlight)
        {
            case HighlightType.Ally: cardValid.SetActive(true); break;
            case HighlightType.Enemy: cardValid.SetActive(true); break;
            case HighlightType.Null: cardValid.SetActive(false); break;
        }
    }

    /// <summary>
    /// Updates only the count labels. The name, binding and CardActive stay as InitializePlayerCard
    /// set them.
    /// </summary>
    public void SetPlayerCardData(int handCount, int deckCount, int staminaCount)
    {
        deckTextLabel.text = deckCount.ToString();
        handTextLabel.text = handCount.ToString();
        staminaTextLabel.text = staminaCount.ToString();
    }

    /// <summary>
    /// The button listener stays registered, but with AttachedPlayerGridCell cleared, clicks do
    /// nothing until the card is initialized again.
    /// </summary>
    public void DeInitializePlayerCard()
    {
        AttachedPlayerGridPosition = null;
        PlayerController = null;

        avatarNameTextLabel.text = "";

        deckTextLabel.text = "";
        handTextLabel.text = "";
        staminaTextLabel.text = "";

        CardActive = false;

        AttachedPlayerGridCell = null;
    }

    private void ButtonClick()
    {
        if (AttachedPlayerGridCell != null)
        {
            AttachedPlayerGridCell.OnMouseDownProxy();
        }
    }
}
