// Stand-in for the native dialog plugin (DialogManager), the device's own UI: a dialog is printed,
// and a select dialog reads its answer, a line of y or n, from standard input (no line reads as n).
// A submit dialog has only its OK button and answers at once.
using System;

public class DialogManager
{
    private static DialogManager _instance;

    public static DialogManager Instance { get { return _instance ?? (_instance = new DialogManager()); } }

    public int ShowSelectDialog(string title, string message, Action<bool> callback)
    {
        Console.WriteLine("[dialog] " + title + ": " + message + " (y/n)");
        var answer = Console.In.ReadLine();
        bool yes = answer != null && answer.Trim().StartsWith("y", StringComparison.OrdinalIgnoreCase);
        Console.WriteLine("[dialog] answered " + (yes ? "yes" : "no"));
        callback?.Invoke(yes);
        return 0;
    }

    public int ShowSubmitDialog(string title, string message, Action<bool> callback)
    {
        Console.WriteLine("[dialog] " + title + ": " + message + " (OK)");
        callback?.Invoke(true);
        return 0;
    }
}
