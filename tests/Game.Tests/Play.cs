using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The example program's own path into the game for tests: its scenes, then the player's steps.
/// </summary>
public static class Play
{
    /// <summary>The menu scene loaded and the main menu up (first-run tutorial and daily reward passed).</summary>
    public static void Menu()
    {
        Scenes.RegisterAll();
        SceneManager.LoadScene(Scenes.MenuIndex);
        Assert.True(Program.ReachMainMenu());
    }

    /// <summary>The mission picked in the menu, started from the hangar and loaded, touch controls chosen.</summary>
    public static void Mission(string _side, int _number)
    {
        Scenes.RegisterAll();
        // A mission is reached only through the menu, as the player reaches it; the scenes are
        // registered first so the menu's index can be loaded.
        SceneManager.LoadScene(Scenes.MenuIndex);
        Assert.True(Program.LoadMission(_side, _number));
    }
}
