// The start: does the engine's part of starting the game. It creates the first scene's root object
// holding Main, drives the engine stand-in's frame loop for the frames asked on the command line and
// prints the game state each time it changes.
using System;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        int frames = 600;
        if (args.Length > 0 && !int.TryParse(args[0], out frames))
        {
            Console.Error.WriteLine("usage: dotnet run --project host -- [frames]");
            return 2;
        }
        const float frameTime = 1.0f / 30.0f;

        GameObject root = new GameObject("Main");
        root.AddComponent<global::Main>();

        string lastState = null;
        for (int i = 0; i < frames; i++)
        {
            Engine.StepFrame(frameTime);
            BaseState current = GameStateManager.Instance.GetCurrentState();
            string state = current != null ? current.Type.ToString() : "NONE";
            if (state != lastState)
            {
                Console.WriteLine("frame " + i + ": state " + state);
                lastState = state;
            }
        }
        return 0;
    }
}
