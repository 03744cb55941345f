using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The game's jobs, played through the scene and the typed commands of the start.</summary>
public class GameTests : IDisposable
{
    public GameTests()
    {
        // A new temp file for each test, so no saved name or tutorial flag carries over from an
        // earlier test.
        PlayerPrefs.path = Path.GetTempFileName();
        // Input is static, so a mouse or B key left held by an earlier test is released here.
        Input.mouseHeld = false;
        Input.SetKey(KeyCode.B, false);
        // Each test registers the same name again, which just overwrites the builder.
        SceneManager.AddScene(GameScene.Name, GameScene.Build);
    }

    public void Dispose() => File.Delete(PlayerPrefs.path);

    static GameManager Launch(float seconds)
    {
        // LoadScene only queues the scene, and it is built before the next frame that Run plays,
        // so the manager can only be read after running.
        SceneManager.LoadScene(GameScene.Name);
        Engine.Run(seconds);
        return GameScene.Current.manager;
    }

    static GameManager Play()
    {
        // 2.6 s is past the loading bar: the launch test finds the bar about half full at 1 s and
        // the menu showing at 2.6 s.
        GameManager game = Launch(2.6f);
        Program.Command("play");
        // The first leaderboard row is filled between 0.15 and 0.25 s after play, so 0.3 s leaves
        // a match with its board drawn.
        Engine.Run(0.3f);
        return game;
    }

    static void HoldB()
    {
        // B is held for exactly one frame, and the rivals test shows this raises each rival's
        // score by exactly one.
        Program.Command("keydown B");
        Engine.Frame();
        Program.Command("keyup B");
    }

    static GameObject Drop(string tag, Vector3 position)
    {
        // The tag sets the size class the holes judge the object by, and the BoxCollider makes it
        // something they can swallow.
        GameObject thing = new GameObject(tag, typeof(BoxCollider)) { tag = tag };
        thing.transform.position = position;
        return thing;
    }

    /// <summary>
    /// Present only while the engine still finds it active under its tag, so a swallowed object
    /// reads as gone.
    /// </summary>
    static bool Left(GameObject thing) => GameObject.FindGameObjectsWithTag(thing.tag).Contains(thing);

    [Fact]
    public void LaunchFillsTheBarThenShowsTheMenuWithTheSavedName()
    {
        GameManager game = Launch(1f);
        Assert.InRange(game.loadingBar.fillAmount, 0.4f, 0.6f);
        Engine.Run(1.6f);
        Assert.False(game.loadingPanel.activeInHierarchy);
        Assert.True(game.mainPanel.activeInHierarchy);
        Assert.Equal("Guest123", game.inputField.text);
        Assert.Equal("Guest123", game.player.nameText.text);
        Assert.True(game.tutorialObject.activeSelf);

        // These are saved before the next launch, and after only 0.1 s that launch already shows
        // them, so both are read from PlayerPrefs at load.
        PlayerPrefs.SetString("PlayerName", "Ann");
        PlayerPrefs.SetInt("TutorialShow", 1);
        game = Launch(0.1f);
        Assert.Equal("Ann", game.inputField.text);
        Assert.Equal("Ann", game.player.nameText.text);
        Assert.False(game.tutorialObject.activeSelf);
    }

    [Fact]
    public void NameIsSavedAndShownOverTheHoleAndAnEmptyFieldPutsItBack()
    {
        GameManager game = Launch(2.6f);
        Program.Command("name Ann");
        Assert.Equal("Ann", game.player.nameText.text);
        game = Launch(2.6f);
        Assert.Equal("Ann", game.player.nameText.text);
        // An empty name puts the saved name back into the field instead of clearing it.
        Program.Command("name");
        Assert.Equal("Ann", game.inputField.text);
        Assert.Equal("Ann", Launch(0.1f).inputField.text);
    }

    [Fact]
    public void SwatchColoursThePlayersMaterial()
    {
        GameManager game = Launch(2.6f);
        Program.Command("color 2");
        Assert.Equal(GameScene.Current.swatches[2].color, game.playerMaterial.color);
    }

