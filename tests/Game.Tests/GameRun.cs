using System;
using System.IO;
using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// One game instance as the start runs it: a data folder of its own, the game-server stand-in on
    /// this machine, the root object holding Main, and the engine's frame loop. Starting a new one
    /// drops the previous instance's objects and managers, as quitting the app would.
    /// </summary>
    public sealed class GameRun : IDisposable
    {
        public const float FrameTime = 1.0f / 30.0f;

        static GameServer.GameServerHost s_Server;

        public readonly string DataPath;
        public GameObject Root { get; private set; }

        public static GameServer.GameServerHost Server
        {
            get
            {
                if (s_Server == null)
                {
                    // Several games' requests and the server share the thread pool in one process.
                    System.Threading.ThreadPool.SetMinThreads(32, 32);
                    s_Server = GameServer.GameServerHost.Start(0);
                    Environment.SetEnvironmentVariable("GAME_SERVER_URL", s_Server.Url);
                    Environment.SetEnvironmentVariable("GAME_VIDEO_URL", s_Server.Url);
                }
                return s_Server;
            }
        }

        /// <param name="dataPath">a data folder to reuse (a restart); null for a new player</param>
        public GameRun(string dataPath = null, bool start = true)
        {
            GameServer.GameServerHost server = Server;
            DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataPath);
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
            Environment.SetEnvironmentVariable("GAME_WEBCAM_IMAGE", null);
            Engine.Reset();
            ResetGameSingletons();
            Engine.RethrowExceptions = true;
            if (start)
            {
                Root = new GameObject("Main");
                Root.AddComponent<Main>();
                Frames(1);
            }
        }

        public BaseState State { get { return GameStateManager.Instance.GetCurrentState(); } }

        public BaseState.StateType StateType { get { return State != null ? State.Type : BaseState.StateType.NONE; } }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Engine.StepFrame(FrameTime);
            }
        }

        /// <summary>Runs frames until the condition holds; false when it never did.</summary>
        public bool RunUntil(Func<bool> condition, int maxFrames = 3000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition())
                {
                    return true;
                }
                Engine.StepFrame(FrameTime);
            }
            return condition();
        }

        public T Dialog<T>(string name) where T : class
        {
            return DialogManager.Instance.GetDialog<T>(name);
        }

        public void Dispose()
        {
            Engine.RethrowExceptions = false;
            Engine.Reset();
        }

        // The game's lazily created singletons keep the previous run's state; a new app has none.
        static void ResetGameSingletons()
        {
            foreach (Type type in typeof(Main).Assembly.GetTypes())
            {
                if (type.IsGenericTypeDefinition)
                {
                    continue;
                }
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!field.IsLiteral && !field.IsInitOnly && field.FieldType == type)
                    {
                        field.SetValue(null, null);
                    }
                    // Per-process flags (the splash played, the videos synced) start false in a new app.
                    if (!field.IsLiteral && !field.IsInitOnly && field.FieldType == typeof(bool))
                    {
                        field.SetValue(null, false);
                    }
                }
                foreach (PropertyInfo property in type.GetProperties(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (property.PropertyType == type && property.CanWrite && property.GetIndexParameters().Length == 0 && property.Name == "Instance")
                    {
                        property.SetValue(null, null);
                    }
                }
            }
        }
    }
}
