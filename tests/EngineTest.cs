using System;
using System.Collections.Generic;
using System.IO;
using quarefen.VSS;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// A fresh engine per test: persistentDataPath in a temporary folder, no objects, no scenes,
    /// the clock at zero. Exceptions the engine logs are collected.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        protected readonly string dataPath;
        protected readonly List<string> exceptions = new List<string>();
        protected readonly List<string> log = new List<string>();

        protected EngineTest()
        {
            dataPath = Directory.CreateTempSubdirectory("game-tests").FullName;
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataPath);
            FrameLoop.Reset();
            Resources.UnloadAll();
            Kilogger.LoadConfig();
            Application.logMessageReceived += (condition, stack, type) =>
            {
                log.Add(condition);
                if (type == LogType.Exception) exceptions.Add(condition);
            };
        }

        public virtual void Dispose()
        {
            FrameLoop.Reset();
            Directory.Delete(dataPath, true);
        }

        /// <summary>The boot object a scene would hold: Services with the shipped service data.</summary>
        protected static Services BootServices()
        {
            var go = new GameObject("Services");
            go.SetActive(false);
            Services services = go.AddComponent<Services>();
            Resources.Populate(services, "services");
            go.SetActive(true);
            return services;
        }

        /// <summary>A GameObject that stays inactive until the test has set its fields.</summary>
        protected static GameObject Inactive(string name, Transform parent = null)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        protected static void Run(Func<bool> condition, float maxSeconds = 60f)
        {
            Assert.True(FrameLoop.RunUntil(condition, maxSeconds), "condition not reached");
        }
    }
}
