using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

// The tests share one engine and one set of game singletons, as one app session does.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestSetup
{
    /// <summary>Each test run starts on a fresh device: its own persistent data folder.</summary>
    [ModuleInitializer]
    internal static void FreshDevice()
    {
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Console.SetIn(new StringReader(string.Empty));
    }
}
