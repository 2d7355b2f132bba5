using UnityEngine;

/// <summary>
/// The build settings: every scene the game loads, registered with the engine stand-in by build index and name.
/// 0 "Menu" (LevelManager.menuSceneIndex), 1 "CORE" (LevelManager.CORESceneIndex), then the missions that
/// LevelManager loads by name on top of the core scene ("Mission" + side + number).
/// </summary>
public static class Scenes
{
    public const int MenuIndex = 0;
    public const int CoreIndex = 1;

    public static readonly string[] MissionNames = { "MissionB1", "MissionB2", "MissionG1" };

    public static void RegisterAll()
    {
        EngineHost.RegisterScene(MenuIndex, "Menu", MenuScene.Build);
        EngineHost.RegisterScene(CoreIndex, "CORE", CoreScene.Build);
        EngineHost.RegisterScene(2, "MissionB1", MissionScenes.BuildB1);
        EngineHost.RegisterScene(3, "MissionB2", MissionScenes.BuildB2);
        EngineHost.RegisterScene(4, "MissionG1", MissionScenes.BuildG1);
    }
}