    [Fact]
    public void PlayStartsTheMatchTimerLeaderboardAdAndHint()
    {
        GameManager game = Launch(2.6f);
        StringWriter console = new StringWriter();
        // Console output is captured so the test can check that play writes a line containing
        // "loaded".
        Console.SetOut(console);
        Program.Command("play");
        Assert.True(game.gameplayPanel.activeSelf);
        Assert.False(game.mainPanel.activeSelf);
        Assert.All(GameScene.Current.rivals, rival => Assert.True(rival.enabled));
        Assert.True(game.player.enabled);
        Assert.Contains("loaded", console.ToString());
        Engine.Run(0.15f);
        // At 0.15 s after play the first row is still blank, and by 0.25 s it holds "1 - ".
        Assert.Equal("", game.scoreText[0].text);
        Engine.Run(0.1f);
        Assert.StartsWith("1 - ", game.scoreText[0].text);
        Engine.Run(1f);
        // At 1.25 s after play the timer reads 59.
        Assert.Equal("59", game.timerText.text);
        Engine.Run(4.6f);
        // At 5.85 s after play the hint is still shown, and at 6.05 s it is hidden with the
        // TutorialShow key saved.
        Assert.True(game.tutorialObject.activeSelf);
        Engine.Run(0.2f);
        Assert.False(game.tutorialObject.activeSelf);
        Assert.True(PlayerPrefs.HasKey("TutorialShow"));
    }

    [Fact]
    public void DragMovesTheHoleWithTheFingerAtMost15UnitsASecondAndReleaseStopsIt()
    {
        GameManager game = Play();
        // Right and down on screen: the camera looks along -z, so that is -x and +z.
        Program.Command("drag 1000 -1000");
        Engine.Run(1f);
        Vector3 moved = game.player.transform.position;
        Assert.InRange(moved.x, -15.1f, -14.5f);
        Assert.InRange(moved.z, 14.5f, 15.1f);
        // After one second the hole is near (-15, 0, 15), and its model faces 315 degrees about y:
        // LookRotation gives atan2(-1, 1) = -45, and adding 360 gives 315.
        Assert.Equal(315f, game.player.hole.eulerAngles.y, 1f);
        Program.Command("release");
        // One frame lets the release take effect before the position is recorded, and half a
        // second later the hole has not moved.
        Engine.Frame();
        moved = game.player.transform.position;
        Engine.Run(0.5f);
        Assert.Equal(moved, game.player.transform.position);
    }

    [Fact]
    public void SwallowingSmallScoresOnePointIn03SecondsPlaysWidensAndPullsTheCameraBack()
    {
        GameManager game = Play();
        // Both are dropped on the hole's centre. Two swallows give one point and two sounds, and
        // they make the collider 2.012 wide. They also move the camera offset 0.05 further out
        // than (0, -3, -12).
        GameObject first = Drop("Small", game.player.transform.position);
        GameObject second = Drop("Small", game.player.transform.position);
        Engine.Run(0.5f);
        Assert.False(Left(first) || Left(second));
        Assert.Equal(1, game.player.score);
        Assert.Equal(2, game.player.GetComponent<AudioSource>().timesPlayed);
        Assert.Equal(2.012f, game.player.m_collider.localScale.x, 4);
        Assert.Equal(new Vector3(0f, -3.05f, -12.05f), game.player.cam.diff);
    }

