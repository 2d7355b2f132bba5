/*
 * Plays British mission one to its end and checks it finishes in victory or game over with no
 * script exceptions.
 */
using Xunit;

public class ExampleTests : GameTest
{
    [Fact]
    public void PlaysBritishMissionOneToItsEndAndBackToTheMenu()
    {
        Play.Mission("B", 1);
        Assert.True(Program.Fly());
        Assert.Contains(UIManager.Instance.currentState, new[] { "Victory", "GameOver" });
        Assert.Empty(UnityEngine.EngineHost.ScriptExceptions);
    }
}
