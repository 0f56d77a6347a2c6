// dotnet run --project example [-- server -batchmode -session NAME | -- testing]: commands are read from standard input.
using System;

public static class Program
{
    public static void Main(string[] args)
    {
        string mode = args.Length > 0 && (args[0] == "server" || args[0] == "testing") ? args[0] : "menu";
        UnityPlayer.Boot(mode);
        string line;
        while ((line = Console.ReadLine()) != null && UnityPlayer.Run(line))
        {
        }
    }
}
