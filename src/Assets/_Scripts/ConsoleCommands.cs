/*
 * Developer console that focuses an input field when Y is pressed and, on Return, parses the typed
 * text and runs it. Update catches key presses and holds them as flags until FixedUpdate consumes
 * them, and FixedUpdate handles focus, parsing and clearing. The only command, SPAWN x y unitId,
 * spawns a unit through MainGameplayController, or through TestingMainController when no main
 * controller exists. It then runs the unit's entry action with no targets.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using Fusion;

public class ConsoleCommands : SimulationBehaviour
{
    [SerializeField] private GameObject UIElement;
    [SerializeField] private TMP_InputField inputField;
    [SerializeField] private Image consoleCommandBackground;

    /// <summary>
    /// Set in Update and cleared in FixedUpdate, so a press seen in a frame without a fixed step is
    /// kept until the next one rather than lost.
    /// </summary>
    private bool yInput = false;
    private bool enterInput = false;

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Y))
        {
            yInput = true;
        }

        if(Input.GetKeyDown(KeyCode.Return))
        {
            enterInput = true;
        }
    }

    void FixedUpdate()
    {
        if(yInput)
        {
            if (EventSystem.current.currentSelectedGameObject != inputField.gameObject)
            {
                EventSystem.current.SetSelectedGameObject(inputField.gameObject);
                consoleCommandBackground.color = new Color(1, 1, 1, 1);
            }
            yInput = false;
        }

        if(enterInput)
        {
            EventSystem.current.SetSelectedGameObject(null);

            ParseCommand(inputField.text);

            enterInput = false;
        }

        // This runs after the Enter branch, so the text is parsed before this clears it once the
        // field has lost focus.
        if(EventSystem.current.currentSelectedGameObject != inputField.gameObject)
        {
            consoleCommandBackground.color = new Color(1,1,1, 0);

            inputField.text = "";
        }
    }

    #region Command_Parsing
    private void ParseCommand(string command)
    {
        // Get the command name
        string pattern = "^[A-Za-z]+(?=\\s)";
        // The command name must be letters followed by whitespace, so a bare "spawn" with no
        // arguments yields an empty value and falls to the default case.
        System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(command, pattern);
        string commandText = match.Value.ToUpper();

        // Get a list of the values in the command
        string[] value = command.Substring(command.IndexOf(' ') + 1).Split(' ');

        // Call the correct function for the command
        switch (commandText)
        {
            case "SPAWN":
                // Type Checking for the Value fields
                int Xpos = -1, Ypos = -1, unitId=-1;
                bool parsed = value.Length >= 3
                    && int.TryParse(value[0], out Xpos)
                    && int.TryParse(value[1], out Ypos)
                    && int.TryParse(value[2], out unitId);

                // Because -1 is also the sentinel, an explicit -1 for any argument is rejected
                // too, e.g. "SPAWN 3 -1 2".
                if (!parsed || Xpos == -1 || Ypos == -1 || unitId == -1)
                {
                    Debug.LogError("Command parameters did not match format of (Xpos, Ypos, unitId)");
                    return;
                }

                Debug.Log($"[Command] Spawning Unit (ID= {unitId} ) on pos {Xpos}, {Ypos}");

                if (MainGameplayController.Instance==null)
                {
                    NetworkObject char1go = TestingMainController.Instance.SpawnCharacter(new GridPosition(Xpos, Ypos), (PlayerRef)100, unitId);
                    char1go?.GetComponent<WelbevexCharacterController>().GetEntryAction().EntryInvoke(null);
                }
                else
                {
                    NetworkObject char1go = MainGameplayController.Instance.SpawnCharacter(new GridPosition(Xpos, Ypos), (PlayerRef)100, unitId);
                    char1go?.GetComponent<WelbevexCharacterController>().GetEntryAction().EntryInvoke(null);
                }

                break;
            default:
                Debug.LogError("No command with that name found");
                break;
        }
    }
    #endregion
}
