using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of every test: an empty world, a fresh save folder, the game's static fields as they were
/// before the first test (the game keeps its singletons and caches in statics), and the same random draws.
/// </summary>
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// Every writable static field, read once before the first test and written back before each
    /// one.
    /// </summary>
    static List<KeyValuePair<FieldInfo, object>> firstStatics;

    protected readonly string saveFolder;

    protected GameTest()
    {
        if (firstStatics == null)
            firstStatics = ReadStatics();
        foreach (KeyValuePair<FieldInfo, object> field in firstStatics)
            field.Key.SetValue(null, field.Value);
        saveFolder = Path.Combine(Path.GetTempPath(), "aces-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(saveFolder);
        EngineHost.SaveFolder = saveFolder;
        EngineHost.ResetWorld();
        // Fixed seed: each test gets the same random draws.
        UnityEngine.Random.InitState(1);
    }

    public void Dispose()
    {
        EngineHost.ResetWorld();
        // A file still in use leaves the folder behind rather than failing the test.
        try { Directory.Delete(saveFolder, true); } catch (IOException) { }
    }

    static List<KeyValuePair<FieldInfo, object>> ReadStatics()
    {
        List<KeyValuePair<FieldInfo, object>> fields = new List<KeyValuePair<FieldInfo, object>>();
        foreach (Type type in typeof(LevelManager).Assembly.GetTypes())
        {
            // Open generic types have no static values to read.
            if (type.IsGenericTypeDefinition)
                continue;
            // Runs the static constructors first, so the saved values are the initialised ones,
            // not defaults.
            RuntimeHelpers.RunClassConstructor(type.TypeHandle);
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // Constants and readonly statics are skipped: they cannot be written back.
                if (!field.IsLiteral && !field.IsInitOnly)
                    fields.Add(new KeyValuePair<FieldInfo, object>(field, field.GetValue(null)));
            }
        }
        return fields;
    }
}
