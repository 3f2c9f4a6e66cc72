/*
 * Checks the menu, the scene loads and the camera. Game.Start presses a menu button chosen by the
 * mode string. The tests then read SceneManager.loads, the isAI flags indexed by side 1 and -1,
 * Application.quitRequested and the camera position.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
    [Theory]
    [InlineData("HH")]
    [InlineData("HA")]
    [InlineData("AH")]
    [InlineData("AA")]
    public void EachMenuButtonStartsTheGameWithItsSides(string mode)
    {
        Game.Start(mode, 1);
        // A start from the menu loads the menu scene first and then the game scene.
        Assert.Equal(new[] { "MenuScene", "SampleScene" }, SceneManager.loads);
        Assert.Equal(mode[0] == 'A', Play.Chess.isAI[1]);
        Assert.Equal(mode[1] == 'A', Play.Chess.isAI[-1]);
        Assert.Equal(32, GameObject.FindObjectsOfType<Piece>().Length);
    }

    [Fact]
    public void ExitQuits()
    {
        Game.Start("EXIT", 1);
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void SampleSceneWithoutTheMenuHasWhiteHumanAndBlackAI()
    {
        // Setup with a seed and a direct load of SampleScene skip the menu. This gives a human
        // white side, an AI black side and a knight that is not AI.
        Game.Setup(1);
        SceneManager.LoadScene("SampleScene");
        Play.Feed("frames 2");
        Assert.False(Play.Chess.isAI[1]);
        Assert.True(Play.Chess.isAI[-1]);
        Assert.False(GameObject.Find("knight").GetComponent<Piece>().amAI);
    }

    [Fact]
    public void CameraKeysMoveTheViewOfTheSideOnTurnAndKeepIt()
    {
        Game.Start("HH", 1);
        Transform cam = Camera.main.transform;
        Play.Feed("hold w", "frames 10", "release w", "hold q", "frames 5", "release q", "frames 10");
        // Positions are compared through ToString, so tiny float differences do not fail the
        // check.
        Assert.Equal(new Vector3(0, 18, -23.5f).ToString(), cam.position.ToString());
        Vector3 white = cam.position;

        Play.Click(new Vector3(2, 2, -10));
        Play.Feed("hold space", "frames 2", "release space", "frames 1", "hold w", "frames 1", "release w", "frames 40");
        Assert.Equal(-1, Play.Chess.turn);
        // After the turn passes, the camera is at black's view. Ten frames of w then move it 10
        // units along z, from 33.5 to 23.5.
        Assert.Equal(new Vector3(0, 13, 33.5f).ToString(), cam.position.ToString());
        Play.Feed("hold w", "frames 10", "release w", "frames 10");
        Assert.Equal(new Vector3(0, 13, 23.5f).ToString(), cam.position.ToString());

        Play.Click(new Vector3(2, 2, 10));
        Play.Feed("hold space", "frames 2", "release space", "frames 120");
        Assert.Equal(1, Play.Chess.turn);
        // Once white is on turn again, the camera is back at white's adjusted view, so each side's
        // view is kept.
        Assert.Equal(white.ToString(), cam.position.ToString());
    }

    [Fact]
    public void HoldingEscapeOverTwoSecondsReturnsToTheMenu()
    {
        Game.Start("HA", 1);
        // A 50-frame hold of escape is too short and leaves the game scene loaded, while 120
        // frames returns to the menu.
        Play.Feed("hold escape", "frames 50", "release escape", "frames 2");
        Assert.Equal("SampleScene", SceneManager.loads[^1]);
        Play.Feed("hold escape", "frames 120", "release escape", "frames 2");
        Assert.Equal("MenuScene", SceneManager.loads[^1]);

        GameObject.Find("Menu").SendMessage("StartGameAH");
        Play.Feed("frames 2");
        Assert.Equal("SampleScene", SceneManager.loads[^1]);
        Assert.True(Play.Chess.isAI[1]);
        Assert.False(Play.Chess.isAI[-1]);

        Play.Feed("hold escape", "frames 120", "release escape", "frames 2");
        Assert.Equal("MenuScene", SceneManager.loads[^1]);
        // After the second return to the menu, only one AIWhoisScript exists.
        Assert.Single(GameObject.FindObjectsOfType<AIWhoisScript>());
    }
}
