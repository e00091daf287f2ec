using System;
using UnityEngine;

/// <summary>
/// The engine's part for the project's starts: a Unity game has no Main, so this one loads the
/// scene, runs the frames and feeds the input. "game", the default, plays a short session; "data"
/// and "store" run the short examples of the two libraries.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string start = args.Length > 0 ? args[0] : "game";
        Debug.unityLogger.filterLogType = LogType.Warning;
        switch (start)
        {
            case "data":
                DataExample.Run();
                return 0;
            case "store":
                StoreExample.Run();
                return 0;
            case "game":
                GameExample.Run();
                return 0;
            default:
                Console.Error.WriteLine("Unknown start '" + start + "'. Use: game, data, store");
                return 1;
        }
    }
}