    [Fact]
    public void PlayerSwallowsMediumFrom16PointsAndLargeFrom81AndRivalsFrom16And61()
    {
        GameManager game = Play();
        PlayerController player = game.player;
        EnemyController rival = game.enemy1;
        // ScaleUp adds one point: the leaderboard test shows a score of 10 becoming 11.
        AssertSwallowsFrom("Medium", 16, player.transform, score => player.score = score, player.ScaleUp);
        AssertSwallowsFrom("Large", 81, player.transform, score => player.score = score, player.ScaleUp);
        AssertSwallowsFrom("Medium", 16, rival.transform, score => rival.score = score, rival.ScaleUp);
        AssertSwallowsFrom("Large", 61, rival.transform, score => rival.score = score, rival.ScaleUp);
        // Out of town, an extra-large wall fills the left eye's sweep; the rival can't swallow it, so it doesn't head there.
        rival.transform.position = new Vector3(1000f, 0f, 0f);
        Drop("ExtraLarge", new Vector3(1000f, 0f, 10f)).transform.localScale = new Vector3(100f, 5f, 1f);
        Engine.Run(2.5f);
        // Half a second later the agent still has more than 30 units to go, far past the wall 10
        // units ahead, so it is not heading for the wall.
        Assert.True(rival.GetComponent<NavMeshAgent>().remainingDistance > 30f);
    }

    /// <summary>One point short of the threshold an object stays; at the threshold, the next is swallowed.</summary>
    static void AssertSwallowsFrom(string tag, int threshold, Transform hole, Action<int> setScore, Action scaleUp)
    {
        // Medium at 16 as an example: the score is set to 14 and ScaleUp makes it 15. The Medium
        // dropped on the hole then survives half a second. The second ScaleUp makes 16, and the
        // next Medium is gone within one second.
        setScore(threshold - 2);
        scaleUp();
        GameObject early = Drop(tag, hole.position);
        Engine.Run(0.5f);
        Assert.True(Left(early));
        scaleUp();
        GameObject due = Drop(tag, hole.position);
        Engine.Run(1f);
        Assert.False(Left(due));
    }

    [Fact]
    public void CameraFollowsFrom3Above12BehindClosingHalfTheGapEachFrame()
    {
        GameManager game = Play();
        Transform cam = Camera.main.transform;
        // With the player at (2.5, 0, 2.5), the camera aims for (2.5, 3, 14.5). One frame must
        // leave half of the first gap, and half a second more must close it to four decimals.
        game.player.transform.position = new Vector3(2.5f, 0f, 2.5f);
        Vector3 target = new Vector3(2.5f, 3f, 14.5f), gap = target - cam.position;
        Engine.Frame();
        Assert.Equal(0f, (gap / 2f - (target - cam.position)).magnitude, 4);
        Engine.Run(0.5f);
        Assert.Equal(0f, (target - cam.position).magnitude, 4);
    }

    [Fact]
    public void RivalsWanderSwallowAndGrowWithKeyB()
    {
        Play();
        EnemyController[] rivals = GameScene.Current.rivals;
        Vector3[] starts = rivals.Select(r => r.transform.position).ToArray();
        Engine.Run(20f);
        // After 20 s, no rival stands on any of the start positions, and at least one rival has
        // scored.
        Assert.All(rivals, r => Assert.DoesNotContain(r.transform.position, starts));
        Assert.Contains(rivals, r => r.score > 0);
        int[] scores = rivals.Select(r => r.score).ToArray();
        HoldB();
        Assert.Equal(scores.Select(s => s + 1), rivals.Select(r => r.score));
    }

    [Fact]
    public void LeaderboardSortsOnEveryPointAndOnlyTheLeaderWearsTheCrown()
    {
        GameManager game = Play();
        // Two ScaleUps give enemy3 two points and first place, under the name Mia. Then exactly
        // one crown is active, and exactly one row is white and shows the player's name.
        game.enemy3.ScaleUp();
        game.enemy3.ScaleUp();
        Assert.Equal("1 - Mia  2", game.scoreText[0].text);
        Assert.True(game.enemy3.crown.activeSelf);
        Assert.Single(GameScene.Current.rivals.Select(r => r.crown).Append(game.player.crown), crown => crown.activeSelf);
        Assert.Single(game.scoreText, row => row.color == Color.white && row.text.Contains("Guest123"));
    }

