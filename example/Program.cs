// Does the engine's part and no more: creates the game's root object and runs the frame loop for
// the seconds of game time given as the argument, or until stopped.
using System.Globalization;
using System.Threading;
using CoreScripts;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        Engine.Reset();
        new GameObject("GameManager").AddComponent<GameManager>();

        if (args.Length > 0)
        {
            Engine.Run(float.Parse(args[0], CultureInfo.InvariantCulture));
            return;
        }

        while (true)
        {
            Engine.Step();
            Thread.Sleep(33);
        }
    }
}
