// The start: does the engine's part of starting the game. It starts the game-server stand-in on this
// machine (unless GAME_SERVER_URL already names a server), creates the first scene's root object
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

        GameServer.GameServerHost server = null;
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER_URL")))
        {
            server = GameServer.GameServerHost.Start(0);
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url);
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_VIDEO_URL")))
                Environment.SetEnvironmentVariable("GAME_VIDEO_URL", server.Url);
        }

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
        if (server != null)
            server.Stop();
        return 0;
    }
}