    [Fact]
    public void FourthRowShowsThePlayersRankOutsideTheTopThreeElseFourthPlace()
    {
        GameManager game = Play();
        // After HoldB every rival has a point and the player has none, so the fourth row shows the
        // player in eighth place, in white. At 11 points the player is first, and the fourth row
        // goes back to fourth place in another colour.
        HoldB();
        Assert.Equal("8 - Guest123 0", game.scoreText[3].text);
        Assert.Equal(Color.white, game.scoreText[3].color);
        game.player.score = 10;
        game.player.ScaleUp();
        Assert.Equal("1 - Guest123  11", game.scoreText[0].text);
        Assert.StartsWith("4 - ", game.scoreText[3].text);
        Assert.NotEqual(Color.white, game.scoreText[3].color);
    }

    [Fact]
    public void RoundsEliminateTheLastPlacedHideRowsAndLeaveAWinner()
    {
        GameManager game = Play();
        EnemyController[] rivals = GameScene.Current.rivals;
        // 999 plus ScaleUp gives 1000, so eliminations fall only on rivals, and 1000 is the final
        // score checked at the end.
        game.player.score = 999;
        game.player.ScaleUp();
        Engine.Run(59.6f);
        // 59.9 s after play no rival is out yet, and by 60.4 s exactly one is out.
        Assert.All(rivals, r => Assert.True(r.gameObject.activeSelf));
        Engine.Run(0.5f);
        // The rival that is out has the lowest rival score, and its arrow, at the same index, is
        // hidden.
        EnemyController rival = rivals.Single(r => !r.gameObject.activeSelf);
        Assert.Equal(rivals.Min(r => r.score), rival.score);
        Assert.Equal(rival.nameText.text + " Eliminated", game.eliminatedText.text);
        Assert.True(game.eliminatedText.gameObject.activeInHierarchy);
        Assert.False(game.dirImages[Array.IndexOf(rivals, rival)].gameObject.activeSelf);
        Engine.Run(2f);
        Assert.False(game.eliminatedText.gameObject.activeInHierarchy);
        // At 62.4 s after play the timer reads 20, one of the 22-second rounds these steps follow.
        Assert.Equal("20", game.timerText.text);
        // Eliminations 5 and 6 come at 148 and 170 s, leaving three, then two.
        Engine.Run(84.9f);
        // At 147.3 s four players remain and the fourth row's holder is shown. At 149.3 s, after
        // the elimination at 148 s, three remain and that row is hidden.
        Assert.True(game.scoreText[3].transform.parent.gameObject.activeSelf);
        Engine.Run(2f);
        Assert.False(game.scoreText[3].transform.parent.gameObject.activeSelf);
        Assert.True(game.scoreText[2].transform.parent.gameObject.activeSelf);
        Engine.Run(22f);
        Assert.False(game.scoreText[2].transform.parent.gameObject.activeSelf);
        // 193.3 s after play, the seventh elimination, at 192 s, has left the player as the
        // winner.
        Engine.Run(22f);
        Assert.Equal("Winner", game.statusText.text);
        Assert.False(game.player.enabled);
        Assert.Equal("1 - Guest123  1000", game.finalScoreTexts[0].text);
    }

    [Fact]
    public void ARoundRemovesOneInPlayWhenItTiesWithAnEliminatedRival()
    {
        // Launch without playing, so the rivals can be moved and scored before the match starts.
        // Rivals 0 and 1 tie at 0, and the others have 100.
        GameManager game = Launch(2.6f);
        EnemyController[] rivals = GameScene.Current.rivals;
        game.player.score = 999;
        for (int i = 0; i < rivals.Length; i++)
        {
            // Far out of town, so they swallow nothing and keep the scores set here.
            rivals[i].transform.position = new Vector3(1000f + 100f * i, 0f, 0f);
            rivals[i].score = i < 2 ? 0 : 100;
        }
        Program.Command("play");
        // 60.3 s covers the first round, which takes rival 0. Raising rival 5 and calling
        // ScoreAdded re-sorts the board, and the next round must then take rival 1.
        Engine.Run(60.3f);
        Assert.False(rivals[0].gameObject.activeSelf);
        rivals[5].score = 101;
        game.ScoreAdded();
        Engine.Run(22f);
        Assert.False(rivals[1].gameObject.activeSelf);
    }

