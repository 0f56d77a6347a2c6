/*
 * Drives a world-space label above one character, showing name, health, attack damage and range,
 * with a background colour set by stamina. Start subscribes to the character's UI-update event and
 * draws once. Update keeps the label turned the same way in the world whatever the character's
 * rotation.
 */
using TMPro;
using UnityEngine;

public class WelbevexInterfaceController : MonoBehaviour
{
    [SerializeField] private WelbevexCharacterController character;

    [SerializeField] private TextMeshPro nameValue;
    [SerializeField] private TextMeshPro attackDamageValue;
    [SerializeField] private TextMeshPro attackRangeValue;
    [SerializeField] private TextMeshPro healthValue;
    [SerializeField] private MeshRenderer nameBackgroundMesh;

    private MaterialPropertyBlock _propertyBlock;

    private void Start()
    {
        character.OnUpdateCharacterUI += UpdateUI_OnUpdateCharacterUI;

        UpdateUI();
    }

    private void UpdateUI_OnUpdateCharacterUI(object sender, System.EventArgs e)
    {
        UpdateUI();
    }

    private void UpdateUI()
    { 
        UpdateName();
        UpdateHealthBar();
        UpdateStaminaCount();
        UpdateBuffStatus();
    }

    private void Update()
    {
        //Billboarding
        Quaternion billboardRotation = Quaternion.Euler(-character.transform.localEulerAngles) * Quaternion.Euler(-45f, 0f, 0f);
        if (transform.localRotation != billboardRotation)
        {
            transform.localRotation = billboardRotation;
        }
    }

    public void InitializeHealthBar(Color healthBarColor)
    {
    }

    private void UpdateHealthRemaining()
    {
    }

    public void UpdateName()
    {
        nameValue.text = character.Name.ToString();

    }
    private void UpdateHealthBar()
    {
        healthValue.text = character.GetCurrentHealth().ToString();
    }
    private void UpdateStaminaCount()
    {
        // Stamina is capped at 2, so any value of 2 or more shows green. A negative value matches
        // no case and leaves the colour unchanged.
        switch(Mathf.Min(2, character.CurrentStamina))
        {
            case 2:
                // Reading renderer.material creates a per-renderer material copy, so each label is
                // coloured on its own.
                nameBackgroundMesh.material.color = Color.green;
                break;
            case 1:
                nameBackgroundMesh.material.color = Color.yellow;
                break;
            case 0:
                nameBackgroundMesh.material.color = Color.gray;
                break;
        }
    }
    private void UpdateBuffStatus()
    {
        ICharacter processedCharacter = character;
        IStatusEffectSystem statusEffectManager = character;

        // Negative attack damage or range is shown as 0.
        attackDamageValue.text = Mathf.Max(0, processedCharacter.AttackDamage).ToString();
        attackRangeValue.text = Mathf.Max(0, processedCharacter.AttackRange).ToString();
    }
}
