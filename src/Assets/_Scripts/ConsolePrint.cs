/*
 * Mirrors every Unity log message into an on-screen text panel that U toggles. Messages are
 * prepended, so the newest comes first. The buffer is static and shared by all instances; when it
 * passes 5000 characters it is cut to its first 4000, which drops the oldest lines.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Fusion;

public class ConsolePrint : SimulationBehaviour
{
    private static string myLog = "";
    private string output;
    private string stack;

    [SerializeField] TextMeshProUGUI text;
    [SerializeField] GameObject imgGO;
    [SerializeField] GameObject textGO;

    private bool active = false;

    void OnEnable()
    {
        Application.logMessageReceived += Log;
    }

    void OnDisable()
    {
        Application.logMessageReceived -= Log;
    }

    public void Log(string logString, string stackTrace, LogType type)
    {
        output = logString;
        stack = stackTrace;
        myLog = output + "\n" + myLog;
        if (myLog.Length > 5000)
        {
            myLog = myLog.Substring(0, 4000);
        }
    }

    void Update()
    {
        text.text = myLog;

        if (Input.GetKeyDown(KeyCode.U))
        {
            active = !active;
            imgGO.SetActive(active);
            textGO.SetActive(active);
        }
    }
}