    [Fact]
    public void OffScreenRivalsGetAnArrowAtTheEdgeTurnedTowardThem()
    {
        GameManager game = Play();
        // Screen right is -x, as the drag test notes, so the rival at x = -40 is past the right
        // edge: its arrow sits at 98% of the screen width with no turn. The rival at (0, 0, -5)
        // gets no arrow.
        game.enemy1.transform.position = new Vector3(-40f, 0f, -10f);
        game.enemy2.transform.position = new Vector3(0f, 0f, -5f);
        Engine.Frame();
        RectTransform arrow = game.dirImages[0];
        Assert.True(arrow.gameObject.activeSelf);
        Assert.Equal(0f, arrow.eulerAngles.z);
        Assert.Equal(0.98f * Screen.width, arrow.position.x, 1);
        Assert.False(game.dirImages[1].gameObject.activeSelf);
    }

    [Fact]
    public void PlayersEliminationEndsTheGameWithItsPlacingAndStagedBoard()
    {
        GameManager game = Play();
        // HoldB puts every rival ahead of the player, so the first elimination takes the player.
        // The player then gets the Gameover status and the eighth row in black, and every hole is
        // disabled.
        HoldB();
        Engine.Run(60f);
        Assert.Equal("Gameover", game.statusText.text);
        Assert.Equal("8 - Guest123  0", game.finalScoreTexts[7].text);
        Assert.Equal(Color.black, game.finalScoreTexts[7].color);
        Assert.False(game.player.enabled);
        Assert.All(GameScene.Current.rivals, rival => Assert.False(rival.enabled));
        int[] scores = GameScene.Current.rivals.Select(r => r.score).ToArray();
        Assert.False(game.gameoverPanel.activeSelf);
        // The game-over panel appears within 2 s, and the home and replay buttons within 4 s more,
        // while the rival scores stay unchanged.
        Engine.Run(2f);
        Assert.True(game.gameoverPanel.activeSelf);
        Assert.False(game.homeButton.activeSelf);
        Engine.Run(4f);
        Assert.True(game.homeButton.activeSelf && game.replayButton.activeSelf);
        Assert.Equal(scores, GameScene.Current.rivals.Select(r => r.score));
    }

    [Fact]
    public void PauseFreezesTheRoundAndResumeGoesOn()
    {
        GameManager game = Play();
        Engine.Run(2f);
        Program.Command("pause");
        // Pause sets timeScale to 0, so 5 s of frames leave the timer as it was. After resume, one
        // second takes one off it.
        Assert.Equal(0f, Time.timeScale);
        Assert.True(game.pausePanel.activeSelf);
        Assert.False(game.gameplayPanel.activeSelf);
        string timer = game.timerText.text;
        Engine.Run(5f);
        Assert.Equal(timer, game.timerText.text);
        Program.Command("resume");
        Engine.Run(1f);
        Assert.Equal((int.Parse(timer) - 1).ToString(), game.timerText.text);
        Assert.True(game.gameplayPanel.activeSelf);
    }

    [Fact]
    public void ReplaySkipsTheMenuOnceAndHomeShowsTheLoadingBarAndMenu()
    {
        Play().Replay();
        // Replay reloads the scene, and after one frame the new manager is already in gameplay,
        // skipping loading and the menu.
        Engine.Frame();
        GameManager game = GameScene.Current.manager;
        Assert.True(game.gameplayPanel.activeSelf);
        Assert.False(game.loadingPanel.activeSelf || game.mainPanel.activeSelf);
        // Home reloads the scene again, but this time it shows the loading bar and then the menu
        // 2.6 s later.
        game.Home();
        Engine.Frame();
        game = GameScene.Current.manager;
        Assert.True(game.loadingPanel.activeSelf);
        Engine.Run(2.6f);
        Assert.True(game.mainPanel.activeInHierarchy);
        Assert.False(game.gameplayPanel.activeSelf);
    }
}
