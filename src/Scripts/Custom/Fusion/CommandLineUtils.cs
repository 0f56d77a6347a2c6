using System;

public static class CommandLineUtils
{
    /// <summary>
    /// Headless when started with -batchmode or -nographics (a dedicated server).
    /// </summary>
    public static bool IsHeadlessMode()
    {
        string[] args = Environment.GetCommandLineArgs();
        return Array.IndexOf(args, "-batchmode") >= 0 || Array.IndexOf(args, "-nographics") >= 0;
    }

    /// <summary>
    /// The value after the named argument, e.g. NAME for "-session NAME".
    /// </summary>
    public static bool TryGetArg(string argName, out string argValue)
    {
        string[] args = Environment.GetCommandLineArgs();
        int index = Array.IndexOf(args, argName);
        argValue = index >= 0 && index + 1 < args.Length ? args[index + 1] : null;
        return argValue != null;
    }
}
